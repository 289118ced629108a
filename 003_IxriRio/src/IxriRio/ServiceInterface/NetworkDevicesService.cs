/*
 * A ServiceStack service whose GET handlers act on the shared Session.SessionInstance: they list
 * the known network devices, refresh them, start or stop discovery, and look up one device by IP
 * address. Each handler builds a log prefix, logs entry, and answers 403 when no session is
 * active. It then does its work, logs exit and returns a MyResponse carrying a success flag, HTTP
 * status, message and optional payload. Any exception becomes a 500 response. The refresh and
 * discovery paths push a devices-changed notification through ServerEvents, so connected clients
 * learn of changes without polling.
 */
using System;
using System.Threading.Tasks;
using MinoVan;
using SelraVio;
using ServiceStack;
using IxriRio.ServiceModel;
using static SelraVio.Utils;
using QH2GOLogger;

namespace IxriRio.ServiceInterface
{
    public class NetworkDevicesService : Service
    {
        /// <summary>
        /// Passed into a new ServerEventHandler each time a devices-changed notification is sent,
        /// both from the refresh handler and from the discovery callback.
        /// </summary>
        public IServerEvents ServerEvents { get; set; }
        public object Get(NetworkDevicesRoute.GetNetworkDevices request)
        {
            // All handlers are named Get, so the request type name in this prefix is what tells
            // their log lines apart, e.g. "...(GetNetworkDevices)" versus
            // "...(RefreshNetworkDevices)".
            string methodInfo = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodInfo, "Entered"));
            try
            {
                // The session gate comes before any device work; the error reply is a
                // MyResponse<string> with a null payload, so its payload type differs from the
                // success reply's.
                if (!Session.SessionInstance.IsSessionActive)
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodInfo, "No Active Session"));
                    return new MyResponse<string>(false, System.Net.HttpStatusCode.Forbidden, "No Active Session", null);
                }



                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodInfo, "Exited"));


                // Returns the list the session already holds; nothing is refreshed here, so
                // callers wanting current data call RefreshNetworkDevices first.
                return new MyResponse<NetworkDevices>(true, System.Net.HttpStatusCode.OK, "OK", Session.SessionInstance.GetNetworkDevices());
            }
            catch (Exception)
            {
                // The exception object is not passed to the logger; only the fixed "Server error"
                // text is logged, and the client gets a 500 with the same text.
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodInfo, "Server error"));
                return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null);
            }
        }
        public object Get(NetworkDevicesRoute.RefreshNetworkDevices request)
        {
            string methodInfo = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodInfo, "Entered"));
            try
            {
                if (!Session.SessionInstance.IsSessionActive)
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodInfo, "No Active Session"));
                    return new MyResponse<string>(false, System.Net.HttpStatusCode.Forbidden, "No Active Session", null);
                }
                // With Async set, the OK reply is sent before the refresh runs, and an exception
                // inside the Task.Run lambda does not reach the catch below, so the caller still
                // sees OK.
                if (request.Async)
                {
                    Task.Run(async () =>
                    {
                        await Session.SessionInstance.RefreshDeviceList();
                        // Created only after the awaited refresh completes, so clients told of the
                        // change read the updated list.
                        ServerEventHandler serverEvents = new ServerEventHandler(ServerEvents);
                        serverEvents.DevicesChangedEvent();
                    });
                }
                else
                {
                    // Wait blocks this request until the refresh ends; a failure surfaces here as
                    // an exception and is turned into a 500 by the catch below.
                    Session.SessionInstance.RefreshDeviceList().Wait();
                    ServerEventHandler serverEvents = new ServerEventHandler(ServerEvents);
                    serverEvents.DevicesChangedEvent();
                }

                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodInfo, "Exited"));


                return new MyResponse<string>(true, System.Net.HttpStatusCode.OK, "OK", null);
            }
            catch (Exception)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodInfo, "Server error"));
                return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null);
            }
        }

        public object Get(NetworkDevicesRoute.StartNetworkDevicesDiscovery request)
        {
            string methodInfo = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodInfo, "Entered"));
            try
            {
                if (!Session.SessionInstance.IsSessionActive)
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodInfo, "No Active Session"));
                    return new MyResponse<string>(false, System.Net.HttpStatusCode.Forbidden, "No Active Session", null);
                }
                // OnNewDeviceAddedHandle is handed to the session as the callback for newly found
                // devices; the call's result is not awaited, so OK is returned once discovery has
                // been started.
                Session.SessionInstance.StartDeviceDiscoveryAsync(new Session.OnNewDeviceAdded(OnNewDeviceAddedHandle));

                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodInfo, "Exited"));


                return new MyResponse<string>(true, System.Net.HttpStatusCode.OK, "OK", null);
            }
            catch (Exception)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodInfo, "Server error"));
                return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null);
            }
        }
        public object Get(NetworkDevicesRoute.StopNetworkDevicesDiscovery request)
        {
            string methodInfo = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodInfo, "Entered"));
            try
            {
                if (!Session.SessionInstance.IsSessionActive)
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodInfo, "No Active Session"));
                    return new MyResponse<string>(false, System.Net.HttpStatusCode.Forbidden, "No Active Session", null);
                }
                // Stopping runs in the background, so OK is returned before discovery has actually
                // stopped, and a failure inside the lambda is not seen by the catch below.
                Task.Run(async () =>
                {
                    await Session.SessionInstance.StopDevicesDiscoveryAsync();
                });

                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodInfo, "Exited"));


                return new MyResponse<string>(true, System.Net.HttpStatusCode.OK, "OK", null);
            }
            catch (Exception)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodInfo, "Server error"));
                return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null);
            }
        }
        public object Get(NetworkDevicesRoute.SearchNetworkDeviceByIpAddress request)
        {
            string methodInfo = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodInfo, "Entered"));
            try
            {
                if (!Session.SessionInstance.IsSessionActive)
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodInfo, "No Active Session"));
                    return new MyResponse<DeviceInfo>(false, System.Net.HttpStatusCode.Forbidden, "No Active Session", null);
                }

                // The IP address is passed to the session as sent, with no format check here;
                // whatever the session returns becomes the payload.
                var results = Session.SessionInstance.GetDeviceInfoByIpAddress(request.IpAddress);

                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodInfo, "Exited"));


                return new MyResponse<DeviceInfo>(true, System.Net.HttpStatusCode.OK, "OK", results);
            }
            catch (Exception)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodInfo, "Server error"));
                return new MyResponse<DeviceInfo>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null);
            }
        }
        /// <summary>
        /// Callback run by the session for new devices; it sends the same devices-changed event as
        /// the refresh path, so clients handle both cases alike.
        /// </summary>
        private void OnNewDeviceAddedHandle()
        {
            ServerEventHandler serverEvents = new ServerEventHandler(ServerEvents);
            serverEvents.DevicesChangedEvent();
        }
    }
}
