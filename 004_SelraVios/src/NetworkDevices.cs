/*
 * Keeps an in-memory list of discovered DeviceInfo entries plus the serial number of the selected
 * one. Adding and removing match entries by IP address. Lookups, updates and selection match by
 * serial number: exactly in GetDeviceInfoBySerialNumber, ignoring current-culture case in
 * UpdateDeviceInfo, and ignoring invariant case for selection. The selection is only a stored
 * string, so changes to the list never clear it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraVio
{
    public class NetworkDevices
    {
        private string selectedDeviceInfoSerialNumber;

        public List<DeviceInfo> DevicesList { get; set; }

        public NetworkDevices()
        {
            DevicesList = new List<DeviceInfo>();
            selectedDeviceInfoSerialNumber = null;
        }

        public DeviceInfo GetDeviceInfoBySerialNumber(string serialNumber)
        {
            return DevicesList.Find(deviceInformation => deviceInformation.SerialNumber == serialNumber);
        }

        public DeviceInfo GetDeviceInfoByIpAddress(string ipAddress)
        {
            return DevicesList.Find(deviceInformation => deviceInformation.NetworkInformation.IPAddress == ipAddress);
        }

        public void RefreshDeviceList(List<DeviceInfo> devices)
        {
            // The list is cleared first, so a null argument leaves it empty rather than unchanged.
            DevicesList.Clear();
            if (devices == null)
            {
                return;
            }

            foreach (DeviceInfo deviceInformation in devices)
            {
                DevicesList.Add(deviceInformation);
            }
        }

        public void AddDevice(DeviceInfo deviceInformation)
        {
            if (deviceInformation == null)
            {
                return;
            }

            // A device whose IP address is already listed is skipped and the existing entry is
            // kept.
            if (!DevicesList.Exists(d => d.NetworkInformation.IPAddress.Equals(deviceInformation.NetworkInformation.IPAddress)))
            {
                DevicesList.Add(deviceInformation);
            }
        }

        public void RemoveDeviceByIpAddress(string IpAddress)
        {
            var d = DevicesList.Find(e => e.NetworkInformation.IPAddress.Equals(IpAddress));
            if (d != null)
            {
                DevicesList.Remove(d);
            }
        }

        public void UpdateDeviceInfo(DeviceInfo newDeviceInfo)
        {
            if (newDeviceInfo == null)
            {
                return;
            }

            // Replaces the entry with a matching serial in place, keeping its position, or appends
            // when none matches; duplicate IPs are not checked here.
            int index = DevicesList.FindIndex(x => x.SerialNumber.Equals(newDeviceInfo.SerialNumber, StringComparison.CurrentCultureIgnoreCase));
            if (index != -1)
            {
                DevicesList[index] = newDeviceInfo;
            }
            else
            {
                DevicesList.Add(newDeviceInfo);
            }
        }

        public void SelectDeviceInfo(string serialNumber)
        {
            var foundDevice = DevicesList.FirstOrDefault(info => info.SerialNumber.Equals(serialNumber, StringComparison.InvariantCultureIgnoreCase));
            if (foundDevice == null)
            {
                selectedDeviceInfoSerialNumber = null;
            }
            else
            {
                // Stores the argument as typed, not the listed serial: selecting "ab12" against a
                // listed "AB12" keeps "ab12", which the case-insensitive lookup below still
                // matches.
                selectedDeviceInfoSerialNumber = serialNumber;
            }
        }

        public DeviceInfo GetSelectedDeviceInfo()
        {
            // With no selection the stored value is null, Equals returns false for every entry,
            // and the result is null.
            return DevicesList.FirstOrDefault(info => info.SerialNumber.Equals(selectedDeviceInfoSerialNumber, StringComparison.InvariantCultureIgnoreCase));          
        }

        public string GetSelectedDeviceInfoSerialNumber()
        {
            return selectedDeviceInfoSerialNumber;
        }
    }
}
