/*
 * Gives the rest of the program one static entry point for working with display devices over the
 * network. Discovery walks the session's UPnP device list and downloads each device's description
 * through DownloadInformation. Configuration, bezel, locate, button-lock, input-source and
 * display-info calls are forwarded to UploadConfiguration, DownloadConfiguration,
 * UploadInformation or DownloadInformation. Several of these first probe the device with
 * DeviceNetworkInterface.TestDeviceConnection and return false, null or an error text when the
 * probe fails, without contacting the device further. Devices whose NetworkInfo is flagged IsFake
 * short-circuit the configuration upload and download and never reach the network there.
 */
using System;
using System.Collections.Generic;

using SelraVio;
using ServiceStack.Text;

namespace MinoVan
{
    public static class DeviceInterface
    {
        // To retrieve the default input source info when the service scans for QH2Go devices
        public static List<DeviceInfo> GetNetworkDevices()
        {
            var devices = new List<DeviceInfo>();

            // Each UPnP entry is queried in turn, so the call takes as long as all device
            // downloads together. Entries that cannot be downloaded yield null and are left out,
            // so the result may be shorter than the session list, or empty.
            foreach (var upnpDevice in Session.SessionInstance.UpnpDevices)
            {
                var deviceInfo = DownloadDeviceInformation(upnpDevice);
                if (deviceInfo != null)
                {
                    devices.Add(deviceInfo);
                }
            }

            return devices;
        }

        /// <summary>
        /// Builds eleven sample devices, one per GUID in listGuid. Each has four identical
        /// 1920x1080 outputs at 60.0, one 3840x2160 RGB input, a DisplayPort connector and a
        /// NetworkInfo flagged IsFake, which the upload and download methods below check before
        /// touching the network.
        /// </summary>
        private static List<DeviceInfo> GetFakeDevices()
        {
            var devices = new List<DeviceInfo>();

            List<string> listGuid = new List<string>
            {
                    "e7587339-02c3-457e-898d-bf8e38de8ade",
                "32a0e6d5-6863-432c-afc8-cbbbb186f0e5",
                "f13444c2-6371-433a-b264-ef1a0151138a",
                "815714ca-47b6-4e71-b1e3-8a5da30b3955",
                "2079d849-43b4-4a1a-9778-6638464e9f43",
                "7df9f50c-fad3-4f76-a68a-bacbd4e6437f",
                "356431ed-2809-4d7f-b4d3-45518fde6a0b",
                "e7802224-644d-45a2-b878-cc7254f8ebd0",
                "cdd22835-8f15-437a-b797-ee877200f543",
                "c2e56b24-a605-4cda-a1f4-87e0b1211ccd",
                "d82a2968-918c-44d7-b805-1e860b3d6a87"
            };

            // The bound i <= 10 gives indices 0 to 10, which matches the eleven GUIDs and keeps
            // listGuid[i] in range. Adding a device needs both a new GUID and a larger bound.
            for (int i = 0; i <= 10; ++i)
            {
                List<Output> outputs = new List<Output>();
                outputs.Add(new Output("THIS-IS-A-SAMPLE-EID-1", 1920, 1080, 60.0, 5, 5, 5, 5, true));
                outputs.Add(new Output("THIS-IS-A-SAMPLE-EID-2", 1920, 1080, 60.0, 5, 5, 5, 5, true));
                outputs.Add(new Output("THIS-IS-A-SAMPLE-EID-3", 1920, 1080, 60.0, 5, 5, 5, 5, true));
                outputs.Add(new Output("THIS-IS-A-SAMPLE-EID-4", 1920, 1080, 60.0, 5, 5, 5, 5, true));

                var boardInfo = new BoardInfo("QH2Go-1", "Matrox Graphics Inc", "0.0.1");

                var input = new Input(false, 3840, 2160, 60.0, true, Input.ColorFormat.RGB);

                var networkInfo = new NetworkInfo("192.168.154." + i, "S" + (i * 2 % 10) + ":MP:" + i + "E:M" + ((i + 1) % 10) + ":C" + (i * 2 % 10) + ":DR");
                networkInfo.IsFake = true;

                InputSourcesInfo inputSourcesInfo = new InputSourcesInfo();

                devices.Add(new DeviceInfo(listGuid[i], 37.2, 1.0, boardInfo, outputs, input, networkInfo, inputSourcesInfo, InputConnectorType.DisplayPort));
            }
            return devices;
        }

        // The following routine is removed on RuntimeService side since broadcast did no work at all from Service side
        public static List<NetworkInfo> DiscoverNetworkDevices()
        {
            return new List<NetworkInfo>();
        }

        /// <summary>
        /// Returns null whenever the download fails, because DownloadInformation leaves its out
        /// value null on every false path. On success the caller's own NetworkInfo object is
        /// assigned to the result, overwriting whatever the parser set, so its IsFake flag and
        /// address carry through to later calls.
        /// </summary>
        public static DeviceInfo DownloadDeviceInformation(NetworkInfo networkInformation)
        {
            DeviceInfo deviceInformation;
            if (DownloadInformation.DownloadDeviceInformation(networkInformation, out deviceInformation))
            {
                deviceInformation.NetworkInformation = networkInformation;
            }

            return deviceInformation;
        }

        /// <summary>
        /// A null deviceInfo gives false, and a fake device gives true without anything being sent.
        /// Otherwise the &amp;&amp; short-circuit runs the upload only after a successful
        /// connection probe. The device's InputConnectorType is passed along with its network
        /// settings.
        /// </summary>
        public static bool UploadDeviceConfiguration(
            BackgroundMedia backgroundMedia,
            bool globalViewEnabled,
            Device device,
            DeviceInfo deviceInfo,
            Tuple<double, double> pixelDensityAverage,
            int deviceID,
            DeviceOptionsToUploadFlag optionsToUpload)
        {
            if (deviceInfo == null)
                    return false;

            if (deviceInfo.NetworkInformation.IsFake)
            {
                return true;
            }
            
            return (DeviceNetworkInterface.TestDeviceConnection(deviceInfo.NetworkInformation) &&
                    UploadConfiguration.UploadDeviceConfiguration(
                            backgroundMedia,
                            globalViewEnabled,
                            device,
                            deviceInfo.NetworkInformation,
                            pixelDensityAverage,
                            deviceID,
                            optionsToUpload,
                            deviceInfo.InputConnectorType));
        }

        /// <summary>
        /// A fake device gets the caller's deviceConfig back unchanged. A real device that fails
        /// the connection probe yields null, so callers must check for null to tell an unreachable
        /// device from a downloaded one.
        /// </summary>
        public static Device DownloadDeviceConfiguration(Device deviceConfig, DeviceInfo device)
        {
            if (device.NetworkInformation.IsFake)
            {
                return deviceConfig;
            }

            return DeviceNetworkInterface.TestDeviceConnection(device.NetworkInformation) ?
                    DownloadConfiguration.DownloadDevice(deviceConfig, device.NetworkInformation, device.InputConnectorType) : null;
        }

        /// <summary>
        /// Keyed by a bare IP string rather than a DeviceInfo. It uses the string overloads of the
        /// probe and of the download, and has no fake-device shortcut.
        /// </summary>
        public static Device DownloadDevice(string ipAddress)
        {
            return DeviceNetworkInterface.TestDeviceConnection(ipAddress) ?
                    DownloadConfiguration.DownloadDevice(ipAddress) : null;
        }

        public static bool SetBezelConfiguration(int left, int top, int right, int bottom, string deviceConfigName, int outputIndex, int outputRotation, DeviceInfo deviceInfo)
        {
            // Nothing is sent to a device that fails the probe, and the result is then false.
            // There is no IsFake check here, so sample devices are probed like real ones.
            return  DeviceNetworkInterface.TestDeviceConnection(deviceInfo.NetworkInformation) ?
                        UploadConfiguration.SetBezelConfiguration(left, top, right, bottom, deviceConfigName, outputIndex, outputRotation, deviceInfo) : false;
        }

        public static DeviceConfig GetCurrentDeviceConfiguration(DeviceInfo deviceInfo)
        {
            // This method and the pass-throughs up to the button-lock calls forward straight to
            // the download and upload classes, with no connection probe at this level.
            return DownloadConfiguration.GetCurrentDeviceConfiguration(deviceInfo);
        }

        public static DeviceConfig GetPhysicalDeviceConfiguration(DeviceInfo deviceInfo, string deviceConfigurationName, Device device)
        {
            return DownloadConfiguration.GetPhysicalDeviceConfiguration(deviceInfo, deviceConfigurationName, device);
        }

        public static bool SetPhysicalDeviceConfiguration(BackgroundMedia backgroundMedia, bool globalViewEnabled, DeviceInfo deviceInfo, Tuple<double, double> inputPixelDensityAverage, int deviceAssociationIndex, string deviceConfigurationName, DeviceConfig deviceConfig)
        {
            return UploadConfiguration.SetPhysicalDeviceConfiguration(backgroundMedia, globalViewEnabled, deviceInfo, inputPixelDensityAverage, deviceAssociationIndex, deviceConfigurationName, deviceConfig);
        }

        // Locate API
        public static bool StartLocateDevice(DeviceInfo deviceInfo)
        {
            return UploadInformation.StartLocateDevice(deviceInfo);
        }

        public static bool StopLocateDevice(DeviceInfo deviceInfo)
        {
            return UploadInformation.StopLocateDevice(deviceInfo);
        }

        // Device buttons lock/unlock API
        public static bool LockDeviceButtons(DeviceInfo deviceInfo)
        {
            return UploadInformation.LockDeviceButtons(deviceInfo);
        }

        public static bool UnlockDeviceButtons(DeviceInfo deviceInfo)
        {
            return UploadInformation.UnlockDeviceButtons(deviceInfo);
        }

        // To retrieve the locate status when the service scans for QH2Go devices
        public static bool? GetDeviceLocateStatus(DeviceInfo deviceInformation)
        {
            // A null result means the status could not be read: the version lookup failed, the API
            // is below 2.0, or the request failed. It does not mean that locating is off.
            return DownloadInformation.GetDeviceLocateStatus(deviceInformation);
        }

        // To retrieve the device buttons lock status when the service scans for QH2Go devices
        public static bool? GetDeviceButtonsLockStatus(DeviceInfo deviceInformation)
        {
            return DownloadInformation.GetDeviceButtonsLockStatus(deviceInformation);
        }

        // Input Sources Information API
        public static bool SetDeviceCurrentInputSource(NetworkInfo networkInfo, InputSourceItem source, out string error)
        {
            // error starts as OK and is replaced here only if the probe fails. After a successful
            // probe, SetCurrentInputSource assigns the out text itself, and the caller receives
            // that text and result.
            error = "OK";
            if (!DeviceNetworkInterface.TestDeviceConnection(networkInfo))
            {
                error = "Unable to Reach Device";
                return false;
            }

            return UploadInformation.SetCurrentInputSource(networkInfo, source, out error);
        }

        // Display Information API
        public static bool DeviceShowDisplayInfo(NetworkInfo networkInfo, out string error)
        {
            // Same probe-then-forward pattern as SetDeviceCurrentInputSource. Unable to Reach
            // Device marks a failed probe, and any other text comes from UploadInformation.
            error = "OK";
            if (!DeviceNetworkInterface.TestDeviceConnection(networkInfo))
            {
                error = "Unable to Reach Device";
                return false;
            }

            return UploadInformation.DeviceShowDisplayInfo(networkInfo, out error);
        }

        public static bool DeviceHideDisplayInfo(NetworkInfo networkInfo, out string error)
        {
            error = "OK";
            if (!DeviceNetworkInterface.TestDeviceConnection(networkInfo))
            {
                error = "Unable to Reach Device";
                return false;
            }

            return UploadInformation.DeviceHideDisplayInfo(networkInfo, out error);
        }
    }
}
