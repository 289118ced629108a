using System;
using System.Globalization;
using System.Net;
using System.Collections.ObjectModel;

using ServiceStack;

using QH2GOLogger;
using SelraVio;
using SelraVio.JsonObjects;

namespace MinoVan
{
    public class UploadConfiguration
    {
        // Processes an incoming device object through the appropriate steps to upload it to
        // a physical device.
        public static bool UploadDeviceConfiguration(
	        BackgroundMedia backgroundMedia, bool globalViewEnabled, Device deviceConfiguration,
	        NetworkInfo networkInformation, Tuple<double, double> pixelDensityAverage, int deviceID,
	        DeviceOptionsToUploadFlag optionsToUpload, InputConnectorType inputConnectorType)
        {
            string serviceRequestUrl = $"{Constants.HTTP_PREFIX}{networkInformation.IPAddress}:" +
				$"{Constants.DEVICE_API_PORT_NUMBER}";
			var deviceClient = new JsonServiceClient(serviceRequestUrl);

			if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out double deviceApiVersion))
			{
				return false;
			}

			bool deviceConfigsOk = true;
			bool deviceConfigOk = true;
			
			// if we have empty enum or the device config flag is set
			if (optionsToUpload == 0
				|| ((int) optionsToUpload & (int) DeviceOptionsToUploadFlag.DEVICE_DEVICE_CONFIG)
				> 0)
            {
	            deviceConfigsOk = UploadAllPresetConfigurations(deviceClient, deviceApiVersion,
		            deviceID, backgroundMedia, globalViewEnabled, pixelDensityAverage,
		            deviceConfiguration.DeviceConfigList, inputConnectorType);
            }

            // if we have empty enum or the device network flag is set
            if (optionsToUpload == 0
            	|| ((int) optionsToUpload & (int) DeviceOptionsToUploadFlag.DEVICE_NETWORK_CONFIG) > 0)
            {
	            // The network flag uploads the full device Config, including the copy protection
	            // and EDID flags, not just the network fields.
	            deviceConfigOk = UploadDeviceConfig(deviceClient, deviceApiVersion,
		            deviceConfiguration);
            }
            
            return (deviceConfigOk && deviceConfigsOk);
        }
        
        // Sets the bezel configuration of an output on a physical device, adjusted for the
        // output rotation.
        public static bool SetBezelConfiguration(int left, int top, int right, int bottom, string deviceConfigName, int outputIndex, int outputRotation, DeviceInfo deviceInfo)
        {
            string serviceRequestUrl =
				$"{Constants.HTTP_PREFIX}{deviceInfo.NetworkInformation.IPAddress}:" +
				$"{Constants.DEVICE_API_PORT_NUMBER}";
			var deviceClient = new JsonServiceClient(serviceRequestUrl);
			if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out double deviceApiVersion))
			{
				return false;
			}
			
			Bezel jsonBezel = new Bezel();
			
			// Margins are rotated into the output's own orientation. At 90, left=1, top=2,
			// right=3, bottom=4 becomes Left 2, Top 3, Right 4, Bottom 1.
			if (outputRotation == 90)
			{
				jsonBezel.Left = top;
				jsonBezel.Top = right;
				jsonBezel.Right = bottom;
				jsonBezel.Bottom = left;
			}
			else if (outputRotation == 270)
			{
				jsonBezel.Top = left;
				jsonBezel.Right = top;
				jsonBezel.Bottom = right;
				jsonBezel.Left = bottom;
			}
			else if (outputRotation == 180)
			{
				jsonBezel.Left = right;
				jsonBezel.Top = bottom;
				jsonBezel.Right = left;
				jsonBezel.Bottom = top;
			}
			else
			{
				jsonBezel.Left = left;
				jsonBezel.Top = top;
				jsonBezel.Right = right;
				jsonBezel.Bottom = bottom;
			}
			
			return SetBezelConfig(jsonBezel, deviceConfigName, outputIndex, deviceClient, deviceApiVersion);
        }

        
        // Attempt to upload the device network configuration using a client to send a PUT request.
        private static bool UploadDeviceNetwork(JsonServiceClient deviceClient,
	        double apiVersion, SelraVio.Device deviceConfiguration)
        {
            var jsonDeviceConfig = DeviceJsonParser.NetworkConfigToJsonConfig(
				deviceConfiguration.Network);
            jsonDeviceConfig.Version = 0;

            HttpWebResponse webResponse;
            if (!RequestHandler.ExecutePutRequest(deviceClient, $"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/Config",
	            jsonDeviceConfig, out webResponse))
            {
                return false;
            }

            return true;
        }
        
        // Attempt to upload the device configuration using a client to send a PUT request.
        private static bool UploadDeviceConfig(JsonServiceClient deviceClient, double apiVersion,
	        SelraVio.Device device)
        {
            var jsonDeviceConfig = DeviceJsonParser.DeviceToJsonConfig(device);
            // Config version is always sent as 0, whatever the device API version.
            jsonDeviceConfig.Version = 0;

            HttpWebResponse webResponse;
            if (!RequestHandler.ExecutePutRequest(deviceClient, $"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/Config",
	            jsonDeviceConfig, out webResponse))
            {
                return false;
            }

            return true;
        }
        
        // Iterate through all the device configurations and perform two actions with each
        // one. First convert each configuration to a Json Preset and then upload these presets
        // to the physical device. Secondly if a preset is the currently applied, record this
        // for reapplying it after the other configurations have been added.
        private static bool UploadAllPresetConfigurations(JsonServiceClient deviceClient,
	        double apiVersion, int deviceID, BackgroundMedia backgroundMedia,
	        bool globalViewEnabled, Tuple<double, double> pixelDensityAverage,
	        ObservableCollection<DeviceConfig> deviceConfigurations,
	        InputConnectorType inputConnectorType)
        {
            string activeConfiguration = "";
            var jsonPresetList = new System.Collections.Generic.List<Preset>();

            for (int index = 0; index < deviceConfigurations.Count; index++)
            {
                if (deviceConfigurations[index].IsCurrentlyApplied)
                {
                    // Spaces are escaped for the URL path. If several configs are flagged applied
                    // the last one wins; if none are, the name stays empty.
                    activeConfiguration = deviceConfigurations[index].Name.Replace(" ", "%20");
                }

                var jsonPreset = DeviceJsonParser.DeviceConfigToJsonPreset(apiVersion,
	                backgroundMedia, globalViewEnabled, deviceConfigurations[index], deviceID,
	                pixelDensityAverage, inputConnectorType);

                jsonPresetList.Add(jsonPreset);
            }

            // All presets go up in one PUT before the active preset is selected, so the named
            // preset already exists. The result of UpdateActivePreset does not affect the return
            // value.
            if (UploadPresetConfigurations(deviceClient, apiVersion, jsonPresetList))
            {
                {
                    UpdateActivePreset(activeConfiguration, deviceClient, apiVersion);
                }

                return true;
            }

            return false;
        }
        
        /// <summary>
		/// Sets a new device configuration to the physical device.
		/// </summary>
		public static bool SetPhysicalDeviceConfiguration(BackgroundMedia backgroundMedia,
			bool globalViewEnabled, DeviceInfo deviceInfo,
			Tuple<double, double> inputPixelDensityAverage, int deviceAssociationIndex,
			string deviceConfigurationName, DeviceConfig deviceConfig)
		{
			string serviceRequestUrl =
				$"{Constants.HTTP_PREFIX}{deviceInfo.NetworkInformation.IPAddress}:" +
				$"{Constants.DEVICE_API_PORT_NUMBER}";
			var deviceClient = new JsonServiceClient(serviceRequestUrl);

			if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out double deviceApiVersion))
			{
				return false;
			}

			// Test device for available configuration names and ensure configurationName is found.
			var configurationNames =
				DownloadConfiguration.GetPresetNames(deviceClient, deviceApiVersion);
			// This only overwrites a preset that already exists on the device. Unknown names
			// return false without uploading.
			if (configurationNames.IndexOf(deviceConfigurationName) == -1)
			{
				return false;
			}

			var jsonPreset = DeviceJsonParser.DeviceConfigToJsonPreset(
				deviceApiVersion, backgroundMedia, globalViewEnabled, deviceConfig,
				deviceAssociationIndex, inputPixelDensityAverage, deviceInfo.InputConnectorType);

			// Upload the configuration to the device, overwriting existing.
			HttpWebResponse webResponse;
			if (!RequestHandler.ExecutePutRequest(deviceClient,
				$"Device/{deviceApiVersion.ToString(CultureInfo.InvariantCulture)}/Preset/{deviceConfigurationName}",
				jsonPreset, out webResponse))
			{
				return false;
			}

			return true;
		}

		// Attempt to upload a list of preset configurations to a device client.
		private static bool UploadPresetConfigurations(JsonServiceClient deviceClient,
			double apiVersion, System.Collections.Generic.List<Preset> jsonPresetList)
		{
			HttpWebResponse webResponse;
			if (!RequestHandler.ExecutePutRequest(deviceClient, $"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/Presets",
				jsonPresetList, out webResponse))
			{
				return false;
			}

			return true;
		}

		// Attempt to update which configuration is the currently applied configuration on the
		// physical device.
		private static bool UpdateActivePreset(string name, JsonServiceClient deviceClient,
			double apiVersion)
		{
			HttpWebResponse webResponse;
			if (!RequestHandler.ExecutePutRequest(deviceClient,
				$"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/CurrentPreset/{name}",
				null, out webResponse))
			{
				return false;
			}

			return true;
		}
		
		private static bool SetBezelConfig(Bezel bezel, string deviceConfigName, int outputIndex,
			JsonServiceClient deviceClient, double apiVersion)
		{			
			HttpWebResponse webResponse;
			if (!RequestHandler.ExecutePutRequest(deviceClient,
				$"Device/{apiVersion.ToString(CultureInfo.InvariantCulture)}/BezelConfig/{deviceConfigName}/{outputIndex}",
				bezel, out webResponse))
			{
				return false;
			}
			
			return true;
		}
    }
}
