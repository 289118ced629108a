/*
 * Holds one device of a wall design: its identity, type, network settings, flags and an observable
 * list of DeviceConfig entries. Every setter goes through SetField from NotifyBase.
 * SetSelectedDeviceConfig and SetDeviceCurrentConfig set their flag on the entry with the given id
 * and clear it on every other entry. DeleteDeviceConfig always leaves at least one entry, and when
 * it removes a flagged entry it hands the flag to a neighbour through those two methods.
 * AddDeviceConfig reuses the lowest free id below the list count, so ids stay small after
 * deletions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace SelraVio
{
    public class Device : NotifyBase
    {
        #region Enums

        /// <summary>
        /// Differentiate whether the device is a real device or a device that is currently being deployed.
        /// </summary>
        public enum DeviceType
        {
            Virtual,
            Physical,
            Disconnected
        }

        #endregion

        #region Properties

        private string id;
        public string Id
        {
            get => id;
            set => SetField(ref id, value);
        }

        private string name;
        public string Name
        {
            get => name;
            set => SetField(ref name, value);
        }

        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set => SetField(ref isSelected, value);
        }

        private DeviceType type;
        public DeviceType Type
        {
            get => type;
            set => SetField(ref type, value);
        }

        private NetworkConfig network;
        public NetworkConfig Network
        {
            get => network;
            set => SetField(ref network, value);
        }

        private ObservableCollection<DeviceConfig> deviceConfigList;
        public ObservableCollection<DeviceConfig> DeviceConfigList
        {
            get => deviceConfigList;
            set => SetField(ref deviceConfigList, value);
        }

        private string deviceSerialNumber;
        public string DeviceSerialNumber
        {
            get => deviceSerialNumber;
            set => SetField(ref deviceSerialNumber, value);
        }

        private bool copyProtectionSupport;
        public bool CopyProtectionSupport
        {
            get => copyProtectionSupport;
            set => SetField(ref copyProtectionSupport, value);
        }

        private bool usePresetInputEdid;
        public bool UsePresetInputEdid
        {
            get => usePresetInputEdid;
            set => SetField(ref usePresetInputEdid, value);
        }


        #endregion

        #region Constructors

        /// <summary>
        /// Id stays empty here rather than getting a GUID, and the config list starts empty; the
        /// Int32.MinValue paths of the selection methods need at least one entry to be added first.
        /// </summary>
        public Device()
        {
            Id = string.Empty;
            Name = string.Empty;
            Type = DeviceType.Virtual;
            Network = new NetworkConfig();
            DeviceConfigList = new ObservableCollection<DeviceConfig>();
            CopyProtectionSupport = true;
            UsePresetInputEdid = false;
        }

        /// <summary>
        /// Every device built this way gets a fresh GUID string as its Id. The configs are copied
        /// into a new collection, so later adds and removes leave the caller's list untouched, and
        /// a null list yields an empty one. UsePresetInputEdid is not assigned and keeps the bool
        /// default of false.
        /// </summary>
        public Device(string deviceName, List<DeviceConfig> deviceConfigs)
        {
            Id = Guid.NewGuid().ToString();
            Name = deviceName;
            Type = DeviceType.Virtual;
            Network = new NetworkConfig();
            DeviceConfigList = deviceConfigs == null ? new ObservableCollection<DeviceConfig>() : new ObservableCollection<DeviceConfig>(deviceConfigs);
            CopyProtectionSupport = true;
        }

        #endregion

        #region Class Functions

        /// <summary>
        /// Deletes the DeviceConfig based from the given Id.
        /// </summary>
        /// <param name="id">The Id of the DeviceConfig object.</param>
        public void DeleteDeviceConfig(int id)
        {
            // Deleting the only remaining config is ignored, so a device never ends up with none;
            // an id that matches nothing also changes nothing.
            if (DeviceConfigList.Count == 1)
            {
                return;
            }

            foreach (var index in DeviceConfigList)
            {
                if (index.Id == id)
                {
                    // The position is taken before removal; after Remove, the same index points at
                    // the entry that followed the deleted one.
                    var i = DeviceConfigList.IndexOf(index);
                    var isSelected = index.IsSelected;
                    var isCurrentlyApplied = index.IsCurrentlyApplied;

                    DeviceConfigList.Remove(index);

                    if (isCurrentlyApplied)
                    {
                        // The applied flag passes to the next entry, or to the previous one when
                        // the last entry was removed. Example: with ids 0,1,2, deleting applied id
                        // 2 at index 2 leaves a count of 2, which is not greater than 2, so id 1
                        // at index 1 becomes applied.
                        if (DeviceConfigList.Count > i)
                        {
                            SetDeviceCurrentConfig(DeviceConfigList[i].Id);
                        }
                        else
                        {
                            SetDeviceCurrentConfig(DeviceConfigList[i - 1].Id);
                        }
                    }

                    if (!isSelected)
                    {
                        break;
                    }

                    // Selection moves the same way: deleting selected id 1 at index 1 from ids
                    // 0,1,2 leaves 0,2, and because the count of 2 is greater than 1, id 2 is
                    // selected.
                    if (DeviceConfigList.Count > i)
                    {
                        SetSelectedDeviceConfig(DeviceConfigList[i].Id);
                    }
                    else
                    {
                        SetSelectedDeviceConfig(DeviceConfigList[i - 1].Id);
                    }
                    // Leaving the loop right after Remove is required, because continuing to
                    // enumerate a modified ObservableCollection throws.
                    break;
                }
            }
        }

        /// <summary>
        /// Create new DeviceConfig based from the parameters.
        /// </summary>
        /// <param name="defaultMonitorInfo">Default monitor information of the new DeviceConfig.</param>
        /// <returns>The Id of the newly created DeviceConfig, -1 if the limit is reached.</returns>
        public int AddDeviceConfig(MonitorInfo defaultMonitorInfo)
        {
            if (DeviceConfigList.Count == Constants.DEFAULT_MAX_DEVICE_CONFIG_COUNT)
            {
                return -1;
            }

            // Searches for the smallest id from 0 to Count-1 that no entry uses. Example: ids 0
            // and 2 give a Count of 2; i=0 is found but i=1 is not, so a config with id 1 is
            // appended and 1 is returned.
            for (int i = 0; i < DeviceConfigList.Count; i++)
            {
                if (GetDeviceConfig(i) == null)
                {
                    DeviceConfigList.Add(new DeviceConfig(i, defaultMonitorInfo, null, null));
                    return i;
                }
            }

            // With no gap, the new id is the old Count, which equals Count-1 once the entry is
            // added.
            DeviceConfigList.Add(new DeviceConfig(DeviceConfigList.Count, defaultMonitorInfo, null, null));

            return DeviceConfigList.Count - 1;
        }

        /// <summary>
        /// Gets the DeviceConfig with the given environment id.
        /// </summary>
        /// <param name="id">The id of the DeviceConfig object.</param>
        /// <returns>The found DeviceConfig object, otherwise null.</returns>
        public DeviceConfig GetDeviceConfig(int id)
        {
            return DeviceConfigList.FirstOrDefault(deviceConfig => deviceConfig.Id == id);
        }

        /// <summary>
        /// Selects the entry whose Id equals id, clears IsSelected on every other entry and returns
        /// that id; if nothing matches, all entries end up unselected and -1 is returned.
        /// Int32.MinValue selects the entry at index 0 instead, and then indexing an empty list
        /// throws.
        /// </summary>
        public int SetSelectedDeviceConfig(int id)
        {
            int innerReturn = -1;

            if (id == Int32.MinValue)
            {
                foreach (var index in DeviceConfigList)
                {
                    index.IsSelected = false;
                }
                DeviceConfigList[0].IsSelected = true;

                innerReturn = DeviceConfigList[0].Id;
            }
            else
            {
                foreach (var index in DeviceConfigList)
                {
                    if (index.Id != id)
                    {
                        index.IsSelected = false;
                    }
                    else
                    {
                        index.IsSelected = true;
                        innerReturn = index.Id;
                    }
                }
            }

            return innerReturn;
        }

        /// <summary>
        /// Sets the "IsCurrentlyApplied" property of the DeviceConfig with the given environment id.
        /// </summary>
        /// <param name="id">The id of the DeviceConfig, or Int32.MinValue for the first one.</param>
        /// <returns>The id of the applied DeviceConfig, -1 if not found.</returns>
        public int SetDeviceCurrentConfig(int id)
        {
            int innerReturn = -1;

            // Same scheme as SetSelectedDeviceConfig, applied to IsCurrentlyApplied, including the
            // need for a non-empty list with Int32.MinValue.
            if (id == Int32.MinValue)
            {
                foreach (var index in DeviceConfigList)
                {
                    index.IsCurrentlyApplied = false;
                }
                DeviceConfigList[0].IsCurrentlyApplied = true;
                innerReturn = DeviceConfigList[0].Id;
            }
            else
            {
                foreach (var index in DeviceConfigList)
                {
                    if (index.Id != id)
                    {
                        index.IsCurrentlyApplied = false;
                    }
                    else
                    {
                        index.IsCurrentlyApplied = true;
                        innerReturn = index.Id;
                    }
                }
            }

            return innerReturn;
        }

        /// <summary>
        /// Gets the currently selected device configuration.
        /// </summary>
        /// <returns>DeviceConfig object, null if there is no device configuration selected.</returns>
        public DeviceConfig GetSelectedDeviceConfig()
        {
            // If several entries are flagged, the first in list order wins.
            return DeviceConfigList.FirstOrDefault(deviceConfig => deviceConfig.IsSelected);
        }

        #endregion
    }
}
