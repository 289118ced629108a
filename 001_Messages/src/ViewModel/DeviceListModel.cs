using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using QH2GOLogger;
using RaldaZa.Messages;
using RaldaZa.Messages.DeviceList;
using RaldaZa.Model;
using RaldaZa.Views.Popups;
using SelraVio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// View model for the device list of the active design's active background media. Its lookup
    /// items are rebuilt or patched from the data service whenever a design, media or device
    /// message arrives, and it never stores devices of its own.
    /// </summary>
    public class DeviceListModel : ViewModelBase, IDeviceListModel
    {
        private readonly IWallDesignService dataService;
        private readonly IInternalDialogService dialogService;
        private string activeWallDesignName;
        private string activeDeviceName;
        private string activeBackgroundMediaName;
        private bool isBezelSettingInLiveMode;
        private readonly ISettingsService settingsService;
        private DesignMode wallDesignMode;
        private bool isMaximumDevicesCountReached;
        private GalaSoft.MvvmLight.Messaging.IMessenger localMessenger;
        private ObservableCollection<DeviceLookupItem> observableDeviceLookupItems = new ObservableCollection<DeviceLookupItem>();

        /// <summary>
        /// Sets and gets the <see cref="ActiveDeviceName" /> property.
        /// </summary>
        public string ActiveDeviceName
        {
            get
            {
                return this.activeDeviceName;
            }

            set
            {
                this.Set(ref this.activeDeviceName, value);
            }
        }

        /// <summary>
        /// Sets and gets the <see cref="ActiveWallDesignName" /> property.
        /// </summary>
        public string ActiveWallDesignName
        {
            get
            {
                return this.activeWallDesignName;
            }

            set
            {
                this.Set(ref this.activeWallDesignName, value);
            }
        }

        /// <summary>
        /// Sets and gets the <see cref="ActiveBackgroundMediaName" /> property.
        /// </summary>
        public string ActiveBackgroundMediaName
        {
            get
            {
                return this.activeBackgroundMediaName;
            }

            set
            {
                this.Set(ref this.activeBackgroundMediaName, value);
            }
        }

        /// <summary>
        /// Sets and gets the <see cref="IsBezelSettingInLiveMode" /> property.
        /// </summary>
        public bool IsBezelSettingInLiveMode
        {
            get
            {
                return this.isBezelSettingInLiveMode;
            }

            set
            {
                this.Set(ref this.isBezelSettingInLiveMode, value);
            }
        }

        /// <summary>
        /// Sets and gets the <see cref="ObservableDeviceLookupItems" /> property.
        /// </summary>
        public ObservableCollection<DeviceLookupItem> ObservableDeviceLookupItems
        {
            get
            {
                return this.observableDeviceLookupItems;
            }

            set
            {
                this.Set(ref this.observableDeviceLookupItems, value);
            }
        }

        /// <summary>
        /// Sets and gets the <see cref="WallDesignMode" /> property.
        /// </summary>
        public DesignMode WallDesignMode
        {
            get
            {
                return this.wallDesignMode;
            }

            set
            {
                this.Set(ref this.wallDesignMode, value);
            }
        }

        /// <summary>
        /// Sets and gets the <see cref="IsMaximumDevicesCountReached" /> property.
        /// </summary>
        public bool IsMaximumDevicesCountReached
        {
            get
            {
                return this.isMaximumDevicesCountReached;
            }

            set
            {
                this.Set(ref this.isMaximumDevicesCountReached, value);
            }
        }

        /// <summary>
        /// One-way bind-able command to the add device's action.
        /// </summary>
        public RelayCommand AddDeviceCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Two-way bind-able command to the open device's event.
        /// </summary>
        public RelayCommand<string> OpenDeviceCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Two-way bind-able command to the delete device's event.
        /// </summary>
        public RelayCommand<string> DeleteDeviceCommand
        {
            get;
            private set;
        }

        public DeviceListModel(IWallDesignService dataService, IInternalDialogService dialogService, ISettingsService settingsService, GalaSoft.MvvmLight.Messaging.IMessenger msgr)
        {
            this.Log().Debug(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));

            this.dataService = dataService;
            this.dialogService = dialogService;
            this.settingsService = settingsService;

            // LoadDevices runs before localMessenger is assigned, so it must not send messages. It
            // does not today, and any call added to it that sends would hit a null messenger
            // during construction.
            this.LoadDevices();

            this.AddDeviceCommand = new RelayCommand(this.AddDevice);
            this.OpenDeviceCommand = new RelayCommand<string>(id => this.OpenDevice(id));
            this.DeleteDeviceCommand = new RelayCommand<string>(id => this.DeleteDevice(id));

            // Register to the messenger.
            this.localMessenger = msgr;
            this.localMessenger.Register<UpdateActiveDesignMessage>(this, this.UpdateActiveDesign);
            this.localMessenger.Register<UpdateActiveBackgroundMediaMessage>(this, this.UpdateActiveBackgroundMedia);
            this.localMessenger.Register<UpdateActiveDeviceMessage>(this, this.UpdateActiveDevice);
            // A DeleteDeviceMessage goes through the same confirmation dialog as the delete
            // command, so no device is removed without the user agreeing.
            this.localMessenger.Register<DeleteDeviceMessage>(this, this.DeleteDevice);
            this.localMessenger.Register<UpdateBezelModeMessage>(this, this.UpdateBezelMode);
            this.localMessenger.Register<NewBackgroundMediaAddedMessage>(this, this.NewBackgroundMediaAdded);

            this.Log().Debug(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Adds a device to the lookup.
        /// </summary>
        public void AddDevice()
        {
            this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));

            // Check if there is an active background media first.
            if (this.ActiveWallDesignName == null || this.ActiveBackgroundMediaName == null)
            {
                string msg = (string)Application.Current.Resources["RsErrorNoActiveDeviceOrNoActiveBackgroundMedia"];
                localMessenger.Send(new ShowAlertMessage(Alert.AlertTypes.Error, msg, 5));
                this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            // First check if the bezel settings are currently in live mode.
            if (this.IsBezelSettingInLiveMode)
            {
                string msg = (string)Application.Current.Resources["RsErrorCurrentlyInLiveMode"];
                localMessenger.Send(new ShowAlertMessage(Alert.AlertTypes.Error, msg, 5));
                this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            // Now that it's all clear, generate the next device name and configs.
            string newDeviceName = this.GenerateNextDeviceName();

            List<string> deviceConfigNames = null;

            // In SingleView the user picks the configs. Without a running Application the list is
            // empty, and it is passed on unchanged.
            if(this.WallDesignMode == DesignMode.SingleView)
            {
                // Allow the user to select the device configurations that will be added.
                deviceConfigNames = GetUserDeviceConfigList();
            }
            else
            {
                // Pick the line output device config, this is the simple mode.
                string randomConfigName = string.Empty;
                // Any mode other than SingleView always uses exactly one default config. Missing
                // defaults, or no LANDSCAPE_4X1 layout, throws before anything is added to the
                // data service.
                List<DeviceConfig> configs = settingsService.GetDefaultDeviceConfigs();

                if(configs == null || configs.Count == 0)
                {
                    throw new InvalidOperationException();
                }

                // Find returns the first match, so when several defaults share this layout the
                // earliest in the list wins.
                DeviceConfig result = configs.Find(c => c.OutputLayout == OutputLayout.LANDSCAPE_4X1);
                if(result == null)
                {
                    throw new InvalidOperationException();
                }

                randomConfigName = result.Name;

                deviceConfigNames = new List<string>();
                deviceConfigNames.Add(randomConfigName);
            }

            Views.Utils.ShowApplicationWaitCursorUntilIdle();

            // Add and select the device.
            string newDeviceId = this.dataService.AddDevice(newDeviceName, deviceConfigNames);
            // The device is selected before any message goes out, so handlers that call
            // GetActiveDevice see the new device.
            this.dataService.SelectDevice(newDeviceId);

            // In simple mode, also sync the name of the selected output with the design name.
            if(this.WallDesignMode == DesignMode.MultiViews)
            {
                // Index 0 relies on the device having at least one config. The non-SingleView
                // branch above always passes exactly one name.
                this.dataService.GetActiveDevice().DeviceConfigList[0].Name = this.ActiveWallDesignName;
            }

            // Let the other view models know about it.
            this.localMessenger.Send(new UpdateActiveDeviceMessage(newDeviceId, DeviceChangeFlags.DEVICE_ADDED));

            DeviceConfig cfg = dataService.GetActiveDeviceConfig();

            if (cfg != null)
            {
                // and also let the first output know that it has changed.
                int id = cfg.GetFirstEnabledOutputId();

                localMessenger.Send(new UpdateSelectedOutputMessage(
                    id,
                    OutputChangeFlags.OUTPUT_SELECTION_CHANGED));
            }

            this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Opens a device and switches to it by settings its id in the data service.
        /// </summary>
        /// <param name="deviceId">The id.</param>
        public void OpenDevice(string deviceId)
        {
            this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));

            if (string.IsNullOrEmpty(deviceId))
            {
                this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            // First check if the bezel settings are currently in live mode.
            if (this.IsBezelSettingInLiveMode)
            {
                this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            // Be sure to update the devices only when we are really switching to another one.
            DeviceLookupItem oldSelectedDevice = ObservableDeviceLookupItems.Where(x => x.IsSelected).FirstOrDefault();
            if (oldSelectedDevice != null && oldSelectedDevice.Id == deviceId)
            {
                return;
            }

            Views.Utils.ShowApplicationWaitCursorUntilIdle();

            // Select the device in the data service.
            dataService.SelectDevice(deviceId);

            // Also let the other view models know about it.
            localMessenger.Send(new UpdateActiveDeviceMessage(
                deviceId,
                DeviceChangeFlags.DEVICE_SELECTION_CHANGED));

            DeviceConfig cfg = dataService.GetActiveDeviceConfig();

            if (cfg != null)
            {
                // and also let the first output know that it has changed.
                int id = cfg.GetFirstEnabledOutputId();

                localMessenger.Send(new UpdateSelectedOutputMessage(
                    id,
                    OutputChangeFlags.OUTPUT_SELECTION_CHANGED));
            }

            this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Renames the device with the id deviceId to deviceNewName.
        /// </summary>
        /// <param name="deviceId">The id of the device to rename.</param>
        /// <param name="deviceNewName">The new name of the device.</param>
        public void RenameDevice(string deviceId, string deviceNewName)
        {
            this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));

            // Requires an active design. Ids not found in it are ignored and nothing is sent.
            if (dataService.GetActiveDesign().GetDevice(deviceId) == null)
            {
                return;
            }

            dataService.RenameDevice(deviceId, deviceNewName);

            // Let the other view models know.
            localMessenger.Send(new UpdateActiveDeviceMessage(
                deviceId,
                DeviceChangeFlags.DEVICE_RENAMED));

            this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Deletes a device from the lookup.
        /// </summary>
        /// <param name="deviceId">The id.</param>
        public void DeleteDevice(string deviceId)
        {
            this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));

            // Check if there is an active design first.
            if (this.ActiveWallDesignName == null)
            {
                this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            // Ask the user to confirm the device's deletion.
            this.dialogService.ShowMessage(
                (string)Application.Current.Resources["RsDeleteDevice"],
                (string)Application.Current.Resources["RsConfirmationTitle"],
                (string)Application.Current.Resources["RsConfirmationYes"],
                (string)Application.Current.Resources["RsConfirmationNo"],
                (confirmed) =>
                {
                    if (confirmed)
                    {
                        Views.Utils.ShowApplicationWaitCursorUntilIdle();

                        // Delete the device in the data service.
                        this.dataService.DeleteDevice(deviceId);

                        // Let the other view models know.
                        localMessenger.Send(new UpdateActiveDeviceMessage(
                            deviceId,
                            DeviceChangeFlags.DEVICE_DELETED));
                    }
                });

            ViewModelLocator l = new ViewModelLocator();
            if (observableDeviceLookupItems.Count == 0)
            {
                l.DeviceWallPanel.PhysicalViewStatusBarText = "";
                l.DeviceWallPanel.SourceViewStatusBarText = "";
            }
            else
            {
                UpdateStatusBars();
            }

            this.Log().Info(string.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }

        private void UpdateActiveDesign(UpdateActiveDesignMessage message)
        {
            // Mode flags
            if (message.DesignChangeFlags == 0)
            {
                this.LoadDevices();
                return;
            }

            // Design selection changed flags
            if (message.DesignChangeFlags == DesignChangeFlags.NEW_DESIGN_ADDED ||
                message.DesignChangeFlags == DesignChangeFlags.DESIGN_SELECTION_CHANGED ||
                message.DesignChangeFlags == DesignChangeFlags.DESIGN_DELETED)
            {
                this.OnDesignSelectionChanged();
                return;
            }

            // Design renamed flags
            if (message.DesignChangeFlags == DesignChangeFlags.DESIGN_RENAMED)
            {
                this.OnDesignRenamed();
                return;
            }
        }

        private void UpdateActiveDevice(UpdateActiveDeviceMessage message)
        {
            // Mode flags
            if (message.DeviceChangeFlags == 0)
            {
                this.LoadDevices();
                return;
            }

            // Device added flags
            if (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_ADDED)
            {
                this.OnDeviceAdded();
                return;
            }

            // Device deleted flags.
            if (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_DELETED)
            {
                this.OnDeviceDeleted();
                return;
            }

            // Device renamed flags
            if (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_RENAMED)
            {
                // Only the selected lookup item is renamed in place, so renaming any other device
                // needs a rebuild.
                if (message.DeviceId != this.GetActiveDeviceId())
                {
                    LoadDevices();
                    return;
                }

                this.OnActiveDeviceRenamed();
                return;
            }

            // Device selection changed flags
            if (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_SELECTION_CHANGED)
            {
                this.OnDeviceSelectionChanged();
                return;
            }

            // Device upload downloaded flags
            if (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_UPLOADED ||
                message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_DOWNLOADED)
            {
                this.LoadDevices();
                return;
            }

            // Output selection changed flags
            if (message.DeviceChangeFlags == DeviceChangeFlags.OUTPUT_SELECTION_CHANGED)
            {
                this.OnOutputSelectionChanged();
                return;
            }
        }

        private void UpdateActiveBackgroundMedia(UpdateActiveBackgroundMediaMessage message)
        {
            // Mode flags
            // Media deleted flags
            // Media added flags
            // Media selection changed flags
            if (message.ChangeFlags == 0 ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_SELECTION_CHANGED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_ADDED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_DELETED)
            {
                this.OnMediaSelectionChanged();
                return;
            }

            // Media renamed flags
            if (message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_RENAMED)
            {
                this.OnBackgroundMediaRenamed();
                return;
            }
        }

        /// <summary>
        /// Rebuilds the lookup list from scratch. With no design the mode falls back to SingleView,
        /// and with no design or no media every name and item is cleared. ActiveDeviceName is only
        /// ever cleared here; UpdateActiveDevice and OnActiveDeviceRenamed fill it.
        /// </summary>
        private void LoadDevices()
        {
            WallDesign design = dataService.GetActiveDesign();

            if (design == null)
            {
                this.ActiveWallDesignName = null;
                this.WallDesignMode = DesignMode.SingleView;

                this.ActiveBackgroundMediaName = null;
                this.ActiveDeviceName = null;

                this.ObservableDeviceLookupItems.Clear();
                this.UpdateStatusBars();

                return;
            }

            this.ActiveWallDesignName = design.DesignName;
            this.WallDesignMode = design.DesignMode;

            BackgroundMedia media = dataService.GetActiveBackgroundMedia();

            // No active media.
            if (media == null)
            {
                this.ActiveBackgroundMediaName = null;
                this.ActiveDeviceName = null;

                this.ObservableDeviceLookupItems.Clear();
                this.UpdateStatusBars();

                return;
            }

            // Show the name of the active media.
            this.ActiveBackgroundMediaName = media.Name;

            // Clear the active device name if there is no active device.
            if (dataService.GetActiveDevice() == null)
            {
                this.ActiveDeviceName = null;
            }

            // Clear devices from the lookup list.
            this.ObservableDeviceLookupItems.Clear();

            // Populate the devices lookup list.
            foreach (Device device in media.Devices)
            {
                // Items are recreated, so selection flags on the old items do not carry over.
                DeviceLookupItem observableDevice = new DeviceLookupItem(device);
                this.ObservableDeviceLookupItems.Add(observableDevice);
            }

            this.UpdateStatusBars();
        }

        /// <summary>
        /// Returns the selected device configurations names.
        /// </summary>
        /// <returns>A string list containing the config names</returns>
        private List<string> GetUserDeviceConfigList()
        {
            // Without a running Application there are no resources or main window to own the
            // popup.
            if (Application.Current == null)
            {
                return new List<string>();
            }

            string message = (string)Application.Current.Resources["RsSelectDeviceConfigsMessage"];

            List<DeviceConfig> configs = settingsService.GetDefaultDeviceConfigs();
            List<string> namesList = new List<string>();
            foreach (DeviceConfig cfg in configs)
            {
                namesList.Add(cfg.Name);
            }

            SelectDeviceConfigsPopup selectDeviceConfigsPopup =
                            new SelectDeviceConfigsPopup(namesList, message)
                            {
                                ShowInTaskbar = false,
                                Owner = Application.Current.MainWindow,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner
                            };

            // ShowDialog blocks until the popup closes, and only then is its selection read.
            selectDeviceConfigsPopup.ShowDialog();
            return selectDeviceConfigsPopup.SelectedDeviceConfigsNames;
        }

        /// <summary>
        /// An empty list clears both status bar texts. Otherwise the panel's command recomputes
        /// them.
        /// </summary>
        private void UpdateStatusBars()
        {
            ViewModelLocator l = new ViewModelLocator();
            if (observableDeviceLookupItems.Count == 0)
            {
                l.DeviceWallPanel.PhysicalViewStatusBarText = "";
                l.DeviceWallPanel.SourceViewStatusBarText = "";
            }
            else
            {
                l.DeviceWallPanel.UpdateStatusBarsCommand.Execute(null);
                l.DeviceWallPanel.UpdateStatusBarsCommand.Execute(null);
            }
        }

        #region PrivateMethods

        private void NewBackgroundMediaAdded(NewBackgroundMediaAddedMessage message)
        {
            // We want to collapse the device list view panel whenever a new background media is added.
            this.localMessenger.Send(new CollapseDeviceListPanelMessage());
        }

        /// <summary>
        /// Called when a device should be deleted.
        /// </summary>
        /// <param name="message">The DeleteDeviceMessage message containing the deviceId.</param>
        private void DeleteDevice(DeleteDeviceMessage message)
        {
            this.DeleteDevice(message.DeviceId);
        }

        /// <summary>
        /// Upates the bezel mode.
        /// </summary>
        /// <param name="message">The UpdateBezelModeMessage message containing the new in live mode flag.</param>
        private void UpdateBezelMode(UpdateBezelModeMessage message)
        {
            this.IsBezelSettingInLiveMode = message.IsBezelInLiveMode;
        }

        /// <summary>
        /// Generates the next unused device name.
        /// </summary>
        /// <returns>The next unused device name.</returns>
        private string GenerateNextDeviceName()
        {
            string nextDeviceName = null;

            // List all the device names.
            List<string> usedDeviceNames = new List<string>();

            foreach (BackgroundMedia currentMedia in this.dataService.GetActiveDesign().BackgroundMedias)
            {
                foreach (Device device in currentMedia.Devices)
                {
                    usedDeviceNames.Add(device.Name);
                }
            }

            // Search for the first unused name.
            bool didFindName = true;
            int i = 0;

            nextDeviceName = Views.UISettings.UserPreferencesHelper.GetInstance().GetDefaultDeviceNamePrefix() + i;

            // The prefix is read again on each step, so a preference change during the search
            // affects later candidates.
            while (didFindName)
            {
                if (!usedDeviceNames.Exists(name => name.Equals(nextDeviceName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    didFindName = false;
                }
                else
                {
                    i += 1;

                    nextDeviceName = Views.UISettings.UserPreferencesHelper.GetInstance().GetDefaultDeviceNamePrefix() + i;
                }
            }

            return nextDeviceName;
        }

        /// <summary>
        /// Gets the id of the active device.
        /// </summary>
        /// <returns>The active device's id if there is one, null otherwise.</returns>
        private string GetActiveDeviceId()
        {
            Device activeDevice = dataService.GetActiveDevice();

            if (activeDevice == null)
            {
                return null;
            }

            return activeDevice.Id;
        }

        private void OnDeviceSelectionChanged()
        {
            OnOutputSelectionChanged();
        }

        /// <summary>
        /// Expects both an active media and an active device, since neither is checked for null.
        /// Changes are detected by name, not by id.
        /// </summary>
        private void OnOutputSelectionChanged()
        {
            // Check if the selection changed.
            BackgroundMedia currentBackgroundMedia =
                this.dataService.GetActiveBackgroundMedia();

            Device currentDevice =
                this.dataService.GetActiveDevice();

            // Active media must have changed.
            if (currentBackgroundMedia.Name != this.ActiveBackgroundMediaName)
            {
                LoadDevices();
                return;
            }

            // Active device didn't change, exit here.
            if (currentDevice.Name == this.ActiveDeviceName)
            {
                return;
            }

            UpdateActiveDevice();
        }

        /// <summary>
        /// The device limit is recomputed even when no reload happens, because adding or deleting
        /// media changes the total device count.
        /// </summary>
        private void OnMediaSelectionChanged()
        {
            // Check if active media changed.
            BackgroundMedia media = this.dataService.GetActiveBackgroundMedia();

            if (media == null || media.Name != this.ActiveBackgroundMediaName)
            {
                this.LoadDevices();
            }
            this.UpdateDeviceAddingPossibility();
        }

        /// <summary>
        /// With no active device the full reload also clears ActiveDeviceName.
        /// </summary>
        private void UpdateActiveDevice()
        {
            Device newActiveDevice = this.dataService.GetActiveDevice();

            if (newActiveDevice == null)
            {
                this.LoadDevices();
                return;
            }

            this.ActiveDeviceName = newActiveDevice.Name;

            DeviceLookupItem oldSelectedDevice = this.ObservableDeviceLookupItems.FirstOrDefault(device => device.IsSelected);
            DeviceLookupItem newSelectedDevice = this.ObservableDeviceLookupItems.FirstOrDefault(device => device.Id == newActiveDevice.Id);

            // The old item is cleared before the new one is set, so when both are the same item it
            // ends up selected.
            if (oldSelectedDevice != null)
            {
                oldSelectedDevice.IsSelected = false;
            }

            if (newSelectedDevice != null)
            {
                newSelectedDevice.IsSelected = true;
            }
            UpdateStatusBars();
        }

        private void OnDesignSelectionChanged()
        {
            // The limit is computed from the data service and does not depend on the reload below.
            this.UpdateDeviceAddingPossibility();

            // Check if active design changed.
            WallDesign design = this.dataService.GetActiveDesign();

            if (design == null || design.DesignName != this.ActiveWallDesignName)
            {
                this.LoadDevices();
            }
        }

        private void OnDesignRenamed()
        {
            // Just update the active design's name.
            WallDesign design = this.dataService.GetActiveDesign();

            this.ActiveWallDesignName = design.DesignName;
        }

        private void OnBackgroundMediaRenamed()
        {
            // Just update the active media's name.
            BackgroundMedia media = this.dataService.GetActiveBackgroundMedia();
            this.ActiveBackgroundMediaName = media.Name;
        }

        /// <summary>
        /// Removes every lookup item whose id is no longer among the active media's devices. Ids
        /// are collected first because removing from an ObservableCollection while enumerating it
        /// throws InvalidOperationException.
        /// </summary>
        private void OnDeviceDeleted()
        {
            this.UpdateDeviceAddingPossibility();

            // Check what device was removed.
            BackgroundMedia currentBackgroundMedia = this.dataService.GetActiveBackgroundMedia();
            List<Device> deletedDevices = currentBackgroundMedia.Devices;

            List<string> deletedDeviceIds = new List<string>();
            foreach (DeviceLookupItem observableDevice in this.ObservableDeviceLookupItems)
            {
                if (deletedDevices.FirstOrDefault(dev => dev.Id == observableDevice.Id) == null)
                {
                    deletedDeviceIds.Add(observableDevice.Id);
                }
            }

            foreach (string id in deletedDeviceIds)
            {
                DeviceLookupItem observableDevice = this.ObservableDeviceLookupItems.FirstOrDefault(obsDev => obsDev.Id == id);

                if (observableDevice != null)
                {
                    this.ObservableDeviceLookupItems.Remove(observableDevice);
                }
            }

            // Select a new device.
            this.UpdateActiveDevice();
        }

        /// <summary>
        /// Only items missing from the list are added, and existing items and their flags are kept.
        /// UpdateActiveDevice then selects the active one.
        /// </summary>
        private void OnDeviceAdded()
        {
            this.UpdateDeviceAddingPossibility();

            // Check what device was added.
            BackgroundMedia media = this.dataService.GetActiveBackgroundMedia();

            foreach (Device device in media.Devices)
            {
                DeviceLookupItem observableDevice = this.ObservableDeviceLookupItems.FirstOrDefault(obsDev => obsDev.Id == device.Id);

                if (observableDevice == null)
                {
                    observableDevice = new DeviceLookupItem(device);
                    observableDevice.IsSelected = false;

                    this.ObservableDeviceLookupItems.Add(observableDevice);
                }
            }

            // Select a new device.
            this.UpdateActiveDevice();
        }

        private void OnActiveDeviceRenamed()
        {
            Device device = this.dataService.GetActiveDevice();
            this.ActiveDeviceName = device.Name;

            // Get the item to rename.
            DeviceLookupItem observableDevice = this.ObservableDeviceLookupItems.FirstOrDefault(obsDev => obsDev.IsSelected);

            // If the selected item is not the active device, a reload is used rather than renaming
            // the wrong item.
            if (observableDevice == null || observableDevice.Id != device.Id)
            {
                LoadDevices();
                return;
            }
            observableDevice.Name = this.ActiveDeviceName;
        }

        /// <summary>
        /// Sets IsMaximumDevicesCountReached from the device total over all media of the active
        /// design. With no design the flag keeps its previous value.
        /// </summary>
        private void UpdateDeviceAddingPossibility()
        {
            WallDesign design = this.dataService.GetActiveDesign();

            // Could happen if no design is present for example.
            if (design == null)
            {
                return;
            }

            // Get the number of devices in total.
            int deviceCount = 0;

            // Media with 3 and 2 devices give 5. Because of >=, reaching the limit already counts
            // as reached.
            foreach (BackgroundMedia media in design.BackgroundMedias.ToArray())
            {
                deviceCount += media.Devices.Count;
            }

            if(design.DesignMode == DesignMode.SingleView)
            {
                // Only one device is allowed in this mode.
                this.IsMaximumDevicesCountReached = deviceCount >= Constants.MAX_SINGLE_DESIGN_DEVICE_COUNT;
            }
            else
            {
                // Allow for up to 16 devices.
                this.IsMaximumDevicesCountReached = deviceCount >= Constants.MAX_MULTI_DESIGN_DEVICE_COUNT;
            }
        }

        #endregion PrivateMethods
    }
}
