/*
 * Reads a device's identity and preset list over HTTP and turns them into local Device and
 * DeviceConfig objects. Each method that takes an address or DeviceInfo builds a JsonServiceClient
 * for the device, asks it for its API version, and places that version in every later route, so
 * the version query must succeed before anything else is requested. Preset downloads are merged
 * with a locally held Device: when a preset's name matches a local configuration, that
 * configuration's monitor settings are carried over. The device's current preset name decides
 * which configuration is flagged as applied and selected. Most failures surface as null results
 * rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using QH2GOLogger;
using SelraVio;
using SelraVio.JsonObjects;
using ServiceStack;
using ServiceStack.Text;
using LogManager = QH2GOLogger.LogManager;

namespace MinoVan
{
    public class DownloadConfiguration
    {
        /// <summary>
        /// Full download for a device already known locally. The device's own config is read first,
        /// then its presets are merged with the configurations in deviceConfiguration, and the
        /// local Id and IsSelected replace whatever the device reported. Returns null if the
        /// address is not joinable, the version query fails or the config cannot be read. A failed
        /// preset download leaves DeviceConfigList null instead of failing the whole call.
        /// </summary>
        public static Device DownloadDevice(Device deviceConfiguration, NetworkInfo networkInformation, InputConnectorType inputConnectorType)
        {
            if (!Utils.IsIPAddressJoinable(networkInformation.IPAddress))
                return null;

            // The base address is the prefix, the device address, a colon and the fixed device API
            // port; every route below is relative to it.
            var deviceClient = new JsonServiceClient(Constants.HTTP_PREFIX + networkInformation.IPAddress + ":" + Constants.DEVICE_API_PORT_NUMBER);
            double apiVersion = 1;

            // The version read here is embedded in every later route, so nothing else is requested
            // if it cannot be read.
            if(!DeviceNetworkInterface.GetApiVersion(deviceClient, out apiVersion))
                return null;

            var device = DownloadDevice(deviceClient, apiVersion);
            if(null == device)
        		return null;

            var deviceConfigurationList = DownloadDeviceConfigurations(deviceClient, apiVersion, inputConnectorType, deviceConfiguration);

            device.DeviceConfigList = deviceConfigurationList;
            device.Id = deviceConfiguration.Id;
            device.IsSelected = deviceConfiguration.IsSelected;

            return device;
        }

        /// <summary>
        /// Lighter variant that reads only the device config. It fetches no presets and copies
        /// nothing from local state onto the result.
        /// </summary>
        public static Device DownloadDevice(string ipAddress)
        {
            if (!Utils.IsIPAddressJoinable(ipAddress))
                return null;

            var deviceClient = new JsonServiceClient(Constants.HTTP_PREFIX + ipAddress + ":" + Constants.DEVICE_API_PORT_NUMBER);

            double apiVersion = 1;

            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out apiVersion))
                return null;

            var device = DownloadDevice(deviceClient, apiVersion);
            if (null == device)
                return null;

            return device;
        }

        static Device DownloadDevice(JsonServiceClient deviceClient, double apiVersion)
        {
            HttpWebResponse response;
            // The version is formatted with the invariant culture so that a value such as 1.5
            // appears as 1.5 in the route, not 1,5 as it would under a comma-decimal culture.
            if (!RequestHandler.ExecuteGetRequest(deviceClient, $"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/Config",
                                                  out response))
                return null;

            var jsonConfig = JsonSerializer.DeserializeFromStream<SelraVio.JsonObjects.Config>(response.GetResponseStream());
            if (null == jsonConfig)
                return null;

            return DeviceJsonParser.JsonConfigToDeviceConfig(jsonConfig);
        }

        /// <summary>
        /// Builds one DeviceConfig per preset returned by the device, in the device's order, and
        /// passes each preset's position to the parser as its index.
        /// </summary>
        static ObservableCollection<DeviceConfig> DownloadDeviceConfigurations(JsonServiceClient deviceClient, double apiVersion, InputConnectorType inputConnectorType, Device device)
        {
            HttpWebResponse response;
            if (!RequestHandler.ExecuteGetRequest(deviceClient, $"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/Presets", out response))
                return null;

            var jsonPresetList = JsonSerializer.DeserializeFromStream<List<Preset>>(response.GetResponseStream());
            if (null == jsonPresetList)
                return null;

            var activePresetName = DownloadActivePreset(deviceClient, apiVersion);

            var deviceConfigList = new ObservableCollection<DeviceConfig>();

            var index = 0;
            var currentIndex = -1;
            foreach (var jsonPreset in jsonPresetList)
            {
                // Local configuration names are matched case-insensitively. When several match,
                // the first one's monitor settings are used; an unmatched preset gets an empty
                // monitor list.
                var devConfig =
                    device.DeviceConfigList.Where(x => x.Name.Equals(jsonPreset.PresetName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                var monitorConfigList = devConfig != null
                                            ? devConfig.OutputConfigList.Select(x => x.MonitorConfig).ToList()
                                            : new List<MonitorConfig>();

                var deviceConfiguration = DeviceJsonParser.JsonPresetToDeviceConfig(jsonPreset, index++, inputConnectorType, monitorConfigList);

                if (deviceConfiguration.Name.Equals(activePresetName, StringComparison.InvariantCultureIgnoreCase))
                {
                    deviceConfiguration.IsCurrentlyApplied = true;
                    deviceConfiguration.IsSelected = true;
                    // index was already advanced by the post-increment above, so the matching
                    // preset's own index is index - 1. For example, the third preset is parsed
                    // with 2, index becomes 3, and currentIndex is set to 2.
                    currentIndex = index - 1;
                }

                deviceConfigList.Add(deviceConfiguration);
            }

            // When no preset name equals the active one, including when the active name could not
            // be read, the first preset is flagged as applied and selected. This way a non-empty
            // list has at least one flagged entry.
            if (-1 == currentIndex && deviceConfigList.Count > 0)
            {
                deviceConfigList[0].IsCurrentlyApplied = true;
                deviceConfigList[0].IsSelected = true;
            }

            return deviceConfigList;
        }

        /// <summary>
        /// Reads the preset the device reports as active and converts it without local monitor
        /// settings. The index is the position of the active name in the device's name list.
        /// IndexOf there is an exact, case-sensitive match, so a name that differs only by case
        /// yields null.
        /// </summary>
        public static DeviceConfig GetCurrentDeviceConfiguration(DeviceInfo deviceInfo)
        {
            var deviceClient = new JsonServiceClient(Constants.HTTP_PREFIX + deviceInfo.NetworkInformation.IPAddress + ":" + Constants.DEVICE_API_PORT_NUMBER);

            double apiVersion = 1;

            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out apiVersion))
                return null;

            var activePresetName = DownloadActivePreset(deviceClient, apiVersion);

            HttpWebResponse response;
            if (!RequestHandler.ExecuteGetRequest(deviceClient,
                                             $"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/Preset/{activePresetName}",
                                             out response))
                return null;

            var jsonPreset = JsonSerializer.DeserializeFromStream<Preset>(response.GetResponseStream());

            var getPresetNames = GetPresetNames(deviceClient, apiVersion);
            if (null == getPresetNames)
                return null;

            var currentIndex = getPresetNames.IndexOf(activePresetName);
            if (-1 == currentIndex)
                return null;

            var deviceConfiguration = DeviceJsonParser.JsonPresetToDeviceConfig(jsonPreset, currentIndex, deviceInfo.InputConnectorType, new List<MonitorConfig>());

            return deviceConfiguration;
        }

        /// <summary>
        /// Reads one named preset from the device and merges it with the local Device. Monitor
        /// settings and media info come from the local configuration whose name matches
        /// case-insensitively. The result is flagged as applied and selected when it is the
        /// device's active preset.
        /// </summary>
        public static DeviceConfig GetPhysicalDeviceConfiguration(DeviceInfo deviceInfo, string deviceConfigurationName, Device device)
        {
            var deviceClient = new JsonServiceClient(Constants.HTTP_PREFIX + deviceInfo.NetworkInformation.IPAddress + ":" + Constants.DEVICE_API_PORT_NUMBER);

            double apiVersion = 1;

            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out apiVersion))
                return null;

            var presetNames = GetPresetNames(deviceClient, apiVersion);
            if (null == presetNames)
                return null;

            // The name must appear exactly in the device's preset list before the preset itself is
            // fetched; its position becomes the configuration index.
            var currentIndex = presetNames.IndexOf(deviceConfigurationName);
            if (-1 == currentIndex)
                return null;

            HttpWebResponse response;
            if (!RequestHandler.ExecuteGetRequest(deviceClient,
                                                  $"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/Preset/{deviceConfigurationName}",
                                                  out response))
                return null;

            var selectedJsonPreset = JsonSerializer.DeserializeFromStream<Preset>(response.GetResponseStream());

            var selectedDeviceConfiguration =
                device.DeviceConfigList.Where(devConfig =>
                                              devConfig.Name.Equals(selectedJsonPreset.PresetName,
                                                                    StringComparison.CurrentCultureIgnoreCase))
                      .FirstOrDefault();

            var monitorConfigList = selectedDeviceConfiguration != null
                                        ? selectedDeviceConfiguration.OutputConfigList
                                                                     .Select(monConfig => monConfig.MonitorConfig).ToList()
                                        : new List<MonitorConfig>();

            var config = DeviceJsonParser.JsonPresetToDeviceConfig(
                selectedJsonPreset,
                currentIndex,
                deviceInfo.InputConnectorType,
                monitorConfigList);

            var activePresetName = DownloadActivePreset(deviceClient, apiVersion);
            if (config.Name.Equals(activePresetName, StringComparison.InvariantCultureIgnoreCase))
            {
                config.IsCurrentlyApplied = true;
                config.IsSelected = true;
            }

            // Media info comes only from the local configuration, so it is copied over when
            // present; otherwise the parser's value stays.
            if (null != selectedDeviceConfiguration &&
                null != selectedDeviceConfiguration.DeviceConfigMediaInfo)
            {
                config.DeviceConfigMediaInfo = selectedDeviceConfiguration.DeviceConfigMediaInfo;
            }

            return config;
        }

        /// <summary>
        /// Returns -1 when the request fails, a value no real count can take.
        /// </summary>
        static int DownloadPresetCount(JsonServiceClient deviceClient, double apiVersion)
        {
            HttpWebResponse response;
            if (!RequestHandler.ExecuteGetRequest(deviceClient, $"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/PresetCount",
                                                  out response))
                return -1;

            var presetCount = JsonSerializer.DeserializeFromStream<int>(response.GetResponseStream());

            return presetCount;
        }

        /// <summary>
        /// Returns the device's preset names in the device's order, or null when the request fails.
        /// Callers use a name's position in this list as the configuration index.
        /// </summary>
        public static List<string> GetPresetNames(JsonServiceClient deviceClient, double apiVersion)
        {
            HttpWebResponse response;
            if(!RequestHandler.ExecuteGetRequest(deviceClient, $"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/PresetNames", out response))
                return null;

            var presetNames = JsonSerializer.DeserializeFromStream<List<string>>(response.GetResponseStream());

            return presetNames;
        }

        /// <summary>
        /// Unlike the other downloads, a failed request yields an empty string rather than null.
        /// Callers compare the result with Equals, and GetCurrentDeviceConfiguration also places it
        /// in a route.
        /// </summary>
        static string DownloadActivePreset(JsonServiceClient deviceClient, double apiVersion)
        {
            HttpWebResponse response;
            if (!RequestHandler.ExecuteGetRequest(deviceClient, $"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/CurrentPreset/", out response))
                return "";

            var activePresetName = JsonSerializer.DeserializeFromStream<SelraVio.JsonObjects.CurrentPresetName>(response.GetResponseStream());

            return activePresetName.CurrentPreset;
        }
    }
}
