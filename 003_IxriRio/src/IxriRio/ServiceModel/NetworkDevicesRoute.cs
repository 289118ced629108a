using ServiceStack;

namespace IxriRio.ServiceModel
{
    /// <summary>
    /// Request DTOs of NetworkDevicesService.
    /// </summary>
    public class NetworkDevicesRoute
    {
        [Route("/GetNetworkDevices", "GET")]
        public class GetNetworkDevices
        {
        }

        /// <summary>Async: answer at once and refresh in the background.</summary>
        [Route("/RefreshNetworkDevices/{Async}", "GET")]
        public class RefreshNetworkDevices
        {
            public bool Async { get; set; }
        }

        [Route("/StartNetworkDevicesDiscovery", "GET")]
        public class StartNetworkDevicesDiscovery
        {
        }

        [Route("/StopNetworkDevicesDiscovery", "GET")]
        public class StopNetworkDevicesDiscovery
        {
        }

        [Route("/SearchNetworkDeviceByIpAddress/{IpAddress}", "GET")]
        public class SearchNetworkDeviceByIpAddress
        {
            public string IpAddress { get; set; }
        }
    }
}
