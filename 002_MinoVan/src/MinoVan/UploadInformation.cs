using System.Globalization;
using System.Net;
using ServiceStack;
using ServiceStack.Text;
using SelraVio;

namespace MinoVan
{
    public class UploadInformation
    {
        /// <summary>
        /// Sends a request to locate a device with a given address.
        /// </summary>
        /// <param name="deviceInfo">The device info.</param>
        /// <returns>True if the command was sent successfully.</returns>
        public static bool StartLocateDevice(DeviceInfo deviceInfo)
        {
            var deviceClient = new JsonServiceClient
            (
                Constants.HTTP_PREFIX +
                deviceInfo.NetworkInformation.IPAddress +
                ":" +
                Constants.DEVICE_API_PORT_NUMBER
            );

            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out var apiVersion))
            {
                return false;
            }

            return StartLocateDevice(deviceClient, apiVersion, out _);
        }

        /// <summary>
        /// Sends a request to cancel the locate function on a device with the given address.
        /// </summary>
        /// <param name="deviceInfo">The device info.</param>
        /// <returns>True if the command was sent successfully.</returns>
        public static bool StopLocateDevice(DeviceInfo deviceInfo)
        {
            var deviceClient = new JsonServiceClient
            (
                Constants.HTTP_PREFIX +
                deviceInfo.NetworkInformation.IPAddress +
                ":" +
                Constants.DEVICE_API_PORT_NUMBER
            );

            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out var apiVersion))
            {
                return false;
            }

            return StopLocateDevice(deviceClient, apiVersion, out _);
        }

        /// <summary>
        /// Sends a request to lock the buttons on a device with the given address.
        /// </summary>
        /// <param name="deviceInfo">The device info.</param>
        /// <returns>True if the command was sent successfully.</returns>
        public static bool LockDeviceButtons(DeviceInfo deviceInfo)
        {
            var deviceClient = new JsonServiceClient
            (
                Constants.HTTP_PREFIX +
                deviceInfo.NetworkInformation.IPAddress +
                ":" +
                Constants.DEVICE_API_PORT_NUMBER
            );

            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out var apiVersion))
            {
                return false;
            }

            return LockDeviceButtons(deviceClient, apiVersion, out _);
        }

        /// <summary>
        /// Sends a request to unlock the buttons on a device with the given address.
        /// </summary>
        /// <param name="deviceInfo">The device info.</param>
        /// <returns>True if the command was sent successfully.</returns>
        public static bool UnlockDeviceButtons(DeviceInfo deviceInfo)
        {
            var deviceClient = new JsonServiceClient
            (
                Constants.HTTP_PREFIX +
                deviceInfo.NetworkInformation.IPAddress +
                ":" +
                Constants.DEVICE_API_PORT_NUMBER
            );

            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out var apiVersion))
            {
                return false;
            }

            return UnlockDeviceButtons(deviceClient, apiVersion, out _);
        }

        /// <summary>
        /// Sends a request to locate the device.
        /// </summary>
        /// <param name="deviceClient">The device client.</param>
        /// <param name="apiVersion">The API version.</param>
        /// <param name="response">The response.</param>
        /// <returns>True if the command was sent successfully.</returns>
        private static bool StartLocateDevice(JsonServiceClient deviceClient, double apiVersion, out HttpWebResponse response)
        {
            if (!RequestHandler.ExecutePutRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/Locate", null,
                out response))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a request to cancel the device locate.
        /// </summary>
        /// <param name="deviceClient">The device client.</param>
        /// <param name="apiVersion">The API version.</param>
        /// <param name="response">The response.</param>
        /// <returns>True if the command was sent successfully.</returns>
        private static bool StopLocateDevice(JsonServiceClient deviceClient, double apiVersion, out HttpWebResponse response)
        {
            if (!RequestHandler.ExecuteDeleteRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/Locate",
                out response))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a request to lock the device buttons.
        /// </summary>
        /// <param name="deviceClient">The device client.</param>
        /// <param name="apiVersion">The API version.</param>
        /// <param name="response">The response.</param>
        /// <returns>True if the command was sent successfully.</returns>
        private static bool LockDeviceButtons(JsonServiceClient deviceClient, double apiVersion, out HttpWebResponse response)
        {
            if (!RequestHandler.ExecutePutRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/ButtonLock", null,
                out response))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a request to unlock the device buttons.
        /// </summary>
        /// <param name="deviceClient">The device client.</param>
        /// <param name="apiVersion">The API version.</param>
        /// <param name="response">The response.</param>
        /// <returns>True if the command was sent successfully.</returns>
        private static bool UnlockDeviceButtons(JsonServiceClient deviceClient, double apiVersion, out HttpWebResponse response)
        {
            if (!RequestHandler.ExecuteDeleteRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/ButtonLock",
                out response))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a request to the device to set the current input source.
        /// </summary>
        /// <param name="networkInfo">The device network info.</param>
        /// <param name="source">The source.</param>
        /// <param name="error">The error.</param>
        /// <returns>True if sent successfully.</returns>
        public static bool SetCurrentInputSource(NetworkInfo networkInfo, InputSourceItem source, out string error)
        {
            // Default to ok.
            error = "OK";

            if (!Utils.IsIPAddressJoinable(networkInfo.IPAddress))
            {
                error = "Unable to Reach Device";
                return false;
            }

            var deviceClient = new JsonServiceClient
            (
                Constants.HTTP_PREFIX +
                networkInfo.IPAddress +
                ":" +
                Constants.DEVICE_API_PORT_NUMBER
            );

            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out var apiVersion))
            {
                error = "Server error";
                return false;
            }

            var isSuccess = SetCurrentInputSource(deviceClient, apiVersion, source);

            if (!isSuccess)
            {
                error = "Server error";
            }

            return isSuccess;
        }

        /// <summary>
        /// Sends a request to the device to display the info screen.
        /// </summary>
        /// <param name="networkInfo">The device network info.</param>
        /// <param name="error">The error.</param>
        /// <returns>True if sent successfully.</returns>
        public static bool DeviceShowDisplayInfo(NetworkInfo networkInfo, out string error)
        {
            // Default to ok.
            error = "OK";

            if (!Utils.IsIPAddressJoinable(networkInfo.IPAddress))
            {
                error = "Unable to Reach Device";
                return false;
            }

            var deviceClient = new JsonServiceClient
            (
                Constants.HTTP_PREFIX +
                networkInfo.IPAddress +
                ":" +
                Constants.DEVICE_API_PORT_NUMBER
            );

            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out var apiVersion))
            {
                error = "Server error";
                return false;
            }

            var isSuccess = DeviceShowDisplayInfo(deviceClient, apiVersion);

            if (!isSuccess)
            {
                error = "Server error";
            }

            return isSuccess;
        }

        /// <summary>
        /// Sends a request to the device to hide the info screen.
        /// </summary>
        /// <param name="networkInfo">The device network info.</param>
        /// <param name="error">The error.</param>
        /// <returns>True if sent successfully.</returns>
        public static bool DeviceHideDisplayInfo(NetworkInfo networkInfo, out string error)
        {
            // Default to ok.
            error = "OK";

            if (!Utils.IsIPAddressJoinable(networkInfo.IPAddress))
            {
                error = "Unable to Reach Device";
                return false;
            }

            var deviceClient = new JsonServiceClient
            (
                Constants.HTTP_PREFIX +
                networkInfo.IPAddress +
                ":" +
                Constants.DEVICE_API_PORT_NUMBER
            );

            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out var apiVersion))
            {
                error = "Server error";
                return false;
            }

            var isSuccess = DeviceHideDisplayInfo(deviceClient, apiVersion);

            if (!isSuccess)
            {
                error = "Server error";
            }

            return isSuccess;
        }

        /// <summary>
        /// Sends a request to the device to set the current input source.
        /// </summary>
        /// <param name="deviceClient">The device client.</param>
        /// <param name="apiVersion">The API version.</param>
        /// <param name="source">The source.</param>
        /// <returns>True if sent successfully.</returns>
        private static bool SetCurrentInputSource(JsonServiceClient deviceClient, double apiVersion,
            InputSourceItem source)
        {
            if (apiVersion < 2)
            {
                return false;
            }

            if (!RequestHandler.ExecutePutRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/CurrentInputSource/" + source.Id,
                null,
                out var _))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a request to the device to display the info screen.
        /// </summary>
        /// <param name="deviceClient">The device client.</param>
        /// <param name="apiVersion">The API version.</param>
        /// <returns>True if sent successfully.</returns>
        private static bool DeviceShowDisplayInfo(JsonServiceClient deviceClient, double apiVersion)
        {
            if (apiVersion < 2)
            {
                return false;
            }

            if (!RequestHandler.ExecutePutRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/DisplayInfo",
                null,
                out var _))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a request to the device to stop displaying the info screen.
        /// </summary>
        /// <param name="deviceClient">The device client.</param>
        /// <param name="apiVersion">The API version.</param>
        /// <returns>True if sent successfully.</returns>
        private static bool DeviceHideDisplayInfo(JsonServiceClient deviceClient, double apiVersion)
        {
            if (apiVersion < 2)
            {
                return false;
            }

            if (!RequestHandler.ExecuteDeleteRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/DisplayInfo",
                out var _))
            {
                return false;
            }

            return true;
        }
    }
}
