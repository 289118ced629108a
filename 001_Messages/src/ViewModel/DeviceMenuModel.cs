/*
 * Backs a device configuration menu: it loads the active device and its active configuration from
 * IWallDesignService, and exposes commands that select, add, delete or make current a
 * configuration by id. Each command calls the service, then broadcasts an
 * UpdateActiveDeviceMessage through the default MvvmLight messenger. Select, add and set-current
 * also broadcast an UpdateSelectedOutputMessage for the first enabled output of the newly active
 * configuration. The class also listens for design, background media, device, bezel mode and
 * device status messages. Design and device updates reload the active device, and bezel mode and
 * device status together decide whether the configuration tab accepts mouse input.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;

using QH2GOLogger;

using RaldaZa.Model;
using SelraVio;
using RaldaZa.Messages;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class DeviceMenuModel : ViewModelBase
    {
        private readonly IWallDesignService dataService;

        private WallDesign activeDesign;
        private DeviceConfig activeDeviceConfiguration;
        private Device activeDevice;
        /// <summary>
        /// Id of the active configuration as reported by the service; DeleteDeviceConfiguration
        /// sets it to -1 when the configuration being deleted is the active one.
        /// </summary>
        private int activeDeviceConfigurationId;
        
        private double deviceConfigurationtWidth;

        private Alert alertControl;

        private bool isBezelSettingInLiveMode;
        private DeviceStatus deviceStatus;

        private readonly IInternalDialogService dialogService;

        public double DeviceConfigurationtWidth
        {
            get => deviceConfigurationtWidth;
            set => Set(ref deviceConfigurationtWidth, value);
        }

        public WallDesign ActiveDesign
        {
            get => activeDesign;
            set => Set(ref activeDesign, value);
        }

        public Device ActiveDevice
        {
            get => activeDevice;
            set => Set(ref activeDevice, value);
        }

        public DeviceConfig ActiveDeviceConfiguration
        {
            get => activeDeviceConfiguration;
            set => Set(ref activeDeviceConfiguration, value);
        }

        public int ActiveDeviceConfigurationId
        {
            get => activeDeviceConfigurationId;
            set => Set(ref activeDeviceConfigurationId, value);
        }

        public RelayCommand<int> SelectDeviceConfigurationCommand { get; private set; }
        public RelayCommand<int> DeleteDeviceConfigurationCommand { get; private set; }
        public RelayCommand<int> SetDeviceCurrentConfigurationCommand { get; private set; }
        public RelayCommand AddDeviceConfigurationCommand { get; private set; }

        
        public Alert AlertControl
        {
            get => alertControl;
            set => Set(ref alertControl, value);
        }
        

        public bool IsBezelSettingInLiveMode
        {
            get => isBezelSettingInLiveMode;
            set => Set(ref isBezelSettingInLiveMode, value);
        }

        
        public DeviceStatus DeviceStatus
        {
            get => deviceStatus;
            set => Set(ref deviceStatus, value);
        }

        
        /// <summary>
        /// True only when the bezel is not in live mode and DeviceStatus is Ready; UpdateBezelMode
        /// and UpdateDeviceStatus both recompute it from these two values, so either message can
        /// change it.
        /// </summary>
        public bool IsDeviceConfigTabItemHitTestVisible
        {
            get => isDeviceConfigTabItemHitTestVisible;
            set => Set(ref isDeviceConfigTabItemHitTestVisible, value);
        }

        /// <summary>
        /// Starts as true, so the tab accepts input until the first bezel mode or device status
        /// message arrives.
        /// </summary>
        bool isDeviceConfigTabItemHitTestVisible = true;

        /// <summary>
        /// Initializes a new instance of the DeviceMenuModel class.
        /// </summary>
        /// <param name="dataService"></param>
        /// <param name="dialogService"></param>
        public DeviceMenuModel(IWallDesignService dataService, IInternalDialogService dialogService)
        {
            this.Log().Debug($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // Both services must be stored before GetActiveDevice runs below, since it calls
            // dataService.
            this.dataService = dataService;
            this.dialogService = dialogService;

            // get currently ActiveDevce fromService (initalization)
            GetActiveDevice();
            AlertControl = new Alert();
            // Initial width of 100 for the configuration list; nothing else in this class changes
            // it.
            DeviceConfigurationtWidth = 100;

            // The int passed to the generic commands is the id of the target device configuration.
            SelectDeviceConfigurationCommand = new RelayCommand<int>(SelectDeviceConfiguration);
            DeleteDeviceConfigurationCommand = new RelayCommand<int>(DeleteDeviceConfiguration);
            AddDeviceConfigurationCommand = new RelayCommand(AddDeviceConfiguration);
            SetDeviceCurrentConfigurationCommand = new RelayCommand<int>(SetDeviceCurrentConfiguration);
            
            // MvvmLight delivers a sent message to every registered recipient, including the
            // sender, so the UpdateActiveDeviceMessage this class broadcasts also triggers
            // UpdateActiveDevice and a reload here.
            Messenger.Default.Register<UpdateActiveDesignMessage>(this, UpdateActiveDesign);
            Messenger.Default.Register<UpdateActiveBackgroundMediaMessage>(this, UpdateActiveBackgroundMedia);
            Messenger.Default.Register<UpdateActiveDeviceMessage>(this, UpdateActiveDevice);
            Messenger.Default.Register<UpdateBezelModeMessage>(this, UpdateBezelMode);
            Messenger.Default.Register<UpdateDeviceStatusMessage>(this, UpdateDeviceStatus);

            this.Log().Debug($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        private void GetActiveDevice()
        {
            // Asks the service for the active device and configuration id through a callback; on
            // error the callback returns early and the previously loaded device, id and
            // configuration stay unchanged.
            dataService.GetActiveDeviceConfig( 
                (device, deviceConfiguration, error) =>
                {
                    if (error != null)
                    {
                        return;
                    }

                    ActiveDevice = device;
                    ActiveDeviceConfigurationId = deviceConfiguration;

                    if (ActiveDevice != null)
                    {
                        // Assigns the backing field, not the property, so no PropertyChanged is
                        // raised for ActiveDeviceConfiguration; when the device is null the
                        // previous configuration object is kept.
                        activeDeviceConfiguration = ActiveDevice.GetDeviceConfig(deviceConfiguration);
                    }
                    
                });
        }

        private void UpdateStatusBars()
        {
            // HACK!!! (undefined Behavior) no idea, why StatüsBar not updated on Configuration Chnage...
            ViewModelLocator viewModelLocator = new ViewModelLocator();
            // Creates a new ViewModelLocator and runs DeviceWallPanel's UpdateStatusBarsCommand
            // through it twice with a null parameter.
            viewModelLocator.DeviceWallPanel.UpdateStatusBarsCommand.Execute(null); // see DeviceWallPanel.UpdateStatusBars()
            viewModelLocator.DeviceWallPanel.UpdateStatusBarsCommand.Execute(null); // see DeviceWallPanel.UpdateStatusBars()

        }

        private void SelectDeviceConfiguration(int parameter)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // Without an active device there is no device id to pass to the service, so the
            // command does nothing.
            if (ActiveDevice == null)
            {
                return;
            }

            Views.Utils.ShowApplicationWaitCursorUntilIdle();

            // The order matters: the service switches the configuration first, and only then is
            // the change broadcast and the new active configuration read back from the service.
            dataService.SelectDeviceConfiguration(ActiveDevice.Id, parameter);
            
            Messenger.Default.Send(new UpdateActiveDeviceMessage(ActiveDevice.Id, DeviceChangeFlags.DEVICE_CONFIGURATION_SELECTION_CHANGED));

            DeviceConfig activeDeviceConfig = dataService.GetActiveDeviceConfig();
            if (activeDeviceConfig != null)
            {
                // After the switch, the output selection moves to the first enabled output of the
                // new configuration; if the service returns no active configuration, no output
                // message is sent.
                int firstEnabledOutputId = activeDeviceConfig.GetFirstEnabledOutputId();
                Messenger.Default.Send(new UpdateSelectedOutputMessage(firstEnabledOutputId, OutputChangeFlags.OUTPUT_SELECTION_CHANGED));                
            }

            UpdateStatusBars(); // HACK!!! (undefined Behavior)

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        private void DeleteDeviceConfiguration(int parameter)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            if (ActiveDevice == null)
            {
                this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                //Silently and return
                return;
            }

            // A device must keep at least one configuration; deleting the last one shows an error
            // dialog and leaves the list untouched.
            if (ActiveDevice.DeviceConfigList.Count == 1)
            {
                // warning
                dialogService.ShowMessage((string)Application.Current.Resources["RsErrorOnDeleteLastDeviceConfigurationMessage"], (string)Application.Current.Resources["RsErrorOnDeleteLastDeviceConfigurationTitle"]);
                this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                return;
            }

            //Reset active DeviceConfigurationId mannually to avoid visual artifact at ListView
            if (ActiveDeviceConfigurationId == parameter)
            {
                // This reset takes effect before the confirmation dialog, so it remains even if
                // the user answers No.
                ActiveDeviceConfigurationId = -1;
                activeDeviceConfiguration = null;
            }
            
            
            // confirm and then delete device
            dialogService.ShowMessage((string)Application.Current.Resources["RsDeleteDeviceConfirmation"], (string)Application.Current.Resources["RsConfirmationTitle"], (string)Application.Current.Resources["RsConfirmationYes"], (string)Application.Current.Resources["RsConfirmationNo"],
                delegate (bool confirmed)
                {
                    // Only a Yes answer deletes the configuration; the broadcast that follows
                    // reloads every listener, and the output selection is cleared with -1 and
                    // UNDEFINED rather than moved to another output.
                    if (confirmed)
                    {
                        Views.Utils.ShowApplicationWaitCursorUntilIdle();

                        dataService.DeleteDeviceConfiguration(ActiveDevice, parameter);

                        Messenger.Default.Send(new UpdateActiveDeviceMessage(ActiveDevice.Id, DeviceChangeFlags.DEVICE_CONFIGURATION_DELETED));
                        Messenger.Default.Send(new UpdateSelectedOutputMessage(-1, OutputChangeFlags.UNDEFINED));

                    }
                });

            // Called after ShowMessage returns, whether or not the user confirmed the deletion.
            UpdateStatusBars(); // HACK!!! (undefined Behavior)

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }
        
        private void AddDeviceConfiguration()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // Adding is refused while the bezel is in live mode, in addition to the missing-device
            // case.
            if (ActiveDevice == null || IsBezelSettingInLiveMode == true)
            {
                return;
            }

            Views.Utils.ShowApplicationWaitCursorUntilIdle();

            // The service creates the configuration for the device; the service call that follows
            // reads back the active configuration, which supplies the output to select.
            dataService.AddDeviceConfiguration(ActiveDevice);

            Messenger.Default.Send(new UpdateActiveDeviceMessage(ActiveDevice.Id, DeviceChangeFlags.DEVICE_CONFIGURATION_ADDED));

            DeviceConfig activeDeviceConfig = dataService.GetActiveDeviceConfig();
            if (activeDeviceConfig != null)
            {
                int firstEnabledOutputId = activeDeviceConfig.GetFirstEnabledOutputId();
                Messenger.Default.Send(new UpdateSelectedOutputMessage(firstEnabledOutputId, OutputChangeFlags.OUTPUT_SELECTION_CHANGED));
            }

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        /// Marks a configuration as the device's current one and then reselects its first enabled
        /// output, following the same broadcast pattern as SelectDeviceConfiguration but without
        /// the wait cursor or status bar refresh.
        /// </summary>
        private void SetDeviceCurrentConfiguration(int parameter)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            if (ActiveDevice == null)
            {
                this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                return;
            }

            // Handled with a different service call and change flag
            // (DEVICE_CURRENT_CONFIGURATION_SELECTION_CHANGED) than SelectDeviceConfiguration, so
            // listeners can tell the two cases apart.
            dataService.SetDeviceCurrentConfiguration(ActiveDevice.Id, parameter);
            Messenger.Default.Send(new UpdateActiveDeviceMessage(ActiveDevice.Id, DeviceChangeFlags.DEVICE_CURRENT_CONFIGURATION_SELECTION_CHANGED));

            DeviceConfig activeDeviceConfig = dataService.GetActiveDeviceConfig();
            if (activeDeviceConfig != null)
            {
                int firstEnabledOutputId = activeDeviceConfig.GetFirstEnabledOutputId();
                Messenger.Default.Send(new UpdateSelectedOutputMessage(firstEnabledOutputId, OutputChangeFlags.OUTPUT_SELECTION_CHANGED));
            }

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        private void UpdateActiveDesign(UpdateActiveDesignMessage message)
        {
            // update WallDesign
            ActiveDesign = dataService.GetActiveDesign();
            // A design change can change the active device, so the device and its configuration
            // are reloaded after the design.
            GetActiveDevice();
        }

        private void UpdateActiveBackgroundMedia(UpdateActiveBackgroundMediaMessage message)
        {
            // Only these four media changes reload the design; any other flag leaves ActiveDesign
            // as it is.
            if (message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_ADDED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_DELETED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_SELECTION_CHANGED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_RENAMED)
            {
                // update WallDesign
                ActiveDesign = dataService.GetActiveDesign();
            }

        }

        private void UpdateActiveDevice(UpdateActiveDeviceMessage message)
        {
            // Reloads the device for every UpdateActiveDeviceMessage regardless of its id or
            // flags, including the ones this class sends itself.
            GetActiveDevice();
        }

        private void UpdateBezelMode(UpdateBezelModeMessage message)
        {
            // IsBezelSettingInLiveMode must be updated first, because the next line reads it to
            // compute hit-test visibility; it also makes AddDeviceConfiguration do nothing while
            // live mode is on.
            IsBezelSettingInLiveMode = message.IsBezelInLiveMode;
            IsDeviceConfigTabItemHitTestVisible = !IsBezelSettingInLiveMode && DeviceStatus == DeviceStatus.Ready;
        }

        private void UpdateDeviceStatus(UpdateDeviceStatusMessage message)
        {
            // For example, a status other than Ready disables the tab even when live mode is off,
            // and setting Ready enables it again only if live mode is still off.
            DeviceStatus = message.NewDeviceStatus;
            IsDeviceConfigTabItemHitTestVisible = !IsBezelSettingInLiveMode && DeviceStatus == DeviceStatus.Ready;
        }
    }
}
