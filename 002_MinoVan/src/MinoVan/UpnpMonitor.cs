/*
 * Watches the network for UPnP devices of type DisplayWall:1 through the Windows UPnP device
 * finder and reports arrivals and departures to a delegate supplied by the caller. The constructor
 * tries to get the SSDP service running and waits up to ten seconds for it. Start and stop calls
 * share startStopSyncLock with WatchSsdpServiceForStart, which polls the service once a second
 * and, once it runs, begins any search deferred through isStartRequested. Finder callbacks filter
 * by manufacturer, reduce the device's UDN to a serial number, take a per-serial lock and raise
 * the delegate on a new thread.
 */
using System;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using UPNPLib;
using SelraVio;
using System.Collections.Generic;

namespace MinoVan
{
    internal class UpnpMonitor : IUPnPDeviceFinderCallback, IDisposable
    {
        #region Parameter & Properties

        /// <summary>
        /// WatchSsdpServiceForStart replaces this once the service runs; a null finder makes
        /// StartDevicesDiscovery defer instead of start.
        /// </summary>
        private UPnPDeviceFinder upnpDeviceFinder;
        /// <summary>
        /// Zero means no active search; InternalStart sets it and StopDevicesDiscovery resets it.
        /// </summary>
        int finderSearchID;
        string upnpIdentifier;
        Thread ssdpWatchThread;
        /// <summary>
        /// Set when a start is requested with no finder and cleared by a stop, so the watch loop
        /// knows whether to begin searching.
        /// </summary>
        bool isStartRequested;
        /// <summary>
        /// Manual-reset, so once Dispose sets it every later wait returns at once and the watch
        /// loop ends.
        /// </summary>
        EventWaitHandle exitSsdpWatchWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
        const string SsdpServiceName = "SSDPSRV";
        object startStopSyncLock = new object();
        OnUpnpMonitorEvent upnpMonitorEventDelegate;
        public bool IsStarted = false;
        
        /// <summary>
        /// Holds one lock object per serial, created on demand by GetLockObject; nothing here
        /// removes entries.
        /// </summary>
        Dictionary<string, object> deviceLocksByUdn = new Dictionary<string, object>();

        #endregion
        #region Constructor & InitializeDeviceFind

        public UpnpMonitor(OnUpnpMonitorEvent upnpMonitorEventDelegate)
        {
            this.upnpMonitorEventDelegate = upnpMonitorEventDelegate;

            upnpDeviceFinder = new UPnPDeviceFinderClass();
            upnpIdentifier = "DisplayWall:1";

            // Start ssdpservice if not running
            using (ServiceController ssdpServiceController = new ServiceController(SsdpServiceName))
            {
                // A start is tried only when the service is neither running nor starting; a
                // failure is swallowed and the wait below decides.
                if ((ssdpServiceController.Status != ServiceControllerStatus.Running) &&
                    (ssdpServiceController.Status != ServiceControllerStatus.StartPending))
                {
                    try
                    {
                        ssdpServiceController.Start();
                    }
                    catch (Exception)
                    {
                        // Showing the error is futile
                    }
                }

                // Wait for full start
                try
                {
                    // Waits at most ten seconds; on timeout the constructor returns with the
                    // service possibly still stopped.
                    ssdpServiceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    // Just not wait forever
                }
            }
        }
        #endregion

        #region IDisposable members

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region Run While SSDPSrv Not Started

        /// <summary>
        /// Watch ssdp service and launch device discovery if requested
        /// </summary>
        private void WatchSsdpServiceForStart()
        {
            bool exitThread = false;
            using (ServiceController ssdpServiceController = new ServiceController(SsdpServiceName))
            {
                while (!exitThread)
                {
                    // Refresh is needed because ServiceController caches Status between reads.
                    ssdpServiceController.Refresh();
                    // Start search if requested and if ssdp service running
                    if (ssdpServiceController.Status == ServiceControllerStatus.Running)
                    {
                        lock (startStopSyncLock)
                        {
                            upnpDeviceFinder = new UPnPDeviceFinderClass();

                            // A pending start is carried out here, and the loop then ends whether
                            // or not one was requested.
                            if (isStartRequested)
                            {
                                InternalStart();
                            }
                        }

                        exitThread = true;
                    }
                    else
                    {
                        // True when Dispose signals the handle, which ends the loop; false means
                        // another poll after one second.
                        exitThread = exitSsdpWatchWaitHandle.WaitOne(TimeSpan.FromSeconds(1));
                    }
                }
            }
        }
        #endregion

        #region Runner methods

        /// <summary>
        /// Start DLNA Device discovery
        /// </summary>
        public bool StartDevicesDiscovery()
        {
            // A nonzero finderSearchID means a search is already running, so a repeat call only
            // sets IsStarted.
            lock (startStopSyncLock)
            {
                // Start seach only if not already started
                if (finderSearchID == 0)
                {
                    // Start
                    if (upnpDeviceFinder != null)
                    {
                        InternalStart();
                    }
                    // Or start later
                    else
                    {
                        isStartRequested = true;
                    }
                }

                // IsStarted becomes true even when the start was only deferred.
                IsStarted = true;
            }

            return true;
        }

        /// <summary>
        /// Stop DLNA Device discovery
        /// </summary>
        public bool StopDevicesDiscovery()
        {
            lock (startStopSyncLock)
            {
                // An active search is cancelled; otherwise only a pending deferred start is
                // withdrawn.
                if ((upnpDeviceFinder != null) && (finderSearchID != 0))
                {
                    // Stop and invalidate search
                    upnpDeviceFinder.CancelAsyncFind(finderSearchID);
                    finderSearchID = 0;
                }
                else
                {
                    isStartRequested = false;
                }
            }

            IsStarted = false;
            return true;
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopDevicesDiscovery();

                // kill thread
                if (ssdpWatchThread != null)
                {
                    // Signals the watch loop, then waits at most two seconds for it before
                    // dropping the reference.
                    exitSsdpWatchWaitHandle.Set();
                    ssdpWatchThread.Join(TimeSpan.FromSeconds(2));
                    ssdpWatchThread = null;
                }

                if (exitSsdpWatchWaitHandle != null) exitSsdpWatchWaitHandle.Dispose();
            }

            IsStarted = false;
        }
        #endregion

        #region IUPnPDeviceFound

        /// <summary>
        /// IUPnPDeviceFound method called when new device found
        /// </summary>
        public void DeviceAdded(int searchID, UPnPDevice upnpDevice)
        {
            // Ignore other devices            
            if (!ApiSettingsHelper.IsManufacturerNameSupported(upnpDevice.ManufacturerName)) return;

            string serialNumber = GetSerialFromUDN(upnpDevice.UniqueDeviceName);

            lock (GetLockObject(serialNumber)) // serializes all actions for this UpnpServer
            {
                // The check sits inside the lock, so a null serial still takes the shared
                // empty-key lock before returning.
                if (string.IsNullOrEmpty(serialNumber))
                    return;

                // Retrieve control point url and services urls
                IUPnPDeviceDocumentAccess docAccess = upnpDevice as IUPnPDeviceDocumentAccess;
                if (docAccess != null)
                {
                    string deviceDocument = docAccess.GetDocumentURL();
                    IPAddress deviceAddress;
                    // Only a description URL whose host is a literal IP address is reported; a
                    // host name fails IPAddress.TryParse and the device is ignored.
                    if (!string.IsNullOrEmpty(deviceDocument) && IPAddress.TryParse(new Uri(deviceDocument).Host, out deviceAddress))
                    {
                        // The delegate runs on its own thread, so the lock covers the checks and
                        // the thread start, not the delegate call itself.
                        var thread = new Thread(() => upnpMonitorEventDelegate(serialNumber, deviceAddress.ToString(), UpnpMonitorEvent.DEVICE_ADDED));
                        thread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// IUPnPDeviceFound method called when new device disappeared
        /// </summary>
        public void DeviceRemoved(int searchID, string uniqueDeviceName)
        {
            string serialNumber = GetSerialFromUDN(uniqueDeviceName);

            lock (GetLockObject(serialNumber)) // serializes all actions for this UpnpServer
            {
                // Removals are reported with an empty address and no manufacturer check, since
                // only the UDN is available.
                var thread = new Thread(() => upnpMonitorEventDelegate(serialNumber, "", UpnpMonitorEvent.DEVICE_DELETED));
                thread.Start();
            }
        }
        
        public void SearchComplete(int searchID)
        {
            
        }
        #endregion

        /// <summary>
        /// For example, uuid:UDN:AB12 gives AB12 and uuid:AB12 gives AB12; a name without the uuid:
        /// prefix, or null, is returned as is.
        /// </summary>
        static string GetSerialFromUDN(string uniqueDeviceName)
        {
            string uuid = uniqueDeviceName;
            if (!string.IsNullOrEmpty(uniqueDeviceName) && uniqueDeviceName.StartsWith("uuid:", StringComparison.OrdinalIgnoreCase))
            {
                uuid = uniqueDeviceName.Remove(0, "uuid:".Length);
                // IS8s support an extra prefix
                if (!string.IsNullOrEmpty(uuid) && uuid.StartsWith("UDN:", StringComparison.OrdinalIgnoreCase))
                {
                    uuid = uuid.Remove(0, "UDN:".Length);
                }
            }
            return uuid;
        }

        /// <summary>
        /// Strips only the uuid: prefix, so uuid:AB12 gives AB12; anything else is returned
        /// unchanged.
        /// </summary>
        static string GetIpAddressFromUDN(string uniqueDeviceName)
        {
            if (!string.IsNullOrEmpty(uniqueDeviceName) && uniqueDeviceName.StartsWith("uuid:", StringComparison.OrdinalIgnoreCase))
            {
                return uniqueDeviceName.Remove(0, "uuid:".Length);
            }
            return uniqueDeviceName;
        }

        /// <summary>
        /// Callers hold startStopSyncLock. The search type becomes
        /// urn:schemas-upnp-org:device:DisplayWall:1, and this object receives the callbacks.
        /// </summary>
        void InternalStart()
        {
            finderSearchID = upnpDeviceFinder.CreateAsyncFind("urn:schemas-upnp-org:device:" + upnpIdentifier, 0, this);

            // IMPORTANT: do NOT enumerate document before: the modifications sent by device can case race conditions if incomplete
            upnpDeviceFinder.StartAsyncFind(finderSearchID);

            IsStarted = true;
        }

        private object GetLockObject(string udn)
        {
            object result;
            udn = udn ?? string.Empty;
            // Locking the dictionary's SyncRoot makes concurrent callbacks for one serial get the
            // same lock object.
            lock (((System.Collections.ICollection)deviceLocksByUdn).SyncRoot)
            {
                if (!deviceLocksByUdn.TryGetValue(udn, out result))
                {
                    result = new object();
                    deviceLocksByUdn.Add(udn, result);
                }
            }
            return result;
        }
        /// <summary>
        /// Receives the serial number, the device's IP address (empty on removal) and the event
        /// kind.
        /// </summary>
        public delegate void OnUpnpMonitorEvent(string serialNumber, string address, UpnpMonitorEvent upnpMonitorEvent);
    }
}
