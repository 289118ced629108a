namespace RaldaZa.ViewModel
{
    using QH2GOLogger;
    using RaldaZa.Messages;
    using RaldaZa.Model;
    using SelraVio;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// View model of the device management tab. Commands act on SelectedDeviceInfo through the
    /// network devices service, and results are reported through AlertControl.
    /// </summary>
    public class DeviceManagementModel : ViewModelBase, IDeviceManagementModel
    {
        #region Properties

        /// <summary>
        /// Local instance of the network device service
        /// </summary>
        private readonly INetworkDevicesService networkDevicesService;
        private DeviceInfo selectedDeviceInfo;
        private Alert alertControl;
        private ObservableCollection<DeviceInfo> observableDevicesInfo;
        private IMessenger localMessenger;

        /// <summary>
        /// The selected network device info (if any)
        /// </summary>
        public DeviceInfo SelectedDeviceInfo
        {
            get
            {
                return selectedDeviceInfo;
            }

            set
            {
                Set(ref selectedDeviceInfo, value);
            }
        }

        /// <summary>
        /// Alert control info to show in the UI
        /// </summary>
        public Alert AlertControl
        {
            get
            {
                return alertControl;
            }

            set
            {
                Set(ref alertControl, value);
            }
        }

        /// <summary>
        /// The observable device info structure
        /// The properties of the device info structure is synchronized with the XAML element
        /// </summary>
        public ObservableCollection<DeviceInfo> ObservableDevicesInfo
        {
            get
            {
                return observableDevicesInfo;
            }

            set
            {
                Set(ref observableDevicesInfo, value);
            }
        }

        /// <summary>
        /// Relay command to send the help text
        /// </summary>
        public RelayCommand SendHelpMessageCommand { get; private set; }

        /// <summary>
        /// Relay command to start locate a selected device in the UI
        /// </summary>
        public RelayCommand StartLocateSelectedDeviceCommand { get; private set; }

        /// <summary>
        /// Relay command to stop locate a selected device in the UI
        /// </summary>
        public RelayCommand StopLocateSelectedDeviceCommand { get; private set; }

        /// <summary>
        /// Relay command to lock device buttons of a selected device in the UI
        /// </summary>
        public RelayCommand LockSelectedDeviceButtonsCommand { get; private set; }

        /// <summary>
        /// Relay command to unlock device buttons of a selected device in the UI
        /// </summary>
        public RelayCommand UnlockSelectedDeviceButtonsCommand { get; private set; }

        /// <summary>
        /// Relay command to apply the selected input port from the context menu on a device in the UI
        /// </summary>
        public RelayCommand<InputSourceItem> ApplySelectedDeviceInputSourceCommand { get; private set; }

        /// <summary>
        /// Relay command to show display info of a selected device in the UI
        /// </summary>
        public RelayCommand DeviceShowDisplayInfoCommand { get; private set; }

        /// <summary>
        /// Relay command to hide display info of a selected device in the UI
        /// </summary>
        public RelayCommand DeviceHideDisplayInfoCommand { get; private set; }

        /// <summary>
        /// Relay command to refresh the device informations of the selected device of the device management tab in the UI
        /// </summary>
        public RelayCommand RefreshDeviceInfoCommand { get; private set; }

        /// <summary>
        /// Relay command to select device info from the device list of device management tab
        /// </summary>
        public RelayCommand<string> SelectDeviceInfoCommand { get; private set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the DeviceManagementModel class.
        /// </summary>
        /// <param name="networkDevicesService">Network device service</param>
        /// <param name="msgr">Messenger</param>
        public DeviceManagementModel(INetworkDevicesService networkDevicesService, IMessenger msgr)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Entered");
            this.networkDevicesService = networkDevicesService;
            AlertControl = new Alert();
            ObservableDevicesInfo = new ObservableCollection<DeviceInfo>();
            SendHelpMessageCommand = new RelayCommand(SendHelpMessage);
            // The commands discard the returned Task. Failures inside it surface only as alerts,
            // because each task catches every exception.
            StartLocateSelectedDeviceCommand = new RelayCommand(() => StartLocateSelectedDevice());
            StopLocateSelectedDeviceCommand = new RelayCommand(() => StopLocateSelectedDevice());
            LockSelectedDeviceButtonsCommand = new RelayCommand(() => LockSelectedDeviceButtons());
            UnlockSelectedDeviceButtonsCommand = new RelayCommand(() => UnlockSelectedDeviceButtons());
            ApplySelectedDeviceInputSourceCommand = new RelayCommand<InputSourceItem>(ApplySelectedDeviceInputSource);
            DeviceShowDisplayInfoCommand = new RelayCommand(DeviceShowDisplayInfo);
            DeviceHideDisplayInfoCommand = new RelayCommand(DeviceHideDisplayInfo);
            RefreshDeviceInfoCommand = new RelayCommand(RefreshDeviceInformation);
            SelectDeviceInfoCommand = new RelayCommand<string>(SelectDeviceInfo);
            localMessenger = msgr;

            localMessenger.Register<UpdateNetworkDevicesMessage>(this, UpdateNetworkDevices);
            localMessenger.Register<UpdateSelectedDeviceInfoMessage>(this, UpdateSelectedDeviceInfo);
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
        }
        #endregion

        #region Locate and Button Lock Device

        /// <summary>
        /// Start locate the selected device in the UI
        /// </summary>
        /// <returns>Task</returns>
        public Task StartLocateSelectedDevice()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Entered");
            // The service call runs on a thread-pool thread. SelectedDeviceInfo is read when the
            // task runs, not when the command fires, so a selection change in between targets the
            // newly selected device.
            return Task.Run(() =>
            {
                try
                {
                    bool ret = networkDevicesService.StartLocateDevice(SelectedDeviceInfo.SerialNumber);

                    if (ret == false)
                    {
                        AlertControl.ShowErrorAlert(string.Format(Application.Current.Resources["RsErrorUnableToStartLocateDevice"] as string, SelectedDeviceInfo.SerialNumber), 2);
                        this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
                        return;
                    }

                    // The flag changes only after the service reports success. A false return or
                    // an exception leaves it as it was.
                    SelectedDeviceInfo.IsLocateStarted = true;
                    AlertControl.ShowSuccessAlert(string.Format(Application.Current.Resources["RsInformationLocateDeviceStarted"] as string, SelectedDeviceInfo.SerialNumber), 2);
                }
                catch (Exception)
                {
                    AlertControl.ShowErrorAlert(string.Format(Application.Current.Resources["RsErrorUnableToStartLocateDevice"] as string, SelectedDeviceInfo.SerialNumber), 2);
                }

                this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
            });
        }

        /// <summary>
        /// Stop locate the selected device in the UI
        /// </summary>
        /// <returns>Task</returns>
        public Task StopLocateSelectedDevice()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Entered");
            return Task.Run(() =>
            {
                try
                {
                    bool ret = networkDevicesService.StopLocateDevice(SelectedDeviceInfo.SerialNumber);

                    if (ret == false)
                    {
                        AlertControl.ShowErrorAlert(string.Format(Application.Current.Resources["RsErrorUnableToStopLocateDevice"] as string, SelectedDeviceInfo.SerialNumber), 2);
                        this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
                        return;
                    }

                    // Cleared only on success, mirroring the start command.
                    SelectedDeviceInfo.IsLocateStarted = false;
                    AlertControl.ShowSuccessAlert(string.Format(Application.Current.Resources["RsInformationLocateDeviceStopped"] as string, SelectedDeviceInfo.SerialNumber), 2);
                }
                catch (Exception)
                {
                    AlertControl.ShowErrorAlert(string.Format(Application.Current.Resources["RsErrorUnableToStopLocateDevice"] as string, SelectedDeviceInfo.SerialNumber), 2);
                }

                this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
            });
        }

        /// <summary>
        /// Lock the buttons on the display device of the selected network device
        /// </summary>
        /// <returns>Task</returns>
        public Task LockSelectedDeviceButtons()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Entered");
            return Task.Run(() =>
            {
                try
                {
                    bool ret = networkDevicesService.LockDeviceButtons(SelectedDeviceInfo.SerialNumber);

                    if (ret == false)
                    {
                        AlertControl.ShowErrorAlert(string.Format(Application.Current.Resources["RsErrorUnableToLockDeviceButtons"] as string, SelectedDeviceInfo.SerialNumber), 2);
                        this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
                        return;
                    }

                    // Set only when the service confirms the lock.
                    SelectedDeviceInfo.AreButtonsLocked = true;
                    AlertControl.ShowSuccessAlert(string.Format(Application.Current.Resources["RsInformationDeviceButtonsLocked"] as string, SelectedDeviceInfo.SerialNumber), 2);
                }
                catch (Exception)
                {
                    AlertControl.ShowErrorAlert(string.Format(Application.Current.Resources["RsErrorUnableToLockDeviceButtons"] as string, SelectedDeviceInfo.SerialNumber), 2);
                }

                this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
            });
        }

        /// <summary>
        /// Unlock the buttons on the display device of the selected network device
        /// </summary>
        /// <returns>Task</returns>
        public Task UnlockSelectedDeviceButtons()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Entered");
            return Task.Run(() =>
            {
                try
                {
                    bool ret = networkDevicesService.UnlockDeviceButtons(SelectedDeviceInfo.SerialNumber);

                    if (ret == false)
                    {
                        AlertControl.ShowErrorAlert(string.Format(Application.Current.Resources["RsErrorUnableToUnlockDeviceButtons"] as string, SelectedDeviceInfo.SerialNumber), 2);
                        this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
                        return;
                    }

                    // Cleared only when the service confirms the unlock.
                    SelectedDeviceInfo.AreButtonsLocked = false;
                    AlertControl.ShowSuccessAlert(string.Format(Application.Current.Resources["RsInformationDeviceButtonsUnlocked"] as string, SelectedDeviceInfo.SerialNumber), 2);
                }
                catch (Exception)
                {
                    AlertControl.ShowErrorAlert(string.Format(Application.Current.Resources["RsErrorUnableToUnlockDeviceButtons"] as string, SelectedDeviceInfo.SerialNumber), 2);
                }

                this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
            });
        }

        /// <summary>
        /// Apply input source to a network device
        /// </summary>
        /// <param name="source">The input source to change to</param>
        public void ApplySelectedDeviceInputSource(InputSourceItem source)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Entered");
            // Unlike locate and lock, this runs synchronously on the caller's thread.
            if (SelectedDeviceInfo == null || source == null)
            {
                return;
            }

            if (networkDevicesService.SetDeviceCurrentInputSources(SelectedDeviceInfo.SerialNumber, source) == false)
            {
                AlertControl.ShowErrorAlert(Application.Current.Resources["RsApplyInputSourceError"] as string, 2);
                return;
            }

            SelectedDeviceInfo.InputSourcesInfo.CurrentSource = source;
            // After switching input, the display info is treated as hidden.
            SelectedDeviceInfo.IsDisplayInfoShowing = false;

            AlertControl.ShowSuccessAlert(Application.Current.Resources["RsApplyInputSourceSuccess"] as string, 2);
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
        }

        /// <summary>
        /// Show information on the display device when a network device is selected
        /// </summary>
        public void DeviceShowDisplayInfo()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Entered");
            // Does nothing while IsDisplayInfoShowing is null, so only a known state is toggled.
            if (SelectedDeviceInfo == null || SelectedDeviceInfo.IsDisplayInfoShowing == null)
            {
                return;
            }

            if (networkDevicesService.DeviceShowDisplayInfo(SelectedDeviceInfo.SerialNumber) == false)
            {
                AlertControl.ShowErrorAlert(Application.Current.Resources["RsShowDisplayInfoError"] as string, 2);
                return;
            }

            SelectedDeviceInfo.IsDisplayInfoShowing = true;
            AlertControl.ShowSuccessAlert(Application.Current.Resources["RsShowDisplayInfoSuccess"] as string, 2);
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
        }

        /// <summary>
        /// Hide information from the display device when a network device is selected
        /// </summary>
        public void DeviceHideDisplayInfo()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Entered");
            // Same null rule as showing, so a null state is never changed by either command.
            if (SelectedDeviceInfo == null || SelectedDeviceInfo.IsDisplayInfoShowing == null)
            {
                return;
            }

            if (networkDevicesService.DeviceHideDisplayInfo(SelectedDeviceInfo.SerialNumber) == false)
            {
                AlertControl.ShowErrorAlert(Application.Current.Resources["RsHideDisplayInfoError"] as string, 2);
                return;
            }

            SelectedDeviceInfo.IsDisplayInfoShowing = false;
            AlertControl.ShowSuccessAlert(Application.Current.Resources["RsHideDisplayInfoSuccess"] as string, 2);
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
        }

        /// <summary>
        /// Refresh the device information of the selected device of the device management tab
        /// </summary>
        public void RefreshDeviceInformation()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Entered");
            if (SelectedDeviceInfo == null)
            {
                return;
            }

            string serialNumber = SelectedDeviceInfo.SerialNumber;
            DeviceInfo info = networkDevicesService.GetDeviceInformation(serialNumber);

            // Sent before info is checked, so the list is reloaded even when the refresh fails.
            // The reload also reassigns SelectedDeviceInfo.
            localMessenger.Send(new UpdateNetworkDevicesMessage());

            if (info == null)
            {
                AlertControl.ShowErrorAlert(Application.Current.Resources["RsRefreshDeviceInformationError"] as string, 2);
                return;
            }

            // Note: The local variable SelectedDeviceInfo will be updated when localMessenger.Send(new UpdateNetworkDevicesMessage()) gets called.
            AlertControl.ShowSuccessAlert(Application.Current.Resources["RsRefreshDeviceInformationSuccess"] as string, 2);
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
        }

        /// <summary>
        /// Change the selected device info in the service structure
        /// </summary>
        /// <param name="newSerialNumber">Serial number of the device info to be selected</param>
        public void SelectDeviceInfo(string newSerialNumber)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Entered");
            string serialNumber = networkDevicesService.GetSelectedDeviceInfoSerialNumber();

            // selected device info is unchanged
            if (serialNumber != null && serialNumber.Equals(newSerialNumber))
            {
                return;
            }

            // selected device info has changed
            networkDevicesService.SelectDeviceInfo(newSerialNumber);


            // This instance handles the message too and moves the IsSelected flag to the new item.
            localMessenger.Send(new UpdateSelectedDeviceInfoMessage(newSerialNumber, DeviceInfoChangeFlags.DEVICE_INFO_SELECTION_CHANGED));
            this.Log().Info($"{Utils.GetCurrentMethodName() } - Exited");
        }

        #endregion

        #region Private

        /// <summary>
        /// Update the network devices ObservableCollecion structure when the UpdateNetworkDevicesMessage message is triggered
        /// </summary>
        /// <param name="message">Whether to update network devices</param>
        private void UpdateNetworkDevices(UpdateNetworkDevicesMessage message)
        {
            GetNetworkDevices();
        }

        private void UpdateSelectedDeviceInfo(UpdateSelectedDeviceInfoMessage message)
        {
            if (message.DeviceInfoChangeFlags == DeviceInfoChangeFlags.DEVICE_INFO_SELECTION_CHANGED)
            {
                // All flags are cleared first so that at most one item stays selected.
                ResetMultiSelectedDeviceInfo();

                SelectedDeviceInfo = ObservableDevicesInfo.FirstOrDefault(info => info.SerialNumber.Equals(networkDevicesService.GetSelectedDeviceInfoSerialNumber()));

                if (SelectedDeviceInfo != null)
                {
                    SelectedDeviceInfo.IsSelected = true;
                }
            }

            // Locate and lock states are copied from the service's selected info, and they require
            // SelectedDeviceInfo to be set.
            if (message.DeviceInfoChangeFlags == DeviceInfoChangeFlags.DEVICE_INFO_LOCATE_STATUS_CHANGED)
            {
                SelectedDeviceInfo.IsLocateStarted = networkDevicesService.GetSelectedDeviceInfo().IsLocateStarted;
            }

            if (message.DeviceInfoChangeFlags == DeviceInfoChangeFlags.DEVICE_INFO_LOCK_STATUS_CHANGED)
            {
                SelectedDeviceInfo.AreButtonsLocked = networkDevicesService.GetSelectedDeviceInfo().AreButtonsLocked;
            }
        }

        private void ResetMultiSelectedDeviceInfo()
        {
            foreach (DeviceInfo deviceInfo in ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected == true))
            {
                deviceInfo.IsSelected = false;
            }
        }

        private void SendHelpMessage()
        {
            localMessenger.Send(new ShowHelpMessage("DeviceManagementTab"));
        }

        private void GetNetworkDevices()
        {
            // The refresh runs on the calling thread. Only the collection update is marshalled,
            // because a bound ObservableCollection must be changed on the dispatcher thread.
            networkDevicesService.RefreshNetworkDevices();

            // update the device from the current network
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                networkDevicesService.LoadDevices(ObservableDevicesInfo);
                // The selection is recovered from the IsSelected flags after the service reloads
                // the items.
                SelectedDeviceInfo = ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected).FirstOrDefault();
            }));
        }

        /// <summary>
        /// Typical logger object
        /// </summary>
        private static ILogger log = LogManager.GetLoggerByName("PowerwallUILog.log");
        #endregion
    }

    /// <summary>
    /// A struct containing a virtual device's id and name.
    /// </summary>
    public struct VirtualDeviceIdAndName
    {
        /// <summary>
        /// The Id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// A Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Constructor to set both parameters.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        public VirtualDeviceIdAndName(string id, string name)
        {
            this.Id = id;
            this.Name = name;
        }
    }
}
