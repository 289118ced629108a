/*
 * Models one background media item on the wall: its source, rectangle, aspect ratio and attached
 * devices. Its lookups walk from device to device configuration to output configuration and return
 * null as soon as a step finds nothing. Rectangles are always copied on construction. The copy
 * constructor duplicates the source media, rectangle and aspect ratio but shares the Device
 * objects.
 */
using System.Collections.Generic;

namespace SelraVio
{
    public class BackgroundMedia : NotifyBase
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { SetField(ref name, value); }
        }

        private SourceMediaBase sourceMedia;
        public SourceMediaBase SourceMedia
        {
            get { return sourceMedia; }
            set { SetField(ref sourceMedia, value); }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetField(ref isSelected, value); }
        }

        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set { SetField(ref isVisible, value); }
        }

        private List<Device> devices;
        public List<Device> Devices
        {
            get { return devices; }
            set { SetField(ref devices, value); }
        }

        private SimpleRectangle mediaRect;
        public SimpleRectangle MediaRect
        {
            get { return mediaRect; }
            set { SetField(ref mediaRect, value); }
        }

        private AspectRatioInfo aspectRatioInfo;
        public AspectRatioInfo AspectRatioInfo
        {
            get { return aspectRatioInfo; }
            set { SetField(ref aspectRatioInfo, value); }
        }

        /// <summary>
        /// A null source media or aspect ratio is replaced by a fresh default one. Non-null values
        /// are stored as given, so they stay shared with the caller, while the rectangle is always
        /// copied.
        /// </summary>
        public BackgroundMedia(string name, SimpleRectangle mediaRect, SourceMediaBase sourceMedia, AspectRatioInfo aspectRatioInfo = null)
        {
            this.Name = name;
            if (sourceMedia == null)
            {
                this.SourceMedia = new SourceMediaBase();
            }
            else
            {
                this.SourceMedia = sourceMedia;
            }
            this.Devices = new List<Device>();
            this.IsSelected = false;
            this.MediaRect = new SimpleRectangle(mediaRect);
            this.IsVisible = true;
            this.AspectRatioInfo = (aspectRatioInfo == null) ? new AspectRatioInfo() : aspectRatioInfo;
        }

        public BackgroundMedia(SimpleRectangle mediaRect)
        {
            this.Name = string.Empty;
            this.SourceMedia = new SourceMediaBase();
            this.Devices = new List<Device>();
            this.IsSelected = false;
            this.MediaRect = new SimpleRectangle(mediaRect);
            this.IsVisible = true;
            this.AspectRatioInfo = new AspectRatioInfo();
        }

        public BackgroundMedia()
        {
            this.Name = string.Empty;
            this.SourceMedia = new SourceMediaBase();
            this.Devices = new List<Device>();
            this.IsSelected = false;
            // With no rectangle supplied, the item gets a zero-sized rectangle at the origin.
            this.MediaRect = new SimpleRectangle(0, 0, 0, 0);
            this.IsVisible = true;
            this.AspectRatioInfo = new AspectRatioInfo();
        }

        public BackgroundMedia(BackgroundMedia backgroundMedia)
        {
            this.Name = backgroundMedia.Name;
            this.SourceMedia = new SourceMediaBase(backgroundMedia.SourceMedia);
            this.IsSelected = backgroundMedia.IsSelected;
            // The new list holds the same Device references. Adding or removing devices in one
            // copy leaves the other list alone, but a change made to a device is seen through
            // both.
            this.Devices = new List<Device>(backgroundMedia.Devices);
            this.MediaRect = new SimpleRectangle(backgroundMedia.MediaRect);
            this.IsVisible = backgroundMedia.IsVisible;
            this.AspectRatioInfo = new AspectRatioInfo(backgroundMedia.AspectRatioInfo);
        }

        /// <summary>
        /// Returns the position of the first device with IsSelected set, or -1 when none is
        /// selected or the list is empty. Example: with the second of three devices selected, it
        /// returns 1.
        /// </summary>
        public int GetSelectedDeviceIndex()
        {
            int index = 0;
            foreach (var device in this.Devices)
            {
                if (device.IsSelected)
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        public Device GetDevice(string deviceId)
        {
            // List.Find returns the first device whose Id equals deviceId, or null when none does.
            return this.Devices.Find(device => device.Id.Equals(deviceId));
        }

        public Device GetSelectedDevice()
        {
            // As in GetSelectedDeviceIndex, only the first selected device counts when several are
            // flagged.
            return this.Devices.Find(device => device.IsSelected);
        }

        public DeviceConfig GetSelectedDeviceConfig()
        {
            Device selectedDevice = this.GetSelectedDevice();
            if (selectedDevice == null)
            {
                return null;
            }
            return selectedDevice.GetSelectedDeviceConfig();
        }

        public OutputConfig GetOuputConfig(string deviceId, int deviceConfigId, int outputId)
        {
            // Returns null if the device or its configuration with that id is not found; otherwise
            // it passes on whatever the configuration's own output lookup returns.
            DeviceConfig deviceConfig = this.GetDeviceConfig(deviceId, deviceConfigId);
            if (deviceConfig == null)
            {
                return null;
            }
            return deviceConfig.GetOutputConfig(outputId);
        }

        public DeviceConfig GetDeviceConfig(string deviceId, int deviceConfigId)
        {
            Device device = this.GetDevice(deviceId);
            if (device == null)
            {
                return null;
            }
            return device.GetDeviceConfig(deviceConfigId);
        }
    }
}
