/*
 * Keeps a cached view of the open wall design and forwards every edit to DataLink's design and
 * device interfaces. Most edit methods run in one order: push the active device's in-memory state
 * back with UpdateDeviceConfig, apply the change through DeviceServiceInterface, persist with
 * DesignServiceInterface.SaveDesign, then call ReloadDesign to rebuild the cached selection.
 * ReloadDesign finds the active background media, the active device inside it and the selected
 * config id from IsSelected flags, and the Get methods return those cached values between edits.
 * The first call to either AddDevice overload or AddBackgroundMedia also starts network device
 * discovery on a background task, once per service instance.
 */
using SelraVio;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnitMeasurement = SelraVio.UnitMeasurement;

namespace RaldaZa.Model
{
    public sealed class WallDesignService : IWallDesignService
    {
        /// <summary>
        /// Design from the last reload; null before the first ReloadDesign, OpenDesign or NewDesign
        /// and after CloseDesign.
        /// </summary>
        private WallDesign activeWallDesign;
        /// <summary>
        /// First background media whose IsSelected flag is set; null when none is flagged.
        /// </summary>
        private BackgroundMedia activeBackgroundMedia;
        /// <summary>
        /// First flagged device inside the active media; null when there is no active media or none
        /// of its devices is flagged. UpdateDeviceConfig writes this object back.
        /// </summary>
        private Device activeDevice;
        // True if the discovery of other device on the network has started.
        private bool networkDevicesDiscoveryStarted = false;
        /// <summary>
        /// Id of the active device's first flagged config, or -1 when there is no active device or
        /// no flagged config.
        /// </summary>
        private int activeDeviceConfigId = -1;

        /// <summary>
        /// Leaves every field at its default, so ReloadDesign or OpenDesign must run before methods
        /// that read activeWallDesign, such as RenameDevice and SaveDesign.
        /// </summary>
        public WallDesignService()
        {
        }

        /// <summary>
        /// Replaces the cached design and derives the selection top-down: media, then a device
        /// within that media, then a config within that device. Each stage runs only if the
        /// previous one found a match, so a flagged device under an unflagged media stays inactive.
        /// </summary>
        public void ReloadDesign()
        {
            // The loop below reads BackgroundMedias with no null check, so GetDesign must return a
            // design here.
            activeWallDesign = DataLink.DesignServiceInterface.GetDesign();
            // Cleared before searching so a selection from the previous design does not survive
            // when nothing is flagged now.
            activeDevice = null;
            activeBackgroundMedia = null;
            activeDeviceConfigId = -1;

            foreach (BackgroundMedia media in activeWallDesign.BackgroundMedias)
            {
                if (media.IsSelected)
                {
                    activeBackgroundMedia = media;
                    // The first flagged media wins; any later flagged media are ignored.
                    break;
                }
            }
            if (activeBackgroundMedia != null)
            {
                foreach (Device device in activeBackgroundMedia.Devices)
                {
                    if (device.IsSelected)
                    {
                        activeDevice = device;
                        break;
                    }
                }
            }
            if (activeDevice != null)
            {
                foreach (DeviceConfig deviceConfig in activeDevice.DeviceConfigList)
                {
                    if (deviceConfig.IsSelected)
                    {
                        // Only the id is cached; GetActiveDeviceConfig() asks the device again on
                        // each call.
                        activeDeviceConfigId = deviceConfig.Id;
                        break;
                    }
                }
            }
        }

        public WallDesign GetActiveDesign()
        {
            return activeWallDesign;
        }

        /// <summary>
        /// Falls back to millimetres when no design is loaded or it has no physical wall, so
        /// callers always get a unit.
        /// </summary>
        public UnitMeasurement GetActiveDesignUnitMeasurement()
        {
            if (activeWallDesign == null || activeWallDesign.PhysicalWall == null)
            {
                return UnitMeasurement.Millimeter;
            }
            return activeWallDesign.PhysicalWall.UnitMeasurement;
        }

        public List<string> GetDesignNames()
        {
            return DataLink.DesignServiceInterface.GetDesigns();
        }

        /// <summary>
        /// Writes back the old design's active device before dropping the references, then creates
        /// the design and rebuilds the cache from whatever GetDesign now returns.
        /// </summary>
        public void NewDesign(string wallDesignName, DesignMode designMode, PhysicalWall physicalWall)
        {
            if (activeWallDesign != null)
            {
                // Only when a design is open; UpdateDeviceConfig itself checks just activeDevice.
                UpdateDeviceConfig();
            }

            // Releasing the active objects
            activeWallDesign = null;
            activeDevice = null;

            DataLink.DesignServiceInterface.NewDesign(wallDesignName, designMode, physicalWall);
            ReloadDesign();
        }

        /// <summary>
        /// Adopts the given design as the cache and pushes each background media, then each of its
        /// devices, through the edit calls. Nothing is saved or reloaded here; SaveDesign does that
        /// afterwards. A null design throws at the loop.
        /// </summary>
        public void UpdateDesign(WallDesign wallDesign)
        {
            activeWallDesign = wallDesign;

            foreach (BackgroundMedia backgroundMedia in wallDesign.BackgroundMedias)
            {
                DataLink.DeviceServiceInterface.EditBackgroundMedia(backgroundMedia);
                foreach (Device device in backgroundMedia.Devices)
                {
                    DataLink.DeviceServiceInterface.EditDevice(device);
                }
            }
        }

        /// <summary>
        /// Reads the device's current selection at call time, so it can differ from
        /// activeDeviceConfigId if the device object changed since the last reload.
        /// </summary>
        public DeviceConfig GetActiveDeviceConfig()
        {
            if (activeDevice == null)
            {
                return null;
            }
            return activeDevice.GetSelectedDeviceConfig();
        }
        
        /// <summary>
        /// Calls back on the caller's thread right away with the cached device and id and a null
        /// exception; the device may be null and the id -1.
        /// </summary>
        public void GetActiveDeviceConfig(Action<Device, int, Exception> callback)
        {
            callback(activeDevice, activeDeviceConfigId, null);
        }

        public int GetActiveDeviceConfigId()
        {
            return activeDeviceConfigId;
        }

        /// <summary>
        /// When the device interface reports failure this returns false without saving or
        /// reloading, so the cache keeps its state from before the call.
        /// </summary>
        public bool SetSelectedOutputState(string deviceId, int deviceConfigId, int outputIndex, bool isEnabled)
        {
            if (DataLink.DeviceServiceInterface.SetSelectedOutputState(deviceId, deviceConfigId, outputIndex, isEnabled) == false)
            {
                return false;
            }
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        /// <summary>
        /// The active device is written back first, then the given one; if both are the same
        /// device, the second edit uses the caller's object.
        /// </summary>
        public void UpdateDevice(Device device)
        {
            UpdateDeviceConfig();
            DataLink.DeviceServiceInterface.EditDevice(device);
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
        }

        /// <summary>
        /// Pushes edits made directly on the Device returned by GetActiveDevice to the device
        /// interface. Most edit methods call this first, before ReloadDesign reassigns the cached
        /// references.
        /// </summary>
        public void UpdateDeviceConfig()
        {
            if (activeDevice != null)
            {
                DataLink.DeviceServiceInterface.EditDevice(activeDevice);
            }
        }

        public void SelectDevice(string deviceId)
        {
            UpdateDeviceConfig();
            DataLink.DeviceServiceInterface.SelectDevice(deviceId);
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
        }

        /// <summary>
        /// The value OpenDesign returns is overwritten right away by ReloadDesign, which reads the
        /// design from GetDesign.
        /// </summary>
        public void OpenDesign(string designName)
        {
            UpdateDeviceConfig();
            activeWallDesign = DataLink.DesignServiceInterface.OpenDesign(designName);
            ReloadDesign();
        }

        /// <summary>
        /// Pushes every media and device, persists, then reloads; throws when no design is active
        /// because UpdateDesign loops over it.
        /// </summary>
        public void SaveDesign()
        {
            UpdateDesign(activeWallDesign);
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
        }

        /// <summary>
        /// Clears only the design reference; the cached media, device and config id keep their last
        /// values until the next reload.
        /// </summary>
        public void CloseDesign()
        {
            DataLink.DesignServiceInterface.CloseDesign();
            this.activeWallDesign = null;
        }

        public void RenameDesign(string designName)
        {
            UpdateDeviceConfig();
            DataLink.DesignServiceInterface.RenameDesign(designName);
            ReloadDesign();
        }

        /// <summary>
        /// No reload follows, so the cache is unchanged even when the deleted name is the open
        /// design.
        /// </summary>
        public void DeleteDesign(string designName)
        {
            DataLink.DesignServiceInterface.DeleteDesign(designName);
        }

        /// <summary>
        /// Returns the id the device interface assigns to the new device. This call does not save
        /// the design.
        /// </summary>
        public string AddDevice(string deviceName)
        {
            UpdateDeviceConfig();
            // Shared flag with the other AddDevice overload and AddBackgroundMedia, so discovery
            // starts once per instance.
            if (networkDevicesDiscoveryStarted == false)
            {
                // Runs on the thread pool and is not awaited, so adding the device does not wait
                // for discovery, and any exception thrown by discovery is not seen here.
                Task.Factory.StartNew(() => DataLink.DeviceServiceInterface.StartNetworkDevicesDiscovery());
                networkDevicesDiscoveryStarted = true;
            }
            string deviceId = DataLink.DeviceServiceInterface.AddDevice(deviceName);
            ReloadDesign();
            return deviceId;
        }
        /// <summary>
        /// Same flow as the single-argument overload, with selectedDeviceConfigs passed through
        /// unchanged.
        /// </summary>
        public string AddDevice(string deviceName, System.Collections.Generic.List<string> selectedDeviceConfigs)
        {
            UpdateDeviceConfig();
            if (networkDevicesDiscoveryStarted == false)
            {
                Task.Factory.StartNew(() => DataLink.DeviceServiceInterface.StartNetworkDevicesDiscovery());
                networkDevicesDiscoveryStarted = true;
            }

            string deviceId = DataLink.DeviceServiceInterface.AddDevice(deviceName, selectedDeviceConfigs);
            ReloadDesign();
            return deviceId;
        }

        /// <summary>
        /// Renames the device object in the cached design and pushes it; an unknown id returns
        /// silently. There is no UpdateDeviceConfig or SaveDesign call, and a null design throws.
        /// </summary>
        public void RenameDevice(string deviceId, string newDeviceName)
        {
            var device = activeWallDesign.GetDevice(deviceId);
            if (device == null)
            {
                return;
            }
            device.Name = newDeviceName;
            DataLink.DeviceServiceInterface.EditDevice(device);
            ReloadDesign();
        }

        public void DeleteDevice(string deviceId)
        {
            UpdateDeviceConfig();
            DataLink.DeviceServiceInterface.DeleteDevice(deviceId);
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
        }

        public void SetDeviceCurrentConfiguration(string deviceId, int deviceConfigId)
        {
            UpdateDeviceConfig();
            // The device interface takes the id as its decimal string, e.g. 3 becomes "3".
            DataLink.DeviceServiceInterface.SetDeviceCurrentConfiguration(deviceId, deviceConfigId.ToString());
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
        }

        public void AddDeviceConfiguration(Device device)
        {
            UpdateDeviceConfig();
            DataLink.DeviceServiceInterface.AddDeviceConfiguration(device.Id);
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
        }

        public void DeleteDeviceConfiguration(Device device, int deviceConfigId)
        {
            UpdateDeviceConfig();
            DataLink.DeviceServiceInterface.DeleteDeviceConfiguration(device.Id, deviceConfigId.ToString());
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
        }

        public void SelectDeviceConfiguration(string deviceId, int deviceConfigId)
        {
            UpdateDeviceConfig();
            DataLink.DeviceServiceInterface.SelectDeviceConfiguration(deviceId, deviceConfigId.ToString());
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
        }

        /// <summary>
        /// failedDeviceSerialNumber is whatever the device interface sets; on false nothing is
        /// saved or reloaded. By default every option is uploaded.
        /// </summary>
        public bool UploadDevice(Dictionary<string, string> deviceAssociation, out string failedDeviceSerialNumber, DeviceOptionsToUploadFlag optionsToUpload = DeviceOptionsToUploadFlag.ALL)
        {
            UpdateDeviceConfig();
            if (!DataLink.DeviceServiceInterface.UploadDevice(deviceAssociation, out failedDeviceSerialNumber, optionsToUpload))
            {
                return false;
            }
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        /// <summary>
        /// Returns the device from the interface without saving or reloading, so the cache is not
        /// updated by this call.
        /// </summary>
        public Device DownloadDevice(string deviceId, string deviceSerialNumber)
        {
            UpdateDeviceConfig();
            return DataLink.DeviceServiceInterface.DownloadDevice(deviceId, deviceSerialNumber);
        }

        public Device GetActiveDevice()
        {
            return this.activeDevice;
        }

        public string GetActiveDeviceId()
        {
            if (activeDevice != null)
            {
                return activeDevice.Id;
            }
            // Empty string rather than null when no device is active.
            return string.Empty; 
        }

        public void SaveLastDesignName()
        {
            DataLink.DesignServiceInterface.SaveLastDesignName();
        }

        public string GetLastDesignName()
        {
            return DataLink.DesignServiceInterface.GetLastDesignName();
        }

        /// <summary>
        /// Passes the bezel straight to the device with the given serial; the design is neither
        /// saved nor reloaded.
        /// </summary>
        public bool LiveSetDeviceBezel(int left, int top, int right, int bottom, string deviceConfigName, int outputIndex, int outputRotation, string deviceSerialNumber)
        {
            return DataLink.DeviceServiceInterface.LiveSetDeviceOutputBezel(left, top, right, bottom, deviceConfigName, outputIndex, outputRotation, deviceSerialNumber);
        }

        public DeviceConfig GetCurrentDeviceConfiguration(string deviceSerialNumber)
        {
            return DataLink.DeviceServiceInterface.GetCurrentDeviceConfiguration(deviceSerialNumber);
        }

        /// <summary>
        /// wasOutputUnlinkedList is handed to the device interface unchanged; any entries it gets
        /// are set there.
        /// </summary>
        public DeviceConfig GetPhysicalDeviceConfiguration(string deviceId, string deviceSerialNumber, string deviceConfigurationName, List<bool> wasOutputUnlinkedList)
        {
            return RaldaZa.Model.DataLink.DeviceServiceInterface.GetPhysicalDeviceConfiguration(deviceId, deviceSerialNumber, deviceConfigurationName, wasOutputUnlinkedList);
        }

        public bool SetPhysicalDeviceConfiguration(string deviceSerialNumber, DeviceConfig deviceConfig, Dictionary<string, string> deviceAssociation)
        {
            return RaldaZa.Model.DataLink.DeviceServiceInterface.SetPhysicalDeviceConfiguration(deviceSerialNumber, deviceConfig, deviceAssociation);
        }

        public bool SetDeviceNetworkConfig(string deviceId, NetworkConfig newNetworkConfig)
        {
            if (RaldaZa.Model.DataLink.DeviceServiceInterface.SetDeviceNetworkConfig(deviceId, newNetworkConfig) == false)
            {
                return false;
            }
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        /// <summary>
        /// Always returns true; a failure can only surface as an exception.
        /// </summary>
        public bool SetPhysicalWall(PhysicalWall physicalWall)
        {
            DataLink.DesignServiceInterface.SetPhysicalWall(physicalWall);
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        /// Return the project's active background media.
        public BackgroundMedia GetActiveBackgroundMedia()
        {
            return activeBackgroundMedia;
        }

        /// Return the project's background media that has the given <paramref name="mediaName"/>.
        public BackgroundMedia GetBackgroundMedia(string mediaName)
        {
            if (activeWallDesign == null)
            {
                return null;
            }
            return activeWallDesign.GetBackgroundMedia(mediaName);
        }

        public string GetActiveBackgroundMediaName()
        {
            if (activeBackgroundMedia != null)
            {
                return activeBackgroundMedia.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike AddDevice, discovery starts before UpdateDeviceConfig. The media is added, then
        /// its aspect ratio is set with that result ignored; the design is reloaded but not saved,
        /// and true is always returned.
        /// </summary>
        public bool AddBackgroundMedia(string mediaName, SimpleRectangle mediaRect, SourceMediaBase sourceMedia, AspectRatioInfo aspectRatioInfo)
        {
            if (networkDevicesDiscoveryStarted == false)
            {
                Task.Factory.StartNew(() => DataLink.DeviceServiceInterface.StartNetworkDevicesDiscovery());
                networkDevicesDiscoveryStarted = true;
            }

            UpdateDeviceConfig();
            DataLink.DeviceServiceInterface.AddBackgroundMedia(mediaName, mediaRect, sourceMedia);
            DataLink.DeviceServiceInterface.SetBackgroundMediaAspectRatio(mediaName, aspectRatioInfo);
            ReloadDesign();
            return true;
        }

        public bool DeleteBackgroundMedia(string mediaName)
        {
            UpdateDeviceConfig();
            DataLink.DeviceServiceInterface.DeleteBackgroundMedia(mediaName);
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        public void SelectBackgroundMedia(string mediaName)
        {
            UpdateDeviceConfig();
            DataLink.DeviceServiceInterface.SelectBackgroundMedia(mediaName);
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
        }


        /// <summary>
        /// No UpdateDeviceConfig here, so pending edits on the active device are not pushed by this
        /// call.
        /// </summary>
        public bool RenameBackgroundMedia(string oldName, string newName)
        {
            DataLink.DeviceServiceInterface.RenameBackgroundMedia(oldName, newName);
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        public bool SetBackgroundMediaSource(string mediaName, SourceMediaBase sourceMedia)
        {
            DataLink.DeviceServiceInterface.SetBackgroundMediaSource(mediaName, sourceMedia);
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        public bool SetBackgroundMediaVisibility(string mediaName, bool isVisible)
        {
            DataLink.DeviceServiceInterface.SetBackgroundMediaVisibility(mediaName, isVisible);
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        public bool SetBackgroundMediaRectangle(string mediaName, SimpleRectangle mediaRect)
        {
            if(DataLink.DeviceServiceInterface.SetBackgroundMediaRectangle(mediaName, mediaRect) == false)
            {
                return false;
            }
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        public bool SetBackgroundMediaAspectRatio(string mediaName, AspectRatioInfo aspectRatioInfo)
        {
            if(DataLink.DeviceServiceInterface.SetBackgroundMediaAspectRatio(mediaName, aspectRatioInfo) == false)
            {
                return false;
            }
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        public bool MaximizeBackgroundMediaSize(string mediaName)
        {
            if(DataLink.DeviceServiceInterface.MaximizeBackgroundMediaSize(mediaName) == false)
            {
                return false;
            }
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        public bool SetMonitorConfig(MonitorConfig config)
        {
            if(DataLink.DeviceServiceInterface.SetMonitorConfig(config) == false)
            {
                return false;
            }
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        public bool SetMonitorPositionInMm(string deviceId, int deviceConfigId, int outputId, double leftInMm, double topInMm)
        {
            if (DataLink.DeviceServiceInterface.SetMonitorPositionInMm(deviceId, deviceConfigId, outputId, leftInMm, topInMm) == false)
            {
                return false;
            }
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        public bool SetOutputRectangle(string deviceId, int deviceConfigId, int outputId, SimpleRectangle newSourceRectangle)
        {
            if (DataLink.DeviceServiceInterface.SetOutputRectangle(deviceId, deviceConfigId, outputId, newSourceRectangle) == false)
            {
                return false;
            }
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        /// <summary>
        /// All tuples go to the device interface in one call, followed by a single save and reload
        /// for the whole list rather than one per rectangle.
        /// </summary>
        public bool SetListOfOutputRectangle(List<Tuple<string, int, int, SimpleRectangle> > settingInformationList)
        {
            if(DataLink.DeviceServiceInterface.SetListOfOutputRectangle(settingInformationList) == false)
            {
                return false;
            }
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }


        public bool SetMonitorArrangement(string deviceId, int deviceConfigId, OutputLayout monitorArrangement)
        {
            if (DataLink.DeviceServiceInterface.SetMonitorArrangement(deviceId, deviceConfigId, monitorArrangement) == false)
            {
                return false;
            }
            DataLink.DesignServiceInterface.SaveDesign();
            ReloadDesign();
            return true;
        }

        /// <summary>
        /// Delegates to ViewModelCommon and reads no state of this service.
        /// </summary>
        public bool IsIPv4Valid(string ipAddress)
        {
            return ViewModel.ViewModelCommon.IsIPv4Valid(ipAddress);
        }

        public bool IsWallDesignValid(SelraVio.WallDesign wallDesign)
        {
            return ViewModel.ViewModelCommon.IsWallDesignValid(wallDesign);
        }

        /// <summary>
        /// The parameter hides the activeDevice field, so the device passed in is checked, not the
        /// cached one.
        /// </summary>
        public bool IsSelectedDeviceValid(SelraVio.Device activeDevice)
        {
            return ViewModel.ViewModelCommon.IsSelectedDeviceValid(activeDevice);
        }
    }
}
