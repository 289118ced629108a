/*
 * Declares the network device operations that the view models call: discovery and refresh, lookup
 * by serial number or IP address, a selected device, and commands on one device named by its
 * serial number.
 */
namespace RaldaZa.Model
{
    using System;
    using System.Collections.ObjectModel;
    using SelraVio;

    /// <summary>
    /// The client's network devices service (the physical devices found on the network), as the view models use it.
    /// </summary>
    public interface INetworkDevicesService
    {
        DeviceInfo GetDeviceInfo(string SerialNumber);
        void StartListeningToServerEvents(Action callBack);
        void RefreshNetworkDevices();
        void RefreshNetworkDevices(bool isAsync);
        void StartNetworkDevicesDiscovery();
        DeviceInfo SearchNetworkDeviceByIpAddress(string ipAddress);
        void LoadDevices(ObservableCollection<DeviceInfo> observableDevicesInfo);
        void SelectDeviceInfo(string serialNumber);
        DeviceInfo GetSelectedDeviceInfo();
        string GetSelectedDeviceInfoSerialNumber();
        /// <summary>
        /// Each device command returns bool, so the caller is left to report a false result.
        /// </summary>
        bool StartLocateDevice(string deviceSerialNumber);
        bool StopLocateDevice(string deviceSerialNumber);
        bool LockDeviceButtons(string deviceSerialNumber);
        bool UnlockDeviceButtons(string deviceSerialNumber);
        /// <summary>
        /// The status getters return bool?, so a caller must handle null as a third answer besides
        /// true and false.
        /// </summary>
        bool? GetDeviceLocateStatus(string deviceSerialNumber);
        bool? GetDeviceButtonsLockStatus(string deviceSerialNumber);
        bool SetDeviceCurrentInputSources(string deviceSerialNumber, InputSourceItem source);
        bool DeviceShowDisplayInfo(string deviceSerialNumber);
        bool DeviceHideDisplayInfo(string deviceSerialNumber);
        DeviceInfo GetDeviceInformation(string deviceSerialNumber);
    }
}
