namespace RaldaZa.Model
{
    using RaldaZa.Common;
    using RaldaZa.Model.DataLink;
    using SelraVio;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Displays service instance.
    /// </summary>
    public sealed class NetworkDevicesService : INetworkDevicesService
    {
        /// <summary>
        /// RefreshNetworkDevices replaces this object outright, so a list from GetNetworkDevices
        /// goes stale after a refresh.
        /// </summary>
        private NetworkDevices networkDeviceList;

        /// <summary>
        /// Called without a null check when devices change, so it must be set before events arrive.
        /// </summary>
        private Action serverEventCallback;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkDevicesService"/> class.
        /// </summary>
        public NetworkDevicesService()
        {
            networkDeviceList = new NetworkDevices();
        }

        /// <summary>
        /// Gets device list.
        /// </summary>
        /// <returns>NetworkDevices.</returns>
        public NetworkDevices GetNetworkDevices()
        {
            return networkDeviceList;
        }

        /// <summary>
        /// Get Device Info Object.
        /// </summary>
        /// <param name="SerialNumber">serialnumber of the Device.</param>
        /// <returns>NetworkDevices.</returns>
        public DeviceInfo GetDeviceInfo(string SerialNumber)
        {
            // Returns null instead of throwing when no list is held.
            if (networkDeviceList == null)
            {
                return null;
            }

            return networkDeviceList.GetDeviceInfoBySerialNumber(SerialNumber);
        }

        /// <summary>
        /// Server Event Response call back.
        /// </summary>
        /// <param name="message">sent by server.</param>
        public void ServerEventCallBack(string message)
        {
            // Messages other than DEVICES_CHANGED are ignored.
            if (message == ServerEventMessages.DEVICES_CHANGED)
            {
                // The list is refreshed before the callback runs, so the callback sees the new
                // devices.
                this.RefreshNetworkDevices();
                serverEventCallback();
            }
        }

        /// <summary>
        /// Listening to the Server Events.
        /// </summary>
        /// <param name="callBack">call back for device changed.</param>
        public void StartListeningToServerEvents(Action callBack)
        {
            // The callback is stored before the handler is registered, so an event that arrives at
            // once finds it set.
            serverEventCallback = callBack;
            DeviceServiceInterface.StartListeningToServerEvents(this.ServerEventCallBack);
        }

        /// <summary>
        /// stop the Server Events.
        /// </summary>
        public void StopListeningToServerEvents()
        {
            DeviceServiceInterface.StopListeningToServerEvents();
        }

        /// <summary>
        /// Refreshes device list.
        /// </summary>
        public void RefreshNetworkDevices()
        {
            // The selection is read before the list is replaced, because the new list is a
            // different object and has to be selected again by serial number.
            string selectedDeviceSerialNumber = networkDeviceList.GetSelectedDeviceInfoSerialNumber();

            networkDeviceList = DeviceServiceInterface.GetNetworkDevices();

            // Null means nothing was selected, and then the new list is left with no selection.
            if (selectedDeviceSerialNumber != null)
            {
                networkDeviceList.SelectDeviceInfo(selectedDeviceSerialNumber);
            }
        }

        /// <summary>
        /// Refresh Network Devices Async.
        /// </summary>
        public void RefreshNetworkDevices(bool isAsync)
        {
            // Does not touch the cached list; only the parameterless overload replaces it.
            DeviceServiceInterface.RefreshDevices(isAsync);
        }

        /// <summary>
        /// Start Led lights on unsupported Devcies on the network.
        /// </summary>
        public void StartNetworkDevicesDiscovery()
        {
            DeviceServiceInterface.StartNetworkDevicesDiscovery();
        }

        /// <summary>
        /// Stop Led lights on unsupported Devcies on the network.
        /// </summary>
        public void StopNetworkDevicesDiscovery()
        {
            DeviceServiceInterface.StopNetworkDevicesDiscovery();
        }

        /// <summary>
        /// Search network device by Ip Address.
        /// </summary>
        /// <param name="ipAddress">Device ip address.</param>
        /// <returns>Desired device.</returns>
        public DeviceInfo SearchNetworkDeviceByIpAddress(string ipAddress)
        {
            return DeviceServiceInterface.SearchNetworkDeviceByIpAddress(ipAddress);
        }

        /// <summary>
        /// load observable Devices.
        /// </summary>
        public void LoadDevices(ObservableCollection<DeviceInfo> observableDevicesInfo)
        {
            string selectedDeviceIPAddress = string.Empty;
            string selectedDeviceSerialNumber = string.Empty;

            // If several devices are flagged as selected, the first one wins.
            DeviceInfo selectedDevice = observableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected == true).FirstOrDefault();

            if (selectedDevice != null)
            {
                selectedDeviceIPAddress = selectedDevice.NetworkInformation.IPAddress;
                selectedDeviceSerialNumber = selectedDevice.SerialNumber;
            }

            // This local hides the field and holds the cached list as it is at this moment.
            NetworkDevices networkDeviceList = this.GetNetworkDevices();

            //// Removing Devices not in network device list.
            if (observableDevicesInfo.Count > 0)
            {
                // ToList takes a snapshot so that removing items does not break the enumeration.
                // Serials match case-insensitively.
                foreach (var ObservableDevice in observableDevicesInfo.Where(ObservableDevice =>
                                    !networkDeviceList.DevicesList.Any(device => device.SerialNumber.Equals(ObservableDevice.SerialNumber, StringComparison.InvariantCultureIgnoreCase))).ToList())
                {
                    observableDevicesInfo.Remove(ObservableDevice);
                    // If the selected device has left the network, the selection is dropped.
                    if (ObservableDevice.SerialNumber.Equals(selectedDeviceSerialNumber, StringComparison.InvariantCultureIgnoreCase))
                    {
                        selectedDevice = null;
                    }
                }
            }

            //// Adding Devices to ObservableDevices List.
            foreach (DeviceInfo device in networkDeviceList.DevicesList)
            {
                // With no match, FirstOrDefault gives null and IndexOf gives -1.
                int index = observableDevicesInfo.IndexOf(observableDevicesInfo.Where(x => x.SerialNumber.Equals(device.SerialNumber, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault());
                // The address is copied only when it differs, so an existing entry keeps its
                // identity and changes in place.
                if ((index != -1) && (observableDevicesInfo[index].NetworkInformation.IPAddress != device.NetworkInformation.IPAddress))
                {
                    if (!string.IsNullOrEmpty(device.NetworkInformation.IPAddress) && !device.NetworkInformation.IPAddress.Equals("0.0.0.0"))
                    {
                        observableDevicesInfo[index].NetworkInformation.IPAddress = device.NetworkInformation.IPAddress;
                    }
                }

                // Only serials not in the collection yet are added; existing items are not
                // replaced at this step.
                if (observableDevicesInfo.Any(observableDevice => observableDevice.SerialNumber.Equals(device.SerialNumber, StringComparison.CurrentCultureIgnoreCase)) == false)
                {
                    observableDevicesInfo.Add(device);
                }

                // The selection is carried over to the matching device from the network list.
                if (device.SerialNumber.Equals(selectedDeviceSerialNumber, StringComparison.CurrentCultureIgnoreCase))
                {
                    selectedDevice = device;
                    selectedDevice.IsSelected = true;
                }
            }

            //// Sorting the caller's collection in place.
            List<DeviceInfo> sortedDevicesInfo = observableDevicesInfo.OrderBy(deviceInfo => deviceInfo.SerialNumber).ToList();
            // Move reorders the caller's collection in place without rebuilding it. Everything
            // before i is already in order, so each move only shifts later items. For serials B2,
            // A1, C3, A1 moves to 0, B2 is then already at 1, and C3 at 2.
            for (int i = 0; i < sortedDevicesInfo.Count; i++)
            {
                observableDevicesInfo.Move(observableDevicesInfo.IndexOf(sortedDevicesInfo[i]), i);
            }

            // Both indexes must exist, so a selection that has left the network is skipped.
            int networkIndex = networkDeviceList.DevicesList.FindIndex(x => x.SerialNumber.Equals(selectedDeviceSerialNumber, StringComparison.CurrentCultureIgnoreCase));
            int observableIndex = observableDevicesInfo.IndexOf(observableDevicesInfo.Where(x => x.SerialNumber.Equals(selectedDeviceSerialNumber, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault());
            if ((networkIndex != -1) && (observableIndex != -1))
            {
                // The entry is replaced by the cached list's own object, so the selected item is
                // the same instance that the service holds.
                observableDevicesInfo[observableIndex] = networkDeviceList.DevicesList[networkIndex];
                observableDevicesInfo[observableIndex].IsSelected = true;
                selectedDevice = observableDevicesInfo[observableIndex];
            }
        }

        /// <summary>
        /// Select device info.
        /// </summary>
        /// <param name="serialNumber"> Serial Number.</param>
        public void SelectDeviceInfo(string serialNumber)
        {
            networkDeviceList.SelectDeviceInfo(serialNumber);
        }

        /// <summary>
        /// get selected device info.
        /// </summary>
        /// <returns> DeviceInfo instance.</returns>
        public DeviceInfo GetSelectedDeviceInfo()
        {
            return networkDeviceList.GetSelectedDeviceInfo();
        }

        /// <summary>
        /// get selected device info serial number.
        /// </summary>
        /// <returns> DeviceInfo instance serial number.</returns>
        public string GetSelectedDeviceInfoSerialNumber()
        {
            return networkDeviceList.GetSelectedDeviceInfoSerialNumber();
        }

        /// <summary>
        /// start device locate.
        /// </summary>
        /// <param name="deviceSerialNumber">device serial number.</param>
        /// <returns> true if command sent successfully.</returns>
        public bool StartLocateDevice(string deviceSerialNumber)
        {
            // After a successful command, fresh info is read from the device service, so the
            // cached entry shows the new locate state.
            if (DeviceServiceInterface.StartLocateDevice(deviceSerialNumber))
            {
                this.networkDeviceList.UpdateDeviceInfo(DeviceServiceInterface.GetDeviceInfo(deviceSerialNumber));
                return true;
            }

            return false;
        }

        /// <summary>
        /// stop device locate.
        /// </summary>
        /// <param name="deviceSerialNumber">device serial number.</param>
        /// <returns> true if command sent successfully.</returns>
        public bool StopLocateDevice(string deviceSerialNumber)
        {
            // As in StartLocateDevice, the cached entry is refreshed only when the command
            // succeeds.
            if (DeviceServiceInterface.StopLocateDevice(deviceSerialNumber))
            {
                this.networkDeviceList.UpdateDeviceInfo(DeviceServiceInterface.GetDeviceInfo(deviceSerialNumber));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lock Device buttons.
        /// </summary>
        /// <param name="deviceSerialNumber">device serial number.</param>
        /// <returns> true if command sent successfully.</returns>
        public bool LockDeviceButtons(string deviceSerialNumber)
        {
            // The cached entry is refreshed from the device service so that it shows the new lock
            // state.
            if (DeviceServiceInterface.LockDeviceButtons(deviceSerialNumber))
            {
                this.networkDeviceList.UpdateDeviceInfo(DeviceServiceInterface.GetDeviceInfo(deviceSerialNumber));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Un/Lock Device buttons.
        /// </summary>
        /// <param name="deviceSerialNumber">device serial number.</param>
        /// <returns> true if command sent successfully.</returns>
        public bool UnlockDeviceButtons(string deviceSerialNumber)
        {
            // As in LockDeviceButtons, a failed command leaves the cache unchanged.
            if (DeviceServiceInterface.UnlockDeviceButtons(deviceSerialNumber))
            {
                this.networkDeviceList.UpdateDeviceInfo(DeviceServiceInterface.GetDeviceInfo(deviceSerialNumber));
                return true;
            }

            return false;
        }

        /// <summary>
        /// get device locate status.
        /// </summary>
        /// <param name="deviceSerialNumber">device serial number.</param>
        /// <returns> true for device is locating, false for device is not locating, null for locate a device is not supported.</returns>
        public bool? GetDeviceLocateStatus(string deviceSerialNumber)
        {
            return DeviceServiceInterface.GetDeviceLocateStatus(deviceSerialNumber);
        }

        /// <summary>
        /// get device buttons lock status.
        /// </summary>
        /// <param name="deviceSerialNumber">device serial number.</param>
        /// <returns> true for device buttons are locked, false for device buttons are not locked, null for locking device buttons is not supported.</returns>
        public bool? GetDeviceButtonsLockStatus(string deviceSerialNumber)
        {
            return DeviceServiceInterface.GetDeviceButtonsLockStatus(deviceSerialNumber);
        }

        /// <summary>
        /// Set device current source.
        /// </summary>
        /// <param name="deviceSerialNumber">The serial number of the device.</param>
        /// <param name="source">The device source.</param>
        /// <returns>True or false.</returns>
        public bool SetDeviceCurrentInputSources(string deviceSerialNumber, InputSourceItem source)
        {
            if (DeviceServiceInterface.SetDeviceCurrentInputSource(deviceSerialNumber, source))
            {
                // Unlike the locate and lock methods, this stores the cached entry again instead
                // of info read fresh from the service.
                this.networkDeviceList.UpdateDeviceInfo(this.networkDeviceList.GetDeviceInfoBySerialNumber(deviceSerialNumber));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Device show display information.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <returns>Returns if the request is successful or not.</returns>
        public bool DeviceShowDisplayInfo(string deviceSerialNumber)
        {
            if (DeviceServiceInterface.DeviceShowDisplayInfo(deviceSerialNumber))
            {
                // Stores the cached entry again, as SetDeviceCurrentInputSources does, instead of
                // info read fresh from the service.
                this.networkDeviceList.UpdateDeviceInfo(this.networkDeviceList.GetDeviceInfoBySerialNumber(deviceSerialNumber));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Device hide display information.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <returns>Returns if the the request is successful or not.</returns>
        public bool DeviceHideDisplayInfo(string deviceSerialNumber)
        {
            if (DeviceServiceInterface.DeviceHideDisplayInfo(deviceSerialNumber))
            {
                // Same as DeviceShowDisplayInfo: the cached entry is stored again only on success.
                this.networkDeviceList.UpdateDeviceInfo(this.networkDeviceList.GetDeviceInfoBySerialNumber(deviceSerialNumber));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the device information.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <returns>return device information</returns>
        public DeviceInfo GetDeviceInformation(string deviceSerialNumber)
        {
            // Reads straight from the device service and bypasses the cache, unlike GetDeviceInfo.
            return DeviceServiceInterface.GetDeviceInfo(deviceSerialNumber);
        }
    }
}
