/*
 * Reads a device's state over its JSON HTTP API at the device's address on DEVICE_API_PORT_NUMBER.
 * Each public entry builds a JsonServiceClient and asks DeviceNetworkInterface for the API
 * version. It then issues GET requests on paths of the form Device/{version}/{resource} and
 * deserializes each response stream with ServiceStack's JsonSerializer. The full download treats
 * Info, the outputs and the input as required and abandons if any of them fails. Locate,
 * button-lock, display-info and input-source status are optional: they are fetched only from API
 * 2.0 onward and left null when unavailable. DeviceJsonParser converts the JSON objects into the
 * program's own types.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using ServiceStack;
using ServiceStack.Text;

using SelraVio;
using SelraVio.JsonObjects;


namespace MinoVan
{
    public static class DownloadInformation
    {
        // To retrieve the default input source info when the service scans for QH2Go devices
        public static bool DownloadDeviceInformation(NetworkInfo networkInformation, out DeviceInfo deviceInformation)
        {
            // An address that Utils reports as not joinable fails before any HTTP client is
            // created.
            if (!Utils.IsIPAddressJoinable(networkInformation.IPAddress))
            {
                deviceInformation = null;
                return false;
            }

            // Create JSON service client
            var deviceClient = new JsonServiceClient(Constants.HTTP_PREFIX + networkInformation.IPAddress + ":" + Constants.DEVICE_API_PORT_NUMBER);
            // The version number is part of every request path, so nothing else can be fetched
            // until this lookup succeeds.
            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out var apiVersion))
            {
                deviceInformation = null;
                return false;
            }

            // Download device information
            var infoDown = DownloadDeviceInformation(deviceClient, apiVersion);
            if (infoDown == null)
            {
                deviceInformation = null;
                return false;
            }

            var outputsDown = DownloadDeviceOutputs(deviceClient, apiVersion);
            if (outputsDown == null)
            {
                deviceInformation = null;
                return false;
            }

            var inputDown = DownloadDeviceInput(deviceClient, apiVersion);
            if (inputDown == null)
            {
                deviceInformation = null;
                return false;
            }

            // The four optional statuses below stay null unless their request returned HTTP 200.
            // Below API 2.0 the helpers send nothing and return a null response, so null here
            // means unknown rather than false. response is reused across the calls, but each
            // helper assigns it on every path, so no check sees the previous call's response.
            bool? isDeviceLocating = null;
            var locateStatus = GetDeviceLocateStatus(deviceClient, apiVersion, out var response);
            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                isDeviceLocating = locateStatus.Locating;
            }

            bool? areDeviceButtonsLocked = null;
            var buttonsLockStatus = GetDeviceButtonsLockStatus(deviceClient, apiVersion, out response);
            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                areDeviceButtonsLocked = buttonsLockStatus.ButtonsLocked;
            }

            bool? isDisplayInfoShowing = null;
            var displayInfoShowingStatus = GetDeviceDisplayInfoShowingStatus(deviceClient, apiVersion, out response);
            if (response != null && response.StatusCode == HttpStatusCode.OK && displayInfoShowingStatus != null)
            {
                isDisplayInfoShowing = displayInfoShowingStatus.DisplayInfo;
            }

            SelraVio.InputSourcesInfo inputSourcesInfo = null;
            var jsonInputSourcesInfo = GetDeviceInputSourcesInfo(deviceClient, apiVersion, out response);
            if (response != null && response.StatusCode == HttpStatusCode.OK && jsonInputSourcesInfo != null)
            {
                inputSourcesInfo = DeviceJsonParser.JsonInputSourcesInfoToInputSourcesInfo(jsonInputSourcesInfo);
            }

            // The parser receives only the required parts, and the optional statuses are attached
            // after it succeeds. A null from the parser discards them and returns false with a
            // null device.
            deviceInformation = DeviceJsonParser.JsonInformationToDeviceInfo(infoDown, outputsDown, inputDown);
            if (deviceInformation == null)
            {
                return false;
            }

            deviceInformation.IsLocateStarted = isDeviceLocating;
            deviceInformation.AreButtonsLocked = areDeviceButtonsLocked;
            deviceInformation.IsDisplayInfoShowing = isDisplayInfoShowing;
            deviceInformation.InputSourcesInfo = inputSourcesInfo;

            return true;
        }

        /// <summary>
        /// Example of the path format: apiVersion 2.0 formats as 2 under the invariant culture,
        /// giving Device/2/Info, and 2.5 gives Device/2.5/Info whatever the machine's locale, where
        /// the current culture could have written a comma. There is no 2.0 gate on this request.
        /// </summary>
        private static Info DownloadDeviceInformation(JsonServiceClient deviceClient, double apiVersion)
        {
            if (!RequestHandler.ExecuteGetRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/Info", out var response))
            {
                return null;
            }

            return JsonSerializer.DeserializeFromStream<Info>(response.GetResponseStream());
        }

        /// <summary>
        /// Standalone status query. Unlike the full download, it does not check IsIPAddressJoinable
        /// first, and it returns null when the version lookup fails, the API is below 2.0 or the
        /// request fails.
        /// </summary>
        public static bool? GetDeviceLocateStatus(DeviceInfo deviceInfo)
        {
            var deviceClient = new JsonServiceClient(Constants.HTTP_PREFIX + deviceInfo.NetworkInformation.IPAddress + ":" + Constants.DEVICE_API_PORT_NUMBER);
            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out var apiVersion))
            {
                return null;
            }

            var locateStatus = GetDeviceLocateStatus(deviceClient, apiVersion, out var response);
            return locateStatus?.Locating;
        }

        /// <summary>
        /// Same flow and null cases as GetDeviceLocateStatus above, reading ButtonsLocked instead
        /// of Locating.
        /// </summary>
        public static bool? GetDeviceButtonsLockStatus(DeviceInfo deviceInfo)
        {
            var deviceClient = new JsonServiceClient(Constants.HTTP_PREFIX + deviceInfo.NetworkInformation.IPAddress + ":" + Constants.DEVICE_API_PORT_NUMBER);
            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out var apiVersion))
            {
                return null;
            }

            var buttonsLockStatus = GetDeviceButtonsLockStatus(deviceClient, apiVersion, out var response);
            return buttonsLockStatus?.ButtonsLocked;
        }

        /// <summary>
        /// A device below API 2.0 gets no request at all. response is set to null, so a caller that
        /// checks for HTTP 200 treats the status as unknown.
        /// </summary>
        private static DeviceLocatingStatus GetDeviceLocateStatus(JsonServiceClient deviceClient, double apiVersion, out HttpWebResponse response)
        {
            if (apiVersion < 2.0)
            {
                response = null;
                return null;
            }

            // Execute Locate request
            if (!RequestHandler.ExecuteGetRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/Locate", out response))
            {
                return null;
            }

            // Read response
            return JsonSerializer.DeserializeFromStream<DeviceLocatingStatus>(response.GetResponseStream());
        }

        /// <summary>
        /// Same 2.0 gate and null handling as the locate helper, on the ButtonLock path.
        /// </summary>
        private static DeviceButtonsLockStatus GetDeviceButtonsLockStatus(JsonServiceClient deviceClient, double apiVersion, out HttpWebResponse response)
        {
            if (apiVersion < 2.0)
            {
                response = null;
                return null;
            }

            // Execute Lock request
            if (!RequestHandler.ExecuteGetRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/ButtonLock", out response))
            {
                return null;
            }

            // Read response
            return JsonSerializer.DeserializeFromStream<DeviceButtonsLockStatus>(response.GetResponseStream());
        }

        /// <summary>
        /// inputSourcesInfo is cleared first, so it is null on every false return. error is Unable
        /// to Reach Device when the address is not joinable, and Server error for any later
        /// failure, including an API below 2.0, where the helper returns null. It is OK on success.
        /// </summary>
        public static bool GetDeviceInputSourcesInfo(NetworkInfo networkInformation, out SelraVio.InputSourcesInfo inputSourcesInfo, out string error)
        {
            inputSourcesInfo = null;
            if (!Utils.IsIPAddressJoinable(networkInformation.IPAddress))
            {
                error = "Unable to Reach Device";
                return false;
            }

            // Create JSON service client
            var deviceClient = new JsonServiceClient(Constants.HTTP_PREFIX + networkInformation.IPAddress + ":" + Constants.DEVICE_API_PORT_NUMBER);
            if (!DeviceNetworkInterface.GetApiVersion(deviceClient, out var apiVersion))
            {
                error = "Server error";
                return false;
            }

            // Download input sources information
            var jsonInputSourcesInfo = GetDeviceInputSourcesInfo(deviceClient, apiVersion, out var response);
            if (jsonInputSourcesInfo == null)
            {
                error = "Server error";
                return false;
            }

            inputSourcesInfo = DeviceJsonParser.JsonInputSourcesInfoToInputSourcesInfo(jsonInputSourcesInfo);
            if (inputSourcesInfo == null)
            {
                error = "Server error";
                return false;
            }

            error = "OK";
            return true;
        }

        // Download device outputs information (edid & window settings)
        private static List<OutputStatus> DownloadDeviceOutputs(JsonServiceClient deviceClient, double apiVersion)
        {
            // Asks for OutputCount, then requests each index from 0 to count minus 1. An index
            // whose request fails is skipped, so the list can be shorter than the count and
            // positions shift. With a count of 4 and index 2 failing, the list holds outputs 0, 1
            // and 3. Only a failed count request gives null. A count of 0 gives an empty list,
            // which the full download accepts.
            var outputsDown = new List<OutputStatus>();

            if (!RequestHandler.ExecuteGetRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/OutputCount", out var response))
            {
                return null;
            }

            var outputsCount = JsonSerializer.DeserializeFromStream<OutputCountValue>(response.GetResponseStream()).OutputCount;
            for (var i = 0; i < outputsCount; i++)
            {
                if (RequestHandler.ExecuteGetRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/OutputStatus/" + i, out response))
                {
                    var outputDown = JsonSerializer.DeserializeFromStream<OutputStatus>(response.GetResponseStream());
                    outputsDown.Add(outputDown);
                }
            }

            return outputsDown;
        }

        // Download device input (edid)
        private static SelraVio.JsonObjects.Input DownloadDeviceInput(JsonServiceClient deviceClient, double apiVersion)
        {
            // Unlike the status helpers, this request has no 2.0 gate, so it is sent for every API
            // version.
            if (!RequestHandler.ExecuteGetRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/Input", out var response))
            {
                return null;
            }

            return JsonSerializer.DeserializeFromStream<SelraVio.JsonObjects.Input>(response.GetResponseStream());
        }

        /// <summary>
        /// Same 2.0 gate as the locate helper. The full download also checks the returned object
        /// for null before reading DisplayInfo.
        /// </summary>
        private static DeviceDisplayInfoShowingStatus GetDeviceDisplayInfoShowingStatus(JsonServiceClient deviceClient, double apiVersion, out HttpWebResponse response)
        {
            if (apiVersion < 2.0)
            {
                response = null;
                return null;
            }

            // Execute GetInfoShowing request
            if (!RequestHandler.ExecuteGetRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/DisplayInfo", out response))
            {
                return null;
            }

            // Read response
            return JsonSerializer.DeserializeFromStream<DeviceDisplayInfoShowingStatus>(response.GetResponseStream());
        }

        /// <summary>
        /// Shared by the full download, which requires HTTP 200 and a non-null object, and by the
        /// public GetDeviceInputSourcesInfo, which checks only the returned object.
        /// </summary>
        private static SelraVio.JsonObjects.InputSourcesInfo GetDeviceInputSourcesInfo(JsonServiceClient deviceClient, double apiVersion, out HttpWebResponse response)
        {
            if (apiVersion < 2.0)
            {
                response = null;
                return null;
            }

            // Download input sources information
            if (!RequestHandler.ExecuteGetRequest(deviceClient, "Device/" + apiVersion.ToString(CultureInfo.InvariantCulture) + "/InputSources", out response))
            {
                return null;
            }

            return JsonSerializer.DeserializeFromStream<SelraVio.JsonObjects.InputSourcesInfo>(response.GetResponseStream());
        }
    }
}
