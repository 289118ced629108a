using System;
using System.Collections.Generic;

namespace SelraVio
{
    public class WallDesign
    {
        #region Properties

        public DesignMode DesignMode { get; set; }

        public string DesignName { get; set; }

        public List<BackgroundMedia> BackgroundMedias { get; set; }

        public PhysicalWall PhysicalWall { get; set; }

        public string Version { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves BackgroundMedias and PhysicalWall null. Code that creates the object this way
        /// must set them.
        /// </summary>
        private WallDesign()
        {
        }

        public WallDesign(string designName, DesignMode mode = DesignMode.SingleView, PhysicalWall physicallWall = null, string version = "2.0")
        {
            DesignName = designName;
            BackgroundMedias = new List<BackgroundMedia>();
            DesignMode = mode;
            PhysicalWall = physicallWall ?? new PhysicalWall();
            Version = version;
        }

        #endregion

        #region Device Functions

        /// <summary>
        /// Get a specific device object represented by the Id.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public Device GetDevice(string deviceId)
        {
            // Returns the first device with the Id in media order, or null.
            foreach (var media in BackgroundMedias)
            {
                var device = media.Devices.FindIndex(d => d.Id == deviceId);
                if (device >= 0)
                {
                    return media.Devices[device];
                }
            }
            return null;
        }

        /// <summary>
        /// Add the device object to the list of devices of the selected background media.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <param name="deviceConfigs">The device configurations of the device.</param>
        /// <returns>The Id of the device.</returns>
        public string AddDevice(string deviceName, List<DeviceConfig> deviceConfigs = null)
        {
            // Needs a selected background media. With none, the index is -1 and the list indexer
            // throws.
            var parentMediaIndex = GetSelectedBackgroundMediaIndex();
            var device = new Device(deviceName, deviceConfigs);

            // In SingleView the offset stays 0, so monitors are placed relative to the wall
            // origin.
            double globalLeftPositionMm = 0, globalTopPositionMm = 0;

            SimpleRectangle parentMediaRectangleMm = BackgroundMedias[parentMediaIndex].MediaRect.ConvertToMillimeter(PhysicalWall.UnitMeasurement);

            //If the mode is MultiViews, set globalLeftPositionMm and globalTopPositionMm using the left and top position of selectedBackgroundMedia.mediaRectangle.
            if (DesignMode == DesignMode.MultiViews)
            {
                globalLeftPositionMm = BackgroundMedias[parentMediaIndex].MediaRect.Left.ConvertToMillimeter(PhysicalWall.UnitMeasurement);
                globalTopPositionMm = BackgroundMedias[parentMediaIndex].MediaRect.Top.ConvertToMillimeter(PhysicalWall.UnitMeasurement);
            }

            // Only output 0 is positioned here, so every config needs at least one output. The
            // other outputs follow from UpdateMonitorArrangement.
            foreach (DeviceConfig deviceConfig in device.DeviceConfigList)
            {
                var currentMonitor = deviceConfig.OutputConfigList[0].MonitorConfig;
                double leftMonitorBezel, topMonitorBezel;

                int rotation = deviceConfig.OutputConfigList[0].OutputRotation;

                // Picks the physical bezel that ends up on the left and on the top after rotation.
                // For example, at 90 the bottom bezel faces left. Any value other than 90, 180 or
                // 270 is treated as unrotated.
                if (rotation == 90)
                {
                    leftMonitorBezel = currentMonitor.MonitorInfo.BottomBezelInMm;
                    topMonitorBezel = currentMonitor.MonitorInfo.LeftBezelInMm;
                }
                else if (rotation == 180)
                {
                    leftMonitorBezel = currentMonitor.MonitorInfo.RightBezelInMm;
                    topMonitorBezel = currentMonitor.MonitorInfo.BottomBezelInMm;
                }
                else if (rotation == 270)
                {
                    leftMonitorBezel = currentMonitor.MonitorInfo.TopBezelInMm;
                    topMonitorBezel = currentMonitor.MonitorInfo.RightBezelInMm;
                }
                else
                {
                    leftMonitorBezel = currentMonitor.MonitorInfo.LeftBezelInMm;
                    topMonitorBezel = currentMonitor.MonitorInfo.TopBezelInMm;
                }

                // Moves the monitor back by its bezel so the visible area starts at the offset.
                // With a media left of 500 mm and a 10 mm bezel, the monitor left becomes 490 mm.
                deviceConfig.OutputConfigList[0].MonitorConfig.LeftPositionOnWallInMm = globalLeftPositionMm - leftMonitorBezel;
                deviceConfig.OutputConfigList[0].MonitorConfig.TopPositionOnWallInMm = globalTopPositionMm - topMonitorBezel;

                deviceConfig.UpdateMonitorArrangement(globalLeftPositionMm, globalTopPositionMm);
                // Must run before DeviceConfigMediaInfo is read on the next line.
                deviceConfig.SetDefaultMediaInfo();

                // In MultiViews the outputs split the whole parent media. In SingleView each
                // config uses its own media rectangle.
                var sourceRect = DesignMode == DesignMode.MultiViews ? parentMediaRectangleMm : deviceConfig.DeviceConfigMediaInfo.MediaRectInMm;
                deviceConfig.ResetAllOutputRectangles(sourceRect);
                deviceConfig.UpdateOutputArrangement(sourceRect, sourceRect.Left, sourceRect.Top);
            }

            BackgroundMedias[parentMediaIndex].Devices.Add(device);
            return device.Id;
        }
        /// <summary>
        /// Replaces only the first device with a matching Id across all medias. It does nothing
        /// when there is no match.
        /// </summary>
        public void EditDevice(Device editDevice)
        {
            foreach (var bgMedia in BackgroundMedias)
            {
                int index = bgMedia.Devices.FindIndex(d => d.Id == editDevice.Id);
                if (index >= 0)
                {
                    bgMedia.Devices[index] = editDevice;
                    break;
                }
            }
        }

        /// <summary>
        /// Delete the device object with the given Id. If the device being deleted is the selected device, the new selected device will be
        /// the device right after the deleted device or right before it if the device being deleted is the last item in the list.
        /// </summary>
        /// <param name="deviceId">The device Id.</param>
        /// <returns>True if deletion is successful, otherwise false.</returns>
        public bool DeleteDevice(string deviceId)
        {
            // Searches only the selected media, and throws when no media is selected.
            var mediaIndex = GetSelectedBackgroundMediaIndex();
            if (mediaIndex < 0)
            {
                throw new InvalidOperationException();
            }

            var deviceIndex = BackgroundMedias[mediaIndex].Devices.FindIndex(d => d.Id.Equals(deviceId));
            if (deviceIndex < 0)
            {
                return false;
            }

            BackgroundMedias[mediaIndex].Devices.RemoveAt(deviceIndex);

            // When the list is now empty, no device gets selected.
            if (BackgroundMedias[mediaIndex].Devices.Count == 0)
            {
                return true;
            }

            // Selection moves to the device that took the removed one's place. Removing index 1 of
            // 3 selects the old index 2. Removing the last one, index 2 of 3, selects index 1.
            if (deviceIndex < BackgroundMedias[mediaIndex].Devices.Count)
            {
                var newSelectedDeviceId = BackgroundMedias[mediaIndex].Devices[deviceIndex].Id;
                SelectDevice(newSelectedDeviceId);
            }
            else
            {
                var newSelectedDeviceId = BackgroundMedias[mediaIndex].Devices[deviceIndex - 1].Id;
                SelectDevice(newSelectedDeviceId);
            }
            return true;
        }

        /// <summary>
        /// Set the selected device with the given device Id.
        /// </summary>
        /// <param name="deviceId">The device Id.</param>
        /// <returns>True if the deviceId is found, otherwise false.</returns>
        public bool SelectDevice(string deviceId)
        {
            var found = false;

            // Returns false when no media is selected, before any search, even if the device
            // exists.
            if (GetSelectedBackgroundMediaIndex() < 0)
            {
                return false;
            }

            foreach (var media in BackgroundMedias)
            {
                var device = media.GetDevice(deviceId);
                if (device != null)
                {
                    var currentMediaName = GetSelectedBackgroundMedia().Name;
                    // Switches the selected media to the one holding the device. This name
                    // comparison is case-sensitive.
                    if (!media.Name.Equals(currentMediaName))
                    {
                        SelectBackgroundMedia(media.Name);
                    }

                    // Clears IsSelected only on devices of the media that holds the device.
                    // Devices in other medias keep their flags.
                    foreach (var dev in media.Devices)
                    {
                        dev.IsSelected = dev.Id == deviceId;
                    }

                    found = true;
                    break;
                }
            }

            // Runs even when the device is not found, so the selected media is re-synced from
            // whatever config is now selected.
            RestoreActiveBackgroundMediaInfo();

            return found;
        }

        #endregion

        #region BackgroundMedia Functions

        /// <summary>
        /// Add a background media with rectangle
        /// </summary>
        /// <param name="name">Name of background media.</param>
        /// <param name="mediaRect">Coordinate of the rectangle in given unit of measurement.</param>
        /// <param name="sourceMedia">A media file.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool AddBackgroundMedia(string name, SimpleRectangle mediaRect, SourceMediaBase sourceMedia)
        {
            // Names are unique ignoring case. AddBackgroundMedia and RenameBackgroundMedia both
            // keep this rule, and name lookups elsewhere rely on it.
            var existingMedia = BackgroundMedias.Exists(b => b.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            if (existingMedia)
            {
                return false;
            }

            BackgroundMedias.Add(new BackgroundMedia(name, mediaRect, sourceMedia, null));
            return true;
        }

        /// <summary>
        /// Delete a background media in the design.
        /// </summary>
        /// <param name="name">Name of background media.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool DeleteBackgroundMedia(string name)
        {
            var index = BackgroundMedias.Find(m => m.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            if (index != null)
            {
                BackgroundMedias.Remove(index);
            }
            return true;
        }

        public bool SetBackgroundMediaSource(string mediaName, SourceMediaBase sourceMedia)
        {
            var mediaIndex = BackgroundMedias.FindIndex(m => m.Name.Equals(mediaName, StringComparison.InvariantCultureIgnoreCase));

            if (mediaIndex < 0)
            {
                return false;
            }

            BackgroundMedias[mediaIndex].SourceMedia = sourceMedia;

            return true;
        }

        /// <summary>
        /// Select a background media by name.
        /// </summary>
        /// <param name="mediaName">Name of background media.</param>
        /// <returns>True if found and was able to set background media as selected, otherwise false.</returns>
        public bool SelectBackgroundMedia(string mediaName)
        {
            var result = false;
            foreach (var media in BackgroundMedias)
            {
                // The loop does not stop at a match, so every other media is deselected.
                if (media.Name.Equals(mediaName, StringComparison.InvariantCultureIgnoreCase))
                {
                    media.IsSelected = true;
                    result = true;
                    continue;
                }
                else
                {
                    media.IsSelected = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the selected background media.
        /// </summary>
        /// <returns>The BackgroundMedia object if found, otherwise null.</returns>
        public BackgroundMedia GetSelectedBackgroundMedia()
        {
            return BackgroundMedias.Find(media => media.IsSelected);
        }

        /// <summary>
        /// Return the selected device.
        /// </summary>
        /// <returns>The Device object,null if not found.</returns>
        public Device GetSelectedDevice()
        {
            BackgroundMedia currentMedia = GetSelectedBackgroundMedia();

            if (currentMedia == null)
            {
                return null;
            }

            return currentMedia.GetSelectedDevice();
        }

        /// <summary>
        /// Return the selected device configuration.
        /// </summary>
        /// <returns>The Device object, null if not found </returns>
        public DeviceConfig GetSelectedDeviceConfig()
        {
            Device currentDevice = GetSelectedDevice();

            if (currentDevice == null)
            {
                return null;
            }

            return currentDevice.GetSelectedDeviceConfig();
        }

        public bool SelectDeviceConfig(string deviceId, int deviceConfigId)
        {
            Device currentDevice = GetDevice(deviceId);
            if (currentDevice == null)
            {
                return false;
            }

            // select device config with the given id
            currentDevice.SetSelectedDeviceConfig(deviceConfigId);

            EditDevice(currentDevice);

            RestoreActiveBackgroundMediaInfo();

            return true;
        }


        /// <summary>
        /// Returns the first selected media in list order, or -1 when none is selected.
        /// </summary>
        private int GetSelectedBackgroundMediaIndex()
        {
            var index = 0;
            foreach (var media in BackgroundMedias)
            {
                if (media.IsSelected)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        public bool RenameBackgroundMedia(string oldName, string newName)
        {
            // The old name must match exactly, case included. Renaming to a case variant of the
            // same name is allowed.
            var mediaIndex = BackgroundMedias.FindIndex(m => m.Name.Equals(oldName));
            if (mediaIndex < 0)
            {
                return false;
            }

            var isMediaExists = BackgroundMedias.Exists(m => m.Name.Equals(newName, StringComparison.InvariantCultureIgnoreCase));
            if (isMediaExists && !oldName.Equals(newName, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            BackgroundMedias[mediaIndex].Name = newName;

            return true;
        }

        /// <summary>
        /// Update BackgroundMedia with new information.
        /// </summary>
        /// <param name="backgroundMedia">New BackgroundMedia object.</param>
        /// <returns>True if found and successfully save changes, otherwise false.</returns>
        public bool EditBackgroundMedia(BackgroundMedia backgroundMedia)
        {
            // The media is matched by exact name, and the whole object is replaced.
            var backgroundMediaIndex = BackgroundMedias.FindIndex(m => m.Name.Equals(backgroundMedia.Name));

            if (backgroundMediaIndex < 0)
            {
                return false;
            }

            BackgroundMedias[backgroundMediaIndex] = backgroundMedia;

            // Pushes the selected media's rectangle and aspect ratio into the selected config.
            // That is the edited media only when it is the selected one.
            SaveActiveMediaInfoToActiveDeviceConfig();

            return true;
        }

        /// <summary>
        /// Sets the physical wall
        /// </summary>
        /// <param name="physicalWall">The physical wall</param>
        /// <returns></returns>
        public bool SetPhysicalWall(PhysicalWall physicalWall)
        {
            // Stored rectangles are not converted, so after a unit change their numbers are read
            // in the new unit.
            PhysicalWall = physicalWall;
            return true;
        }

        public bool SetBackgroundMediaVisibility(string name, bool isVisible)
        {
            var media = BackgroundMedias.Find(m => m.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));

            if (media == null)
            {
                return false;
            }

            media.IsVisible = isVisible;

            return true;
        }

        public BackgroundMedia GetBackgroundMedia(string mediaName)
        {
            return BackgroundMedias.Find(media => media.Name.Equals(mediaName, StringComparison.InvariantCultureIgnoreCase));
        }

        public bool SetBackgroundMediaAspectRatio(string mediaName, AspectRatioInfo aspectRatioInfo)
        {
            var backgroundMedia = BackgroundMedias.Find(media => media.Name.Equals(mediaName, StringComparison.InvariantCultureIgnoreCase));
            if (backgroundMedia == null)
            {
                return false;
            }

            backgroundMedia.AspectRatioInfo = aspectRatioInfo;

            // Update the shared DeviceConfigMedia's AspectRatioInfo in Singleview mode.
            if (DesignMode == DesignMode.SingleView)
            {
                var deviceConfig = backgroundMedia.GetSelectedDeviceConfig();
                if (deviceConfig != null)
                {
                    deviceConfig.DeviceConfigMediaInfo.AspectRatioInfo = aspectRatioInfo;
                }
            }

            return true;
        }

        #endregion

        #region WallDesign Functions

        public void RenameDesign(string newName)
        {
            DesignName = newName;

            // In MultiViews every config name follows the design name.
            if (DesignMode == DesignMode.MultiViews)
            {
                foreach (var media in BackgroundMedias)
                {
                    foreach (var device in media.Devices)
                    {
                        foreach (var config in device.DeviceConfigList)
                        {
                            config.Name = newName;
                        }
                    }
                }
            }
        }


        #endregion

        public bool MaximizeBackgroundMediaSize(string mediaName)
        {
            // Only SingleView is supported, because the media rectangle mirrors one config's
            // monitors.
            if (DesignMode == DesignMode.MultiViews)
            {
                return false;
            }

            BackgroundMedia currentMedia = GetBackgroundMedia(mediaName);

            if (currentMedia == null)
            {
                return false;
            }

            Device currentDevice = currentMedia.GetSelectedDevice();
            if (currentDevice == null)
            {
                return false;
            }

            DeviceConfig currentConfig = currentDevice.GetSelectedDeviceConfig();

            if (currentConfig == null)
            {
                return false;
            }

            // Asked for in the wall's unit, because MediaRect is kept in that unit and converted
            // to millimeters below.
            SimpleRectangle deviceConfigRect = LayoutHelper.GetMonitorsEnclosingRectangle(currentConfig, PhysicalWall.UnitMeasurement, DesignMode.SingleView);

            // Only need to keep the boundings when all the monitors have positions.
            if (deviceConfigRect == null || deviceConfigRect.HasErrors)
            {
                return false;
            }

            // MediaRect is in the wall's unit, while DeviceConfigMediaInfo holds the same
            // rectangle in millimeters.
            currentMedia.MediaRect = deviceConfigRect;

            // keep these in sync
            currentConfig.DeviceConfigMediaInfo.MediaRectInMm = currentMedia.MediaRect.ConvertToMillimeter(PhysicalWall.UnitMeasurement);
            currentConfig.DeviceConfigMediaInfo.AspectRatioInfo = currentMedia.AspectRatioInfo;

            return true;
        }

        /// <summary>
        /// Restore the active BackgroundMedia media-related info.
        /// </summary>
        public void RestoreActiveBackgroundMediaInfo()
        {
            if (DesignMode == DesignMode.MultiViews)
            {
                return;
            }

            BackgroundMedia backgroundMedia = GetSelectedBackgroundMedia();
            DeviceConfig deviceConfig = GetSelectedDeviceConfig();

            if (backgroundMedia == null || deviceConfig == null || deviceConfig.DeviceConfigMediaInfo == null)
            {
                return;
            }

            backgroundMedia.AspectRatioInfo = new AspectRatioInfo(deviceConfig.DeviceConfigMediaInfo.AspectRatioInfo);
            backgroundMedia.MediaRect = deviceConfig.DeviceConfigMediaInfo.MediaRectInMm.ConvertToUnitMeasurement(UnitMeasurement.Millimeter, PhysicalWall.UnitMeasurement);
        }

        /// <summary>
        /// Save the active BackgroundMedia media-related info.
        /// </summary>
        public void SaveActiveMediaInfoToActiveDeviceConfig()
        {
            if (DesignMode == DesignMode.MultiViews)
            {
                return;
            }

            BackgroundMedia backgroundMedia = GetSelectedBackgroundMedia();
            DeviceConfig deviceConfig = GetSelectedDeviceConfig();

            if (backgroundMedia == null || deviceConfig == null || deviceConfig.DeviceConfigMediaInfo == null)
            {
                return;
            }

            deviceConfig.DeviceConfigMediaInfo.MediaRectInMm = backgroundMedia.MediaRect.ConvertToMillimeter(PhysicalWall.UnitMeasurement);
            deviceConfig.DeviceConfigMediaInfo.AspectRatioInfo = backgroundMedia.AspectRatioInfo;
        }

        /// <summary>
        /// Sets the rectangle of the background media and of the selected deviceConfigMedia.
        /// </summary>
        /// <param name="mediaName">Media name.</param>
        /// <param name="newMediaRect">new media rectangle.</param>
        /// <returns>True if the media is found, otherwise false.</returns>
        public bool SetBackgroundMediaRectangle(string mediaName, SimpleRectangle newMediaRect)
        {
            var media = BackgroundMedias.Find(m => m.Name.Equals(mediaName, StringComparison.InvariantCultureIgnoreCase));
            if (media == null)
            {
                return false;
            }

            // newMediaRect is in the wall's unit. In SingleView it is mirrored in millimeters into
            // the selected config, if one exists.
            media.MediaRect = newMediaRect;

            if (DesignMode == DesignMode.MultiViews)
            {
                return true;
            }

            DeviceConfig currentConfig = media.GetSelectedDeviceConfig();

            if (currentConfig == null)
            {
                return true;
            }

            currentConfig.DeviceConfigMediaInfo.MediaRectInMm = newMediaRect.ConvertToMillimeter(PhysicalWall.UnitMeasurement);

            return true;
        }

        /// <summary>
        /// Sets the position of the monitor.
        /// </summary>
        /// <param name="deviceId">The device Id.</param>
        /// <param name="deviceConfigId">The current device config of the device.</param>
        /// <param name="outputId">The output id of output config.</param>
        /// <param name="leftPosInMm">New left position in millimeter.</param>
        /// <param name="topPosInMm">New top position in millimeter.</param>
        /// <returns></returns>
        public bool SetMonitorPosition(string deviceId, int deviceConfigId, int outputId, double leftPosInMm, double topPosInMm)
        {
            Device currentDevice = GetDevice(deviceId);
            if (currentDevice == null)
            {
                return false;
            }

            DeviceConfig currentDeviceConfig = currentDevice.GetDeviceConfig(deviceConfigId);
            if (currentDeviceConfig == null)
            {
                return false;
            }

            // outputId is used as a list index, not looked up by id, so a value out of range
            // throws.
            MonitorConfig monitor = currentDeviceConfig.OutputConfigList[outputId].MonitorConfig;
            // Stored as given, in millimeters, with no bezel adjustment, unlike AddDevice.
            monitor.LeftPositionOnWallInMm = leftPosInMm;
            monitor.TopPositionOnWallInMm = topPosInMm;

            return true;
        }

        /// <summary>
        /// Sets the rectangle of output.
        /// </summary>
        /// <param name="deviceId">The device Id.</param>
        /// <param name="deviceConfigId">The current device config of the device.</param>
        /// <param name="outputId">The output id of output config.</param>
        /// <param name="newSourceRectangle">New source rectangle.</param>
        /// <returns>True if deviceId, index and sourceOutputId exists, otherwise false.</returns>
        public bool SetOutputRectangle(string deviceId, int deviceConfigId, int outputId, SimpleRectangle newSourceRectangle)
        {
            Device currentDevice = GetDevice(deviceId);
            if (currentDevice == null)
            {
                return false;
            }

            DeviceConfig currentDeviceConfig = currentDevice.GetDeviceConfig(deviceConfigId);
            if (currentDeviceConfig == null)
            {
                return false;
            }

            // outputId is a list index here as well.
            currentDeviceConfig.OutputConfigList[outputId].SourceRectangle = newSourceRectangle;

            return true;
        }

        /// <summary>
        /// Sets the output layout of the device config.
        /// </summary>
        /// <param name="deviceId">The device Id.</param>
        /// <param name="deviceConfigId">The current device config of the device.</param>
        /// <param name="outputLayout">New output layout.</param>
        /// <returns>True if success, otherwise false.</returns>
        public bool SetMonitorArrangement(string deviceId, int deviceConfigId, OutputLayout outputLayout)
        {
            Device currentDevice = GetDevice(deviceId);
            if (currentDevice == null)
            {
                return false;
            }

            DeviceConfig currentDeviceConfig = currentDevice.GetDeviceConfig(deviceConfigId);
            if (currentDeviceConfig == null)
            {
                return false;
            }

            currentDeviceConfig.OutputLayout = outputLayout;
            return true;
        }

    }
}
