using System.Net;

using ServiceStack;
using ServiceStack.Text;

using SelraVio;
using SelraVio.JsonObjects;

namespace MinoVan
{
	public static class DeviceNetworkInterface
	{
		/// <summary>
		/// Attempts to connect to a device with a given IP address.
		/// </summary>
		public static bool TestDeviceConnection(NetworkInfo networkInformation)
		{
			return TestDeviceConnection(networkInformation.IPAddress);
		}

		/// <summary>
		/// Attempts to connect to a device with a given IP address.
		/// </summary>
		public static bool TestDeviceConnection(string ipAddress)
		{
			// The device API URL is built from the prefix, the IP address and the fixed API port.
			string requestType = $"{Constants.HTTP_PREFIX}{ipAddress}:" +
				$"{Constants.DEVICE_API_PORT_NUMBER}";

			var deviceClient = new JsonServiceClient(requestType);
			HttpWebResponse webResponse;

			var isAlive = RequestHandler.ExecuteGetRequest(
				deviceClient, "Device/APIVersion/IsAlive",
				out webResponse);

			return isAlive;
		}

		/// <summary>
		/// Returns the device API version.
		/// </summary>
		public static bool GetApiVersion(JsonServiceClient deviceClient, out double apiVersion)
		{
			string query = "Device/APIVersion";
			HttpWebResponse webResponse;

			RequestHandler.ExecuteGetRequest(deviceClient, query, out webResponse);

			// The device returned an error response.
			if (webResponse == null)
			{
				// -1 means no version could be read. Callers stop when this method returns false.
				apiVersion = -1;
				return false;
			}

			// Deserialize the response into a JSON API version object.
			var jsonApiVersion = JsonSerializer.DeserializeFromStream<ApiVersion>(
				webResponse.GetResponseStream());
			apiVersion = jsonApiVersion.APIVersion;

			return true;
		}
	}
}
