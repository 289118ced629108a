/*
 * Backs the output settings panel: its bound properties and RelayCommands edit the output and
 * monitor configs of the active device's selected DeviceConfig, and its messenger handlers refresh
 * the displayed copies. Most commands read the device from dataService, change the entry at
 * SelectedOutput, save it with UpdateDevice and send an Update*Message. This same object receives
 * that message and uses it to re-clone OutputConfigs and MonitorArrangement. Bezel live mode locks
 * the physical device's buttons, sends edited bezels through SetBezel and restores the device's
 * configuration when it ends. Output timing settings are added, renamed, edited and deleted
 * through settingsService.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using QH2GOLogger;
using RaldaZa.Messages;
using RaldaZa.Messages.OutputManagement;
using RaldaZa.Model;
using RaldaZa.Views;
using RaldaZa.Views.UISettings;
using SelraVio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// All logic and data for the Settings view are in this class.
    /// </summary>
    public class OutputSettingsModel: ViewModelBase, IOutputSettingsModel
    {
        private static ILogger log = LogManager.GetLoggerByName("PowerwallUILog.log");

        /// <summary>
        /// Instance of the service to use in this instance. Injected by ViewModelLocator
        /// </summary>
        private readonly IWallDesignService dataService;

        /// <summary>
        /// Instance of the device service to use in this instance. Injected by ViewModelLocator.
        /// </summary>
        private readonly INetworkDevicesService networkDeviceService;

        /// <summary>
        /// Instance of the dialog service to use in this instance. Injected by ViewModelLocator
        /// </summary>
        private readonly IInternalDialogService dialogService;

        /// <summary>
        /// Instance of the settings service to use in this instance. Injected by ViewModelLocator
        /// </summary>
        private readonly ISettingsService settingsService;

        /// <summary>
        /// Last active device internal ID.
        /// </summary>
        private String activeDeviceId;

        /// <summary>
        /// Last active physical device internal ID
        /// </summary>
        private String activePhysicalDeviceId;

        /// <summary>
        /// Physical device paired with activeDeviceId through deviceAssociation. It becomes empty
        /// when there is no association or on a design switch, and null when the map has no entry
        /// for the active device. Live-mode entry refuses to start when it is null, and the button
        /// lock and unlock calls pass it to networkDeviceService.
        /// </summary>
        public String ActivePhysicalDeviceId
        {
            get { return activePhysicalDeviceId; }
            set { Set(ref activePhysicalDeviceId, value); }
        }

        /// <summary>
        /// Unit used to round monitor positions in SetSourceRectangle. It starts in centimeters,
        /// but UpdatePreferencesSettings, which runs first in the constructor, overwrites it from
        /// the user preferences.
        /// </summary>
        private UnitMeasurement physicalViewUnitMeasurement = UnitMeasurement.Centimeter;

        public UnitMeasurement PhysicalViewUnitMeasurement
        {
            get { return physicalViewUnitMeasurement; }
            set { Set(ref physicalViewUnitMeasurement, value); }
        }

        /// <summary>
        /// Each of the four expander states starts collapsed. It is replaced by the saved default
        /// state only when UpdatePreferencesSettings runs with its flag set, as the constructor
        /// does.
        /// </summary>
        private ExpanderState outputSourceRectExpanderState = ExpanderState.Collapsed;
        public ExpanderState OutputSourceRectExpanderState
        {
            get { return outputSourceRectExpanderState; }
            set { Set(ref outputSourceRectExpanderState, value); }
        }

        private ExpanderState outputBezelManagementExpanderState = ExpanderState.Collapsed;
        public ExpanderState OutputBezelManagementExpanderState
        {
            get { return outputBezelManagementExpanderState; }
            set { Set(ref outputBezelManagementExpanderState, value); }
        }

        private ExpanderState outputMonitorManagementExpanderState = ExpanderState.Collapsed;
        public ExpanderState OutputMonitorManagementExpanderState
        {
            get { return outputMonitorManagementExpanderState; }
            set { Set(ref outputMonitorManagementExpanderState, value); }
        }

        private ExpanderState outputAudioSettingsExpanderState = ExpanderState.Collapsed;
        public ExpanderState OutputAudioSettingsExpanderState
        {
            get { return outputAudioSettingsExpanderState; }
            set { Set(ref outputAudioSettingsExpanderState, value); }
        }

        /// <summary>
        /// Index of the output being edited; every per-output command uses it to index both the
        /// selected DeviceConfig's OutputConfigList and OutputConfigs. UpdateSelectedOutput sets it
        /// from selection messages and maps a negative index to 0.
        /// </summary>
        private int selectedOutput;
        public int SelectedOutput
        {
            get { return selectedOutput; }
            set { Set(ref selectedOutput, value); }
        }

        /// <summary>
        /// True while bezel live mode is on. SetBezel does nothing unless it is set, and
        /// StopBezelLiveMode checks it before leaving. SetSourceAdjustmentLiveMode announces each
        /// change with UpdateBezelModeMessage.
        /// </summary>
        private bool isBezelSettingInLiveMode = false;
        public bool IsBezelSettingInLiveMode
        {
            get { return isBezelSettingInLiveMode; }
            set { Set(ref isBezelSettingInLiveMode, value); }
        }

        /// <summary>
        /// Builds a fresh list of every AdjustmentMode value on each read, for binding to a
        /// selector.
        /// </summary>
        public List<AdjustmentMode> AdjustmentModeValues => Enum.GetValues(typeof(AdjustmentMode)).Cast<AdjustmentMode>().ToList();

        /// <summary>
        /// Output timing settings loaded from settingsService. UpdateOutputSettingsList reloads
        /// them after each add, rename, edit or delete message.
        /// </summary>
        public ObservableCollection<OutputSetting> outputDetailTimings;
        public ObservableCollection<OutputSetting> OutputDetailTimings
        {
            get { return outputDetailTimings; }
            set { Set(ref outputDetailTimings, value); }
        }

        private List<string> outputDetailTimingsNames;
        public List<string> OutputDetailTimingsNames
        {
            get { return outputDetailTimingsNames; }
            set { Set(ref outputDetailTimingsNames, value); }
        }

        /// <summary>
        /// Monitor models offered for selection. UpdateMonitorDBList replaces it together with
        /// MonitorManufacturerDB, so both come from the same read of settingsService.
        /// </summary>
        private ObservableCollection<MonitorInfo> monitorDB;
        public ObservableCollection<MonitorInfo> MonitorDB
        {
            get { return monitorDB; }
            set { Set(ref monitorDB, value); }
        }

        /// <summary>
        /// Distinct manufacturer names taken from MonitorDB in first-seen order; models from makers
        /// A, B, A give the list A, B.
        /// </summary>
        private ObservableCollection<String> monitorManufacturerDB;
        public ObservableCollection<String> MonitorManufacturerDB
        {
            get { return monitorManufacturerDB; }
            set { Set(ref monitorManufacturerDB, value); }
        }

        public RelayCommand SendHelpMessageCommand { get; private set; }

        public RelayCommand<String> OutputTabChangedCommand { get; private set; }

        /// <summary>
        /// The last active device config before entering Bezel live mode.
        /// </summary>
        private DeviceConfig activeDeviceConfigBeforeBezelLiveMode;

        /// <summary>
        /// The list of monitors that are "unlinked" before 
        /// entering bezel Live mode.
        /// </summary>
        private List<bool> wasOutputUnlinkedList;

        /// <summary>
        /// Map from application device ID to physical device ID, taken as-is from the last
        /// UpdateDeviceAssociationMessage. SetBezel looks up activeDeviceId in it and also passes
        /// the whole map to SetPhysicalDeviceConfiguration.
        /// </summary>
        private Dictionary<String, String> deviceAssociation;

        /// <summary>
        /// Button lock status the physical device reported when live mode was entered; it is null
        /// until then. Leaving live mode unlocks the buttons only when this is null or false, so
        /// buttons that were already locked beforehand stay locked.
        /// </summary>
        private bool? isDeviceLockedBeforeLive = null;

        public RelayCommand<bool> SetSourceAdjustmentLiveModeCommand { get; private set; }

        public RelayCommand SetBezelCommand { get; private set; }

        public RelayCommand<Tuple<String, BezelType, AdjustmentMode>> AdjustBezelCommand { get; private set; }

        /// <summary>
        /// Output layout of the selected DeviceConfig, refreshed from the active config by the
        /// update handlers. LoadContext falls back to LANDSCAPE_2X2 when there is no active device.
        /// </summary>
        private OutputLayout monitorArrangement;
        public OutputLayout MonitorArrangement
        {
            get { return monitorArrangement; }
            set { Set(ref monitorArrangement, value); }
        }

        public RelayCommand<OutputLayout> SelectMonitorArrangementCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Clones of the selected DeviceConfig's output configs, in list order, that the view binds
        /// to. The code treats position and OutputConfig.Id as the same index and reads positions 0
        /// to 3 directly, so it needs at least four entries once loaded. AdjustBezel edits only
        /// these copies, and SetBezel sends them to the physical device.
        /// </summary>
        private ObservableCollection<OutputConfig> outputConfigs;
        public ObservableCollection<OutputConfig> OutputConfigs
        {
            get { return outputConfigs; }
            set { Set(ref outputConfigs, value); }
        }

        public RelayCommand<bool> SetSelectedOutputStateCommand
        {
            get;
            private set;
        }

        public RelayCommand<bool> SetSelectedAudioOutputStateCommand
        {
            get;
            private set;
        }

        public RelayCommand<int> SetSelectedAudioOutputDelayCommand
        {
            get;
            private set;
        }

        public RelayCommand<bool> SetPinSourceStateCommand
        {
            get;
            private set;
        }

        public RelayCommand<string> SetDisplayModeCommand
        {
            get;
            private set;
        }

        public RelayCommand<bool> SetForceOutputModeCommand
        {
            get;
            private set;
        }

        public RelayCommand<int> SetOutputRotationCommand
        {
            get;
            private set;
        }

        public RelayCommand<SimpleRectangle> SetSourceRectangleCommand
        {
            get;
            private set;
        }

        public RelayCommand ResetOutputSizeCommand
        {
            get;
            private set;
        }

        public RelayCommand<MonitorInfo> SetOutputMonitorInfoCommand
        {
            get;
            private set;
        }

        public RelayCommand<int> SetMonitorRotationCommand
        {
            get;
            private set;
        }

        public RelayCommand<System.Windows.Point> SetMonitorPositionInMmCommand
        {
            get;
            private set;
        }

        public RelayCommand<OutputSetting> AddOutputSettingCommand
        {
            get;
            private set;
        }

        public RelayCommand<List<OutputSetting>> DeleteOutputSettingCommand
        {
            get;
            private set;
        }

        public RelayCommand<KeyValuePair<String, String>> RenameOutputSettingCommand
        {
            get;
            private set;
        }

        public RelayCommand<KeyValuePair<String, OutputSetting>> EditOutputSettingInfoCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// True when outputs 0 to 3 carry the same MonitorInfo.Id. LoadContext, UpdateMonitorDBList
        /// and the monitor-info branch of UpdateSelectedMonitor recompute it, and LoadContext sets
        /// it false when there is no active device.
        /// </summary>
        private bool areAllMonitorsIdentical;
        public bool AreAllMonitorsIdentical
        {
            get { return areAllMonitorsIdentical; }
            set { Set(ref areAllMonitorsIdentical, value); }
        }

        /// <summary>
        /// Mirrors the last MonitorsGroupedMessage. When it is set, a monitor position change
        /// refreshes all four outputs instead of just the selected one.
        /// </summary>
        private bool areMonitorsGrouped;
        public bool AreMonitorsGrouped
        {
            get { return areMonitorsGrouped; }
            set { Set(ref areMonitorsGrouped, value); }
        }

        /// <summary>
        /// Messenger injected by the constructor. It is used both to send changes and to receive
        /// them, so most commands here trigger one of this class's own handlers.
        /// </summary>
        private IMessenger localMessenger;

        /// <summary>
        /// Initializes a new instance of the OutputSettingsModel class.
        /// </summary>
        public OutputSettingsModel(IWallDesignService dataService, IInternalDialogService dialogService,
            ISettingsService settingsService, INetworkDevicesService networkDeviceService, IMessenger msgr)
        {
            // Preferences are applied first with the flag set, so the saved expander state and
            // unit are in place before any binding. OutputConfigs must exist and the services must
            // be stored before LoadContext, which reads dataService and fills the collection.
            this.Log().Info(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            UpdatePreferencesSettings(true);
            OutputConfigs = new ObservableCollection<OutputConfig>();
            this.dataService = dataService;
            this.dialogService = dialogService;
            this.settingsService = settingsService;
            this.networkDeviceService = networkDeviceService;
            LoadContext();
            // Timing settings and the monitor database are loaded once here; later changes arrive
            // through UpdateOutputSettingsList and UpdateMonitorDBList.
            OutputDetailTimings = new ObservableCollection<OutputSetting>(settingsService.GetOutputDetailTimings());
            OutputDetailTimingsNames = settingsService.GetOutputDetailTimingsNames();
            MonitorDB = new ObservableCollection<MonitorInfo>(settingsService.GetMonitorDB());
            MonitorManufacturerDB = new ObservableCollection<String>(MonitorDB.Select(x => x.Manufacturer).Distinct());

            // Each command wraps one method and is built without a can-execute check, so the null
            // guards live inside the methods themselves.
            SendHelpMessageCommand = new RelayCommand(SendHelpMessage);
            OutputTabChangedCommand = new RelayCommand<String>(OutputTabChanged);

            SetSourceAdjustmentLiveModeCommand = new RelayCommand<bool>(SetSourceAdjustmentLiveMode);
            SetBezelCommand = new RelayCommand(SetBezel);
            AdjustBezelCommand = new RelayCommand<Tuple<String, BezelType, AdjustmentMode>>(AdjustBezel);

            SelectMonitorArrangementCommand = new RelayCommand<OutputLayout>(SelectMonitorArrangement);
            SetSelectedOutputStateCommand = new RelayCommand<bool>(SetSelectedOutputState);
            SetSelectedAudioOutputStateCommand = new RelayCommand<bool>(SetSelectedAudioOutputState);
            SetSelectedAudioOutputDelayCommand = new RelayCommand<int>(SetSelectedAudioOutputDelay);
            SetPinSourceStateCommand = new RelayCommand<bool>(SetPinSourceState);
            SetDisplayModeCommand = new RelayCommand<string>(SetDisplayMode);
            SetForceOutputModeCommand = new RelayCommand<bool>(SetForceOutputMode);
            SetOutputRotationCommand = new RelayCommand<int>(SetOutputRotation);
            SetSourceRectangleCommand = new RelayCommand<SimpleRectangle>(SetSourceRectangle);
            ResetOutputSizeCommand = new RelayCommand(ResetOutputSize);
            SetOutputMonitorInfoCommand = new RelayCommand<MonitorInfo>(SetOutputMonitorInfo);
            SetMonitorRotationCommand = new RelayCommand<int>(SetMonitorRotation);
            SetMonitorPositionInMmCommand = new RelayCommand<System.Windows.Point>(SetMonitorPositionInMm);

            AddOutputSettingCommand = new RelayCommand<OutputSetting>(AddOutputSetting);
            DeleteOutputSettingCommand = new RelayCommand<List<OutputSetting>>(DeleteOutputSettings);
            RenameOutputSettingCommand = new RelayCommand<KeyValuePair<String, String>>(RenameOutputSetting);
            EditOutputSettingInfoCommand = new RelayCommand<KeyValuePair<string, OutputSetting>>(EditOutputSettingInfo);

            // Handlers are registered with this object as recipient, and several of them answer
            // messages this class sends itself. For example, SetSourceRectangle sends
            // OUTPUT_RECTANGLE_CHANGED, and UpdateSelectedOutput then re-clones the changed
            // output.
            localMessenger = msgr;
            localMessenger.Register<UpdateActiveDesignMessage>(this, UpdateActiveDesign);
            localMessenger.Register<UpdateActiveBackgroundMediaMessage>(this, UpdateActiveBackgroundMessage);
            localMessenger.Register<UpdateActiveDeviceMessage>(this, UpdateActiveDevice);
            localMessenger.Register<UpdateSelectedOutputMessage>(this, UpdateSelectedOutput);
            localMessenger.Register<UpdateSelectedMonitorMessage>(this, UpdateSelectedMonitor);
            localMessenger.Register<UpdateDeviceAssociationMessage>(this, UpdateActiveDeviceAssociation);
            localMessenger.Register<UpdatePreferencesSetttingsMessage>(this, UpdatePreferencesSettings);
            localMessenger.Register<SwitchDesignMessage>(this, OnSwitchDesignMessage);
            localMessenger.Register<MainWindowClosingMessage>(this, OnMainnWindowClosingMessage);
            localMessenger.Register<DesignClosingMessage>(this, OnDesignClosingMessage);
            localMessenger.Register<UpdateMonitorDBListMessage>(this, UpdateMonitorDBList);
            localMessenger.Register<MonitorsGroupedMessage>(this, MonitorsGrouped);
            localMessenger.Register<UpdateOutputSettingsListMessage>(this, UpdateOutputSettingsList);
            this.Log().Info(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Sets the selected output audio delay.
        /// </summary>
        /// <param name="audioDelay">The audio delay value in [ms] to set.</param>
        public void SetSelectedAudioOutputDelay(int audioDelay)
        {
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            // Follows the pattern of the other per-output setters. With no active device or no
            // selected config it returns silently; otherwise the value is written onto the model
            // object and saved with UpdateDevice. No message follows, so the clone in
            // OutputConfigs is not refreshed here.
            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            // The delay is stored as given, in milliseconds, on the output at SelectedOutput.
            currentConfig.OutputConfigList[SelectedOutput].AudioDelay = audioDelay;

            dataService.UpdateDevice(device);

            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Sets if the audio is or not enabled for the corresponding output.
        /// </summary>
        /// <param name="isEnabled">If true, audio will be enabled; otherwise is disabled</param>
        public void SetSelectedAudioOutputState(bool isEnabled)
        {
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            // Like the delay setter, this writes the flag straight onto the model and saves it
            // without sending a message.
            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            currentConfig.OutputConfigList[SelectedOutput].Audio = isEnabled;

            dataService.UpdateDevice(device);

            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Sets the live mode for source adjustment.
        /// </summary>
        /// <param name="isLive">If true, the live mode will be enabled; otherwise is disabled</param>
        public void SetSourceAdjustmentLiveMode(bool isLive)
        {
            // Turning live mode off restores the device immediately. Turning it on first asks the
            // user to confirm; the checks, button lock and mode switch all happen inside the
            // dialog callback below.
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));

            //If the user disable a source adjustment, always disables and set the device configuration.
            if (isLive == false)
            {
                // Buttons are unlocked only if live mode did not find them already locked. A null
                // status, which is also the value before live mode was ever entered, unlocks as
                // well.
                if (isDeviceLockedBeforeLive == null || isDeviceLockedBeforeLive == false)
                {
                    networkDeviceService.UnlockDeviceButtons(ActivePhysicalDeviceId);
                }
                IsBezelSettingInLiveMode = false;

                //New popup to notice to the user that they left the Bezel Live Adjustment Mode.
                UserPreferencesHelper userPreferences = UserPreferencesHelper.GetInstance();
                // While the preference is set, the exit notice is shown; when ShowMessage returns
                // true the preference is cleared, so later exits skip the notice.
                if (userPreferences.GetLiveModeOffShowThisPopupAgain())
                {
                    var msgConfirmed = dialogService.ShowMessage((String)Application.Current.Resources["RsUserLeftLiveModePopup"],
                    (String)Application.Current.Resources["RsUserLeftLiveModeTitle"], true);

                    if (msgConfirmed == true)
                    {
                        userPreferences.SetLiveModeOffShowThisPopupAgain(false);
                    }
                }

                RaldaZa.Views.Utils.ShowApplicationWaitCursorUntilIdle();

                // Reads the configuration back from the physical device under the active config's
                // name, passing the unlinked flags that were recorded when live mode was entered.
                String deviceConfigName = dataService.GetActiveDeviceConfig().Name;
                DeviceConfig deviceConfigBeforeLive = dataService.GetPhysicalDeviceConfiguration(activeDeviceId,
                     ActivePhysicalDeviceId, deviceConfigName, wasOutputUnlinkedList);
                dataService.GetActiveDeviceConfig();

                // A null result leaves the stored device and OutputConfigs untouched, though the
                // mode message below is still sent. Otherwise the DeviceConfig whose Id matches
                // the active config ID is replaced in place and saved, and each returned output is
                // cloned back into OutputConfigs.
                if (deviceConfigBeforeLive != null)
                {
                    Device device = dataService.GetActiveDevice();
                    int currentDeviceConfigId = dataService.GetActiveDeviceConfigId();
                    for (int i = 0; i < device.DeviceConfigList.Count; i++)
                    {
                        if (device.DeviceConfigList[i].Id.Equals(currentDeviceConfigId))
                        {
                            device.DeviceConfigList[i] = deviceConfigBeforeLive;
                            break;
                        }
                    }
                    dataService.UpdateDevice(device);

                    foreach (OutputConfig outputConfig in deviceConfigBeforeLive.OutputConfigList)
                    {
                        // Positions come from each OutputConfig.Id, so the returned list needs IDs
                        // within the range of OutputConfigs.
                        OutputConfigs[outputConfig.Id] = outputConfig.Clone();
                    }
                    MonitorArrangement = deviceConfigBeforeLive.OutputLayout;
                }
                // Sent on this whole exit path, so views leave live mode even when the device
                // config could not be read back.
                localMessenger.Send(new UpdateBezelModeMessage(IsBezelSettingInLiveMode));
                this.Log().Info(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            //Else, store the current device config in Clipboard and apply it everytime the user 
            //makes a change in the source adjustment (a.k.a. a kind of "Preview Mode"). 
            dialogService.ShowMessage((String)Application.Current.Resources["RsLiveModeConfirmation"],
                (String)Application.Current.Resources["RsConfirmationTitle"],
                (String)Application.Current.Resources["RsConfirmationYes"], //ok
                (String)Application.Current.Resources["RsConfirmationNo"],  //cancel
                new Action<bool>(delegate (bool confirmed)
                {
                    // Runs only when the user accepts; declining leaves live mode off with nothing
                    // changed.
                    if (confirmed)
                    {
                        RaldaZa.Views.Utils.ShowApplicationWaitCursorUntilIdle();

                        // Bezel offsets on every output are cleared before the snapshot is taken,
                        // so live adjustments start from zero offsets.
                        ResetSourceAdjustmentValues();

                        activeDeviceConfigBeforeBezelLiveMode = dataService.GetActiveDeviceConfig();

                        // Records OutputUnlinked for outputs 0 to 3, which requires at least four
                        // OutputConfigs. The list is handed back to GetPhysicalDeviceConfiguration
                        // when live mode ends.
                        wasOutputUnlinkedList = new List<bool>
                                {
                                    OutputConfigs[0].MonitorConfig.OutputUnlinked,
                                    OutputConfigs[1].MonitorConfig.OutputUnlinked,
                                    OutputConfigs[2].MonitorConfig.OutputUnlinked,
                                    OutputConfigs[3].MonitorConfig.OutputUnlinked
                                };

                        DeviceConfig currentPhyDeviceConfig = null;
                        // With no physical device paired, currentPhyDeviceConfig stays null and
                        // the second check below reports the device as unreachable.
                        if (!String.IsNullOrEmpty(ActivePhysicalDeviceId))
                        {
                            currentPhyDeviceConfig = dataService.GetCurrentDeviceConfiguration(ActivePhysicalDeviceId);
                        }

                        //Sanity checks
                        if (!activeDeviceConfigBeforeBezelLiveMode.IsCurrentlyApplied)
                        {
                            // The checks run in this order: the active config must be the one
                            // currently applied, the physical device must have answered, and its
                            // config must match the active one by IsCoreEquals. The first failure
                            // shows its message and returns before any lock is attempted.
                            dialogService.ShowMessage((String)Application.Current.Resources["RsLiveModeErrorCurrentConfigMustBeActive"],
                            (String)Application.Current.Resources["RsLiveModeErrorTitle"]);
                            return;
                        }
                        else if (currentPhyDeviceConfig == null)
                        {
                            dialogService.ShowMessage((String)Application.Current.Resources["RsLiveDeviceCannotBeReached"],
                            (String)Application.Current.Resources["RsLiveModeErrorTitle"]);
                            return;
                        }
                        else if ((ActivePhysicalDeviceId == null) ||
                            (!activeDeviceConfigBeforeBezelLiveMode.IsCoreEquals(currentPhyDeviceConfig)))
                        {
                            dialogService.ShowMessage((String)Application.Current.Resources["RsLiveModeError"],
                            (String)Application.Current.Resources["RsLiveModeErrorTitle"]);
                            return;
                        }

                        //Lock Buttons
                        isDeviceLockedBeforeLive = networkDeviceService.GetDeviceButtonsLockStatus(ActivePhysicalDeviceId);

                        // The lock status is stored for the exit path. Buttons that are not yet
                        // locked must lock successfully before live mode starts. If they were
                        // already locked, live mode starts directly, and ending it will leave them
                        // locked.
                        if (isDeviceLockedBeforeLive == null || isDeviceLockedBeforeLive == false)
                        {
                            if (networkDeviceService.LockDeviceButtons(ActivePhysicalDeviceId) == true)
                            {
                                IsBezelSettingInLiveMode = true;
                                localMessenger.Send(new UpdateBezelModeMessage(IsBezelSettingInLiveMode));
                                return;
                            }
                            else
                            {
                                // When locking fails, live mode stays off and the physical device
                                // ID is formatted into the error message.
                                dialogService.ShowMessage(
                                String.Format((String)Application.Current.Resources["RsErrorUnableToLockDeviceButtons"], ActivePhysicalDeviceId),
                                (String)Application.Current.Resources["RsLiveModeErrorTitle"]);
                                return;
                            }
                        }
                        else
                        {
                            IsBezelSettingInLiveMode = true;
                            localMessenger.Send(new UpdateBezelModeMessage(IsBezelSettingInLiveMode));
                        }
                    }
                }));
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Selects the monitor arrangement.
        /// </summary>
        /// <param name="outputLayout">The OutputLayout value.</param>
        public void SelectMonitorArrangement(OutputLayout outputLayout)
        {
            // Applies a new layout to the selected config, then recomputes monitor positions and
            // output rectangles around an origin taken from output 0. It sends
            // DEVICE_LAYOUT_CHANGED, which UpdateActiveDevice handles by re-cloning every output
            // rather than reloading the whole context.
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            currentConfig.OutputLayout = outputLayout;
            // The origin is the wall position of output 0's visible area: its top-left corner plus
            // the bezel on each of those sides for its output rotation. For rotation 0, a left of
            // 100 mm with a 10 mm left bezel and a top of 50 mm with a 12 mm top bezel give (110,
            // 62).
            var monitorConfigForOutput1 = currentConfig.OutputConfigList[0].MonitorConfig;

            double servoXDeltaPos = monitorConfigForOutput1.LeftPositionOnWallInMm + monitorConfigForOutput1.MonitorInfo.LeftBezelInMm;
            double servoYDeltaPos = monitorConfigForOutput1.TopPositionOnWallInMm + monitorConfigForOutput1.MonitorInfo.TopBezelInMm;

            // Rotations other than 90, 180 and 270 keep the rotation-0 values computed above. For
            // 90 the bottom bezel lies on the left and the left bezel on top, so a left of 100 mm
            // plus a 20 mm bottom bezel gives X = 120.
            switch (currentConfig.OutputConfigList[0].OutputRotation)
            {
                case 90:
                    servoXDeltaPos = monitorConfigForOutput1.LeftPositionOnWallInMm + monitorConfigForOutput1.MonitorInfo.BottomBezelInMm;
                    servoYDeltaPos = monitorConfigForOutput1.TopPositionOnWallInMm + monitorConfigForOutput1.MonitorInfo.LeftBezelInMm;
                    break;
                case 180:
                    servoXDeltaPos = monitorConfigForOutput1.LeftPositionOnWallInMm + monitorConfigForOutput1.MonitorInfo.RightBezelInMm;
                    servoYDeltaPos = monitorConfigForOutput1.TopPositionOnWallInMm + monitorConfigForOutput1.MonitorInfo.BottomBezelInMm;
                    break;
                case 270:
                    servoXDeltaPos = monitorConfigForOutput1.LeftPositionOnWallInMm + monitorConfigForOutput1.MonitorInfo.TopBezelInMm;
                    servoYDeltaPos = monitorConfigForOutput1.TopPositionOnWallInMm + monitorConfigForOutput1.MonitorInfo.RightBezelInMm;
                    break;
            }
            currentConfig.UpdateMonitorArrangement(servoXDeltaPos, servoYDeltaPos);

            //update OutputConfig here as well
            var backgroundMediaRectInMmTmp = UnitMeasurementHelper.ConvertToMillimeter(
                dataService.GetActiveBackgroundMedia().MediaRect,
                dataService.GetActiveDesignUnitMeasurement()
                );
            // The background media rectangle is converted from the design unit to millimeters, and
            // its top-left corner becomes the origin for output rectangles, matching the
            // millimeter monitor positions.
            currentConfig.UpdateOutputArrangement(backgroundMediaRectInMmTmp, backgroundMediaRectInMmTmp.Left, backgroundMediaRectInMmTmp.Top);

            dataService.UpdateDevice(device);
            localMessenger.Send(new UpdateActiveDeviceMessage(activeDeviceId, DeviceChangeFlags.DEVICE_LAYOUT_CHANGED));
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Sets if the selected output is enabled or not.
        /// </summary>
        /// <param name="isEnabled">If true, the output will be enabled; otherwise is disabled</param>
        public void SetSelectedOutputState(bool isEnabled)
        {
            // The state change goes through dataService.SetSelectedOutputState with device, config
            // and output IDs rather than through UpdateDevice here. The message that follows makes
            // UpdateSelectedOutput copy Enabled and DetailTimingsName into the displayed clone.
            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;
            dataService.SetSelectedOutputState(device.Id, currentConfig.Id, SelectedOutput, isEnabled);
            localMessenger.Send(new UpdateSelectedOutputMessage(SelectedOutput, OutputChangeFlags.OUTPUT_STATE_CHANGED));
        }

        /// <summary>
        /// Sets if the pin source is enabled or not for the selected output.
        /// </summary>
        /// <param name="isEnabled">If true, the pin source will be enabled; otherwise is disabled</param>
        public void SetPinSourceState(bool isEnabled)
        {
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            // OutputUnlinked is the flag the pin toggles; the rotation, rectangle and position
            // setters skip their linking step while it is true. Clearing it re-derives the source
            // rectangle from where the monitor sits on the wall.
            currentConfig.OutputConfigList[SelectedOutput].MonitorConfig.OutputUnlinked = isEnabled;

            if (isEnabled == false)
            {
                // Set the sorce rectangle of the output to Monitor Layout
                UnitMeasurement unitMeasurementTmp = dataService.GetActiveDesign().PhysicalWall.UnitMeasurement;
                OutputConfig currentOutputConfig = currentConfig.OutputConfigList[SelectedOutput];
                MonitorConfig currentMonitorConfig = currentOutputConfig.MonitorConfig;

                SimpleRectangle backgroundMediaRectInMmTmpTmp = dataService.GetActiveBackgroundMedia().MediaRect;
                double backgroundMediaLeftInMmTmp = UnitMeasurementHelper.ConvertToMillimeter(backgroundMediaRectInMmTmpTmp.Left, unitMeasurementTmp);
                double backgroundMediaTopInMmTmp = UnitMeasurementHelper.ConvertToMillimeter(backgroundMediaRectInMmTmpTmp.Top, unitMeasurementTmp);
                double backgroundMediaWidthInMmTmp = UnitMeasurementHelper.ConvertToMillimeter(backgroundMediaRectInMmTmpTmp.Width, unitMeasurementTmp);
                double backgroundMediaHeightInMmTmp = UnitMeasurementHelper.ConvertToMillimeter(backgroundMediaRectInMmTmpTmp.Height, unitMeasurementTmp);
                // These ratios convert millimeters on the wall into input pixels; a reference
                // width of 3840 over a media width of 1920 mm gives 2 per mm.
                double ratioWidthTmp = currentConfig.InputSetting.RefInputWidth / backgroundMediaWidthInMmTmp;
                double ratioHeightTmp = currentConfig.InputSetting.RefInputHeight / backgroundMediaHeightInMmTmp;
                double currentOutputLeftPositionOnWallInMmTmp;
                double currentOutputTopPositionOnWallInMmTmp;

                // Landscape rotations (0 or 180) add the left and top bezels; portrait rotations
                // swap the two. For example, a monitor left of 500 mm, a 10 mm left bezel and a
                // media left of 0 give 510 mm, so Left = 510 × 2 = 1020.
                if ((currentMonitorConfig.Rotation == 0) || (currentMonitorConfig.Rotation == 180))
                {
                    currentOutputLeftPositionOnWallInMmTmp = currentMonitorConfig.LeftPositionOnWallInMm
                        + currentMonitorConfig.MonitorInfo.LeftBezelInMm - backgroundMediaLeftInMmTmp;
                    currentOutputTopPositionOnWallInMmTmp = currentMonitorConfig.TopPositionOnWallInMm
                        + currentMonitorConfig.MonitorInfo.TopBezelInMm - backgroundMediaTopInMmTmp;
                }
                else
                {
                    currentOutputLeftPositionOnWallInMmTmp = currentMonitorConfig.LeftPositionOnWallInMm
                        + currentMonitorConfig.MonitorInfo.TopBezelInMm - backgroundMediaLeftInMmTmp;
                    currentOutputTopPositionOnWallInMmTmp = currentMonitorConfig.TopPositionOnWallInMm
                        + currentMonitorConfig.MonitorInfo.LeftBezelInMm - backgroundMediaTopInMmTmp;
                }

                currentOutputConfig.SourceRectangle.Left = currentOutputLeftPositionOnWallInMmTmp * ratioWidthTmp;
                currentOutputConfig.SourceRectangle.Top = currentOutputTopPositionOnWallInMmTmp * ratioHeightTmp;

                // The rectangle is then rotated to the monitor's rotation, and UpdateLayoutType
                // runs because the output's rectangle has changed.
                DeviceConfigExtension.RotateOutputRectangle(currentConfig, SelectedOutput, currentMonitorConfig.Rotation, backgroundMediaWidthInMmTmp,
                    backgroundMediaHeightInMmTmp);
                currentConfig.UpdateLayoutType();
            }

            dataService.UpdateDevice(device);
            localMessenger.Send(new UpdateSelectedOutputMessage(SelectedOutput, OutputChangeFlags.PIN_SOURCE_CHANGED));
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Sets the display mode for the selected output.
        /// </summary>
        /// <param name="displayMode">the display mode tring to set.</param>
        public void SetDisplayMode(string displayMode)
        {
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            // The name is stored even when it is the inactive entry. Comparing it with the
            // RsInactive resource string decides Enabled: picking that entry disables the output,
            // and any other name enables it.
            currentConfig.OutputConfigList[SelectedOutput].DetailTimingsName = displayMode;

            bool newMonitorOutputConfig = !displayMode.Equals(Application.Current.Resources["RsInactive"]);
            bool sendUpdateOutputStateMessage = false;
            // Enabled and the layout type change only when the state actually flips, and only then
            // does a second message, OUTPUT_STATE_CHANGED, follow the name message.
            if (currentConfig.OutputConfigList[SelectedOutput].Enabled != newMonitorOutputConfig)
            {
                currentConfig.OutputConfigList[SelectedOutput].Enabled = newMonitorOutputConfig;
                sendUpdateOutputStateMessage = true;
                currentConfig.UpdateLayoutType();
            }

            dataService.UpdateDevice(device);

            localMessenger.Send(new UpdateSelectedOutputMessage(SelectedOutput, OutputChangeFlags.DETAIL_TIMINGS_NAME_CHANGED));
            if (sendUpdateOutputStateMessage == true)
            {
                localMessenger.Send(new UpdateSelectedOutputMessage(SelectedOutput, OutputChangeFlags.OUTPUT_STATE_CHANGED));
            }
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Sets the force output mode for the selected output.
        /// </summary>
        /// <param name="isForceMode">If true , the force mode is enabled ; otherwise it's disabled</param>
        public void SetForceOutputMode(bool isForceMode)
        {
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            // Written directly and saved. FORCE_OUTPUT_MODE_CHANGED makes UpdateSelectedOutput
            // copy only this flag into the displayed clone.
            currentConfig.OutputConfigList[SelectedOutput].ForceOutputMode = isForceMode;

            dataService.UpdateDevice(device);

            localMessenger.Send(new UpdateSelectedOutputMessage(SelectedOutput, OutputChangeFlags.FORCE_OUTPUT_MODE_CHANGED));
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Sets the output rotation for the selected output .
        /// </summary>
        /// <param name="newRotation">The new rotation.</param>
        public void SetOutputRotation(int newRotation)
        {
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            // Needs an active background media as well as a device and a config, because the
            // rectangle is rotated within the media's width and height. Any missing piece makes it
            // return silently.
            var activeBackgroundMedia = dataService.GetActiveBackgroundMedia();
            if (activeBackgroundMedia == null)
                return;

            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            DeviceConfigExtension.RotateOutputRectangle(currentConfig, SelectedOutput, newRotation,
                activeBackgroundMedia.MediaRect.Width, activeBackgroundMedia.MediaRect.Height);

            //update links before UpdateMonitorArrangement which checks for overlaps
            if (currentConfig.OutputConfigList[SelectedOutput].MonitorConfig.OutputUnlinked == false)
            {
                DeviceConfigExtension.RotateMonitor(currentConfig, SelectedOutput, newRotation);
            }

            // The layout type is recomputed after both rotations. OUTPUT_ROTATION_CHANGED then
            // makes UpdateSelectedOutput re-clone the whole output and refresh MonitorArrangement.
            currentConfig.UpdateLayoutType();
            dataService.UpdateDevice(device);

            localMessenger.Send(new UpdateSelectedOutputMessage(SelectedOutput, OutputChangeFlags.OUTPUT_ROTATION_CHANGED));
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Sets the output source rectangle for the selected output.
        /// </summary>
        /// <param name="newSourceRectangle">The new source rectangle to set.</param>
        public void SetSourceRectangle(SimpleRectangle newSourceRectangle)
        {
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            var currentOutputConfig = currentConfig.OutputConfigList[SelectedOutput];

            // If all four sides are exactly equal, nothing is written, saved or sent, so repeated
            // bindings with the same rectangle cause no device update.
            var oldOutputRectangle = currentOutputConfig.SourceRectangle;

            //Send a message only if the new source rectangle is different to the exisiting one
            if ((oldOutputRectangle.Left == newSourceRectangle.Left) &&
                (oldOutputRectangle.Top == newSourceRectangle.Top) &&
                (oldOutputRectangle.Width == newSourceRectangle.Width) &&
                (oldOutputRectangle.Height == newSourceRectangle.Height)
                )
            {
                return;
            }

            currentOutputConfig.SourceRectangle = newSourceRectangle;

            // A linked monitor is moved so that its visible area starts at the rectangle's wall
            // position; this is the inverse of the mapping in SetPinSourceState.
            if (currentConfig.OutputConfigList[SelectedOutput].MonitorConfig.OutputUnlinked == false)
            {
                //Recalculate Monitor Layout

                WallDesign activeWallDesign = dataService.GetActiveDesign();
                var canvasBackgroundMediaRect = dataService.GetActiveBackgroundMedia().MediaRect;

                double backgroundMediaLeftInMm = UnitMeasurementHelper.ConvertToMillimeter(
                    canvasBackgroundMediaRect.Left, activeWallDesign.PhysicalWall.UnitMeasurement);
                double backgroundMediaTopInMm = UnitMeasurementHelper.ConvertToMillimeter(
                    canvasBackgroundMediaRect.Top, activeWallDesign.PhysicalWall.UnitMeasurement);
                double backgroundMediaWidthInMm = UnitMeasurementHelper.ConvertToMillimeter(
                    canvasBackgroundMediaRect.Width, activeWallDesign.PhysicalWall.UnitMeasurement);
                double backgroundMediaHeightInMm = UnitMeasurementHelper.ConvertToMillimeter(
                    canvasBackgroundMediaRect.Height, activeWallDesign.PhysicalWall.UnitMeasurement);
                // These ratios are millimeters per input pixel, the reciprocals of those in
                // SetPinSourceState; 1920 mm over 3840 pixels gives 0.5.
                double ratioWidth = backgroundMediaWidthInMm / currentConfig.InputSetting.RefInputWidth;
                double ratioHeight = backgroundMediaHeightInMm / currentConfig.InputSetting.RefInputHeight;

                MonitorConfig currentMonitorConfig = currentOutputConfig.MonitorConfig;

                // The bezel subtracted is the one on the monitor's left and top for its rotation,
                // matching SelectMonitorArrangement. For rotation 0, Left 1020 × 0.5 + 0 − 10 mm =
                // 500 mm, which undoes the SetPinSourceState example. Rotation values outside the
                // four cases leave the position unchanged before rounding.
                switch (currentMonitorConfig.Rotation)
                {
                    case 0:
                        currentMonitorConfig.LeftPositionOnWallInMm = currentOutputConfig.SourceRectangle.Left * ratioWidth
                            + backgroundMediaLeftInMm - currentMonitorConfig.MonitorInfo.LeftBezelInMm;
                        currentMonitorConfig.TopPositionOnWallInMm = currentOutputConfig.SourceRectangle.Top * ratioHeight
                            + backgroundMediaTopInMm - currentMonitorConfig.MonitorInfo.TopBezelInMm;
                        break;
                    case 90:
                        currentMonitorConfig.LeftPositionOnWallInMm = currentOutputConfig.SourceRectangle.Left * ratioWidth
                            + backgroundMediaLeftInMm - currentMonitorConfig.MonitorInfo.BottomBezelInMm;
                        currentMonitorConfig.TopPositionOnWallInMm = currentOutputConfig.SourceRectangle.Top * ratioHeight
                            + backgroundMediaTopInMm - currentMonitorConfig.MonitorInfo.LeftBezelInMm;
                        break;
                    case 180:
                        currentMonitorConfig.LeftPositionOnWallInMm = currentOutputConfig.SourceRectangle.Left * ratioWidth
                            + backgroundMediaLeftInMm - currentMonitorConfig.MonitorInfo.RightBezelInMm;
                        currentMonitorConfig.TopPositionOnWallInMm = currentOutputConfig.SourceRectangle.Top * ratioHeight
                            + backgroundMediaTopInMm - currentMonitorConfig.MonitorInfo.BottomBezelInMm;
                        break;
                    case 270:
                        currentMonitorConfig.LeftPositionOnWallInMm = currentOutputConfig.SourceRectangle.Left * ratioWidth
                            + backgroundMediaLeftInMm - currentMonitorConfig.MonitorInfo.TopBezelInMm;
                        currentMonitorConfig.TopPositionOnWallInMm = currentOutputConfig.SourceRectangle.Top * ratioHeight
                            + backgroundMediaTopInMm - currentMonitorConfig.MonitorInfo.RightBezelInMm;
                        break;
                }

                // Both positions are rounded to the unit chosen for the physical view, so the
                // shown values match that unit's precision.
                currentMonitorConfig.LeftPositionOnWallInMm = RaldaZa.Views.Utils.RoundValueAtUnitMeasurement(currentMonitorConfig.LeftPositionOnWallInMm, 
                    PhysicalViewUnitMeasurement);
                currentMonitorConfig.TopPositionOnWallInMm = RaldaZa.Views.Utils.RoundValueAtUnitMeasurement(currentMonitorConfig.TopPositionOnWallInMm,
                    PhysicalViewUnitMeasurement);
            }

            currentConfig.UpdateLayoutType();
            dataService.UpdateDevice(device);

            localMessenger.Send(new UpdateSelectedOutputMessage(SelectedOutput, OutputChangeFlags.OUTPUT_RECTANGLE_CHANGED));

            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Resets the output size for the selected output.
        /// </summary>
        public void ResetOutputSize()
        {
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            var device = dataService.GetActiveDevice();
            if (device == null)

                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            // Converts the media rectangle from the wall's unit to millimeters and lets
            // ResetOutputRectangle rebuild the selected output's source rectangle from it.
            var activeWallDesign = dataService.GetActiveDesign();
            var canvasBackgroundMediaRect = UnitMeasurementHelper.ConvertToUnitMeasurement(
                dataService.GetActiveBackgroundMedia().MediaRect,
                activeWallDesign.PhysicalWall.UnitMeasurement, UnitMeasurement.Millimeter);
            DeviceConfigExtension.ResetOutputRectangle(currentConfig, SelectedOutput, canvasBackgroundMediaRect);

            dataService.UpdateDevice(device);
            localMessenger.Send(new UpdateSelectedOutputMessage(SelectedOutput, OutputChangeFlags.OUTPUT_RECTANGLE_CHANGED));
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Sets the monitor info from the selected output.
        /// </summary>
        /// <param name="newMonitorInfo">The new monitor information.</param>
        public void SetOutputMonitorInfo(MonitorInfo newMonitorInfo)
        {
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            // When the monitor model changes, the visible area stays in place on the wall:
            // position plus bezel is held constant on each axis.
            var monitorConfig = currentConfig.OutputConfigList[SelectedOutput].MonitorConfig;

            //Save old bezel info
            MonitorInfo oldMonitorInfo = monitorConfig.MonitorInfo.Clone();
            double oldLeftBezelInMm = oldMonitorInfo.LeftBezelInMm;
            double oldTopBezelInMm = oldMonitorInfo.TopBezelInMm;

            double newLeftBezelInMm = newMonitorInfo.LeftBezelInMm;
            double newTopBezelInMm = newMonitorInfo.TopBezelInMm;

            // A clone of the chosen entry is stored, not the MonitorInfo object passed in.
            monitorConfig.MonitorInfo = newMonitorInfo.Clone();

            // Adjust left and top positions according to new bezels.
            // Because new bezels are different to previous ones, left and top positions also change.
            if (monitorConfig.Rotation == 0 || monitorConfig.Rotation == 180) // Horizontal
            {
                // Landscape example: a left of 500 mm with an old left bezel of 10 mm and a new
                // one of 15 mm gives 500 + (10 − 15) = 495, and 495 + 15 still equals 500 + 10. In
                // portrait the top bezel shifts X and the left bezel shifts Y.
                monitorConfig.LeftPositionOnWallInMm += (oldLeftBezelInMm - newLeftBezelInMm);
                monitorConfig.TopPositionOnWallInMm += (oldTopBezelInMm - newTopBezelInMm);
            }
            else // Vertical
            {
                monitorConfig.LeftPositionOnWallInMm += (oldTopBezelInMm - newTopBezelInMm);
                monitorConfig.TopPositionOnWallInMm += (oldLeftBezelInMm - newLeftBezelInMm);
            }

            currentConfig.UpdateLayoutType();
            dataService.UpdateDevice(device);

            // After the monitor message, ResetOutputSize rebuilds the source rectangle and sends
            // OUTPUT_RECTANGLE_CHANGED. One model change therefore causes a second UpdateDevice
            // and two refreshes.
            localMessenger.Send(new UpdateSelectedMonitorMessage(monitorConfig.Id, MonitorChangeFlags.MONITOR_INFO_CHANGED));
            ResetOutputSize();
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Sets the monitor rotation for the selected monitor.
        /// </summary>
        /// <param name="newMonitorRotation">The new monitor rotation.</param>
        public void SetMonitorRotation(int newMonitorRotation)
        {
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            // The two switches below first move the position from the outer edge to the
            // visible-area corner using the old rotation's bezels, then back out using the new
            // rotation's bezels, so the visible area stays in place.
            var monitor = currentConfig.OutputConfigList[SelectedOutput].MonitorConfig;

            //Save current bezels
            double leftBezelInMm = monitor.MonitorInfo.LeftBezelInMm;
            double topBezelInMm = monitor.MonitorInfo.TopBezelInMm;
            double rightBezelInMm = monitor.MonitorInfo.RightBezelInMm;
            double bottomBezelInMm = monitor.MonitorInfo.BottomBezelInMm;

            //Offset the previous rotation
            switch (monitor.Rotation)
            {
                // Example: bezels L10 T12 R14 B16, position (500, 300), rotating from 0 to 90.
                // Adding left and top gives (510, 312); subtracting bottom and left gives (494,
                // 302), and 494 + 16 = 510 keeps the visible corner. A rotation value outside 0,
                // 90, 180 and 270 skips its switch.
                case 0:
                    monitor.LeftPositionOnWallInMm += leftBezelInMm;
                    monitor.TopPositionOnWallInMm += topBezelInMm;
                    break;
                case 90:
                    monitor.LeftPositionOnWallInMm += bottomBezelInMm;
                    monitor.TopPositionOnWallInMm += leftBezelInMm;
                    break;
                case 180:
                    monitor.LeftPositionOnWallInMm += rightBezelInMm;
                    monitor.TopPositionOnWallInMm += bottomBezelInMm;
                    break;
                case 270:
                    monitor.LeftPositionOnWallInMm += topBezelInMm;
                    monitor.TopPositionOnWallInMm += rightBezelInMm;
                    break;
            }

            //Offset the new rotation
            switch (newMonitorRotation)
            {
                case 0:
                    monitor.LeftPositionOnWallInMm -= leftBezelInMm;
                    monitor.TopPositionOnWallInMm -= topBezelInMm;
                    break;
                case 90:
                    monitor.LeftPositionOnWallInMm -= bottomBezelInMm;
                    monitor.TopPositionOnWallInMm -= leftBezelInMm;
                    break;
                case 180:
                    monitor.LeftPositionOnWallInMm -= rightBezelInMm;
                    monitor.TopPositionOnWallInMm -= bottomBezelInMm;
                    break;
                case 270:
                    monitor.LeftPositionOnWallInMm -= topBezelInMm;
                    monitor.TopPositionOnWallInMm -= rightBezelInMm;
                    break;
            }

            monitor.Rotation = newMonitorRotation;

            //rotate output rectangle according to monitor rotation
            if (currentConfig.OutputConfigList[SelectedOutput].MonitorConfig.OutputUnlinked == false)
            {
                //Update rotation if needed, according to the new rotation of the monitor 
                int currentOutputRotation = currentConfig.OutputConfigList[SelectedOutput].OutputRotation;

                //Apply rotation only if monitor and output has different orientation
                bool applyRotation = false;
                // The rectangle is rotated only when monitor and output differ in orientation,
                // portrait versus landscape. A monitor at 90 with an output at 0 rotates it; a
                // monitor at 180 with an output at 0 does not, though OutputRotation still becomes
                // 180 below.
                if ((newMonitorRotation == 90) || (newMonitorRotation == 270))
                {
                    if ((currentOutputRotation == 0) || (currentOutputRotation == 180))
                    {
                        applyRotation = true;
                    }
                }

                if (applyRotation == false)
                {
                    if ((newMonitorRotation == 0) || (newMonitorRotation == 180))
                    {
                        if ((currentOutputRotation == 90) || (currentOutputRotation == 270))
                        {
                            applyRotation = true;
                        }
                    }
                }

                if (applyRotation == true)
                {
                    //rotate ouput rectangle according to monitor rotation
                    var backgroundMediaRectTmp = dataService.GetActiveBackgroundMedia().MediaRect;
                    DeviceConfigExtension.RotateOutputRectangle(currentConfig, SelectedOutput, newMonitorRotation,
                        backgroundMediaRectTmp.Width, backgroundMediaRectTmp.Height);
                }

                //Update rotation
                currentConfig.OutputConfigList[SelectedOutput].OutputRotation = newMonitorRotation;
            }

            currentConfig.UpdateLayoutType();
            dataService.UpdateDevice(device);

            localMessenger.Send(new UpdateSelectedMonitorMessage(monitor.Id, MonitorChangeFlags.MONITOR_ROTATION_CHANGED));
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Sets the monitor position [mm] for the selected monitor.
        /// </summary>
        /// <param name="newMonitorPositionInMm">The new monitor position in mm.</param>
        public void SetMonitorPositionInMm(System.Windows.Point newMonitorPositionInMm)
        {
            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Entered"));
            var device = dataService.GetActiveDevice();
            if (device == null)
                return;

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            var currentOutputConfig = currentConfig.OutputConfigList[SelectedOutput];
            // An unchanged position returns before any write or message.
            if ((currentOutputConfig.MonitorConfig.LeftPositionOnWallInMm == newMonitorPositionInMm.X)
                && (currentOutputConfig.MonitorConfig.TopPositionOnWallInMm == newMonitorPositionInMm.Y))
            {
                return;
            }

            currentOutputConfig.MonitorConfig.LeftPositionOnWallInMm = newMonitorPositionInMm.X;
            currentOutputConfig.MonitorConfig.TopPositionOnWallInMm = newMonitorPositionInMm.Y;

            //update sorce rectangle of the output.
            if (currentOutputConfig.MonitorConfig.OutputUnlinked == false)
            {
                // A linked output's source rectangle follows the monitor.
                // GetOutputRectangleOnMonitorPositionChanged receives both the media rectangle and
                // the new position in millimeters.
                var activeWallDesign = dataService.GetActiveDesign();
                var wallUnitMeasurement = activeWallDesign.PhysicalWall.UnitMeasurement;

                var backgroundMediaRectTmp = dataService.GetActiveBackgroundMedia().MediaRect;
                var backgroundMediaRectInMmTmp = UnitMeasurementHelper.ConvertToMillimeter(backgroundMediaRectTmp, wallUnitMeasurement);
                currentOutputConfig.SourceRectangle = DeviceConfigExtension.GetOutputRectangleOnMonitorPositionChanged(currentConfig, SelectedOutput,
                    backgroundMediaRectInMmTmp, newMonitorPositionInMm.X, newMonitorPositionInMm.Y);
            }

            currentConfig.UpdateLayoutType();
            dataService.UpdateDevice(device);

            localMessenger.Send(new UpdateSelectedMonitorMessage(currentOutputConfig.MonitorConfig.Id, MonitorChangeFlags.MONITOR_POSITION_CHANGED));

            this.Log().Debug(String.Format("{0} - {1}", SelraVio.Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Design and background media changes both reload the whole displayed state through
        /// LoadContext.
        /// </summary>
        private void UpdateActiveDesign(UpdateActiveDesignMessage message)
        {
            LoadContext();
        }

        private void UpdateActiveBackgroundMessage(UpdateActiveBackgroundMediaMessage message)
        {
            LoadContext();
        }

        private void UpdateActiveDevice(UpdateActiveDeviceMessage message)
        {
            // DEVICE_LAYOUT_CHANGED, sent by SelectMonitorArrangement, refreshes only the layout
            // and the output clones. Any other flag reloads the whole context, including
            // activeDeviceId and the physical device ID.
            if (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_LAYOUT_CHANGED)
            {
                var deviceConfig = dataService.GetActiveDeviceConfig();
                MonitorArrangement = deviceConfig.OutputLayout;
                // An empty OutputConfigs is filled from the config. Otherwise entries are replaced
                // by position, which needs the config to have at least as many outputs as
                // OutputConfigs.
                if (OutputConfigs.Count == 0)
                {
                    foreach (var outputConfig in deviceConfig.OutputConfigList)
                    {
                        OutputConfigs.Add(outputConfig.Clone());
                    }
                }
                else
                {
                    for (int i = 0; i < OutputConfigs.Count; i++)
                    {
                        OutputConfigs[i] = deviceConfig.OutputConfigList[i].Clone();
                    }
                }
                return;
            }

            LoadContext();
        }

        /// <summary>
        /// Dispatches on the change flag. Pin-source, rotation and rectangle changes re-clone the
        /// selected output together with the layout, while state and force-mode changes copy single
        /// fields into the existing clone.
        /// </summary>
        private void UpdateSelectedOutput(UpdateSelectedOutputMessage message)
        {
            if (message.OutputChangeFlags == 0 || //Some magic numbers happen when the notification raises while loading the WPF window. 
                                                  //The magic number gets rejected in GetMessage(object) method
                message.OutputChangeFlags == OutputChangeFlags.OUTPUT_SELECTION_CHANGED)
            {
                // A negative index from the message becomes 0; any other index is taken unchanged.
                SelectedOutput = message.SelectedOutput >= 0 ? message.SelectedOutput : 0;
            }
            else if (message.OutputChangeFlags == OutputChangeFlags.PIN_SOURCE_CHANGED)
            {
                var deviceConfig = dataService.GetActiveDeviceConfig();
                MonitorArrangement = deviceConfig.OutputLayout;
                OutputConfigs[SelectedOutput] = deviceConfig.OutputConfigList[SelectedOutput].Clone();
            }
            else if (message.OutputChangeFlags == OutputChangeFlags.OUTPUT_STATE_CHANGED)
            {
                var deviceConfig = dataService.GetActiveDeviceConfig();
                MonitorArrangement = deviceConfig.OutputLayout;
                // Only Enabled and DetailTimingsName are copied, which are the fields
                // SetDisplayMode and SetSelectedOutputState change.
                OutputConfigs[SelectedOutput].Enabled = deviceConfig.OutputConfigList[SelectedOutput].Enabled;
                OutputConfigs[SelectedOutput].DetailTimingsName = deviceConfig.OutputConfigList[SelectedOutput].DetailTimingsName;
            }
            else if (message.OutputChangeFlags == OutputChangeFlags.DETAIL_TIMINGS_NAME_CHANGED)
            {
                var deviceConfig = dataService.GetActiveDeviceConfig();

                // All four outputs are refreshed, because renaming or editing a timing setting can
                // change the name on any output, not just the selected one.
                OutputConfigs[0].DetailTimingsName = deviceConfig.OutputConfigList[0].DetailTimingsName;
                OutputConfigs[1].DetailTimingsName = deviceConfig.OutputConfigList[1].DetailTimingsName;
                OutputConfigs[2].DetailTimingsName = deviceConfig.OutputConfigList[2].DetailTimingsName;
                OutputConfigs[3].DetailTimingsName = deviceConfig.OutputConfigList[3].DetailTimingsName;
            }
            else if (message.OutputChangeFlags == OutputChangeFlags.FORCE_OUTPUT_MODE_CHANGED)
            {
                var deviceConfig = dataService.GetActiveDeviceConfig();
                OutputConfigs[SelectedOutput].ForceOutputMode = deviceConfig.OutputConfigList[SelectedOutput].ForceOutputMode;
            }
            else if (message.OutputChangeFlags == OutputChangeFlags.OUTPUT_ROTATION_CHANGED)
            {
                var deviceConfig = dataService.GetActiveDeviceConfig();
                MonitorArrangement = deviceConfig.OutputLayout;
                OutputConfigs[SelectedOutput] = deviceConfig.OutputConfigList[SelectedOutput].Clone();
            }
            else if (message.OutputChangeFlags == OutputChangeFlags.OUTPUT_RECTANGLE_CHANGED)
            {
                var deviceConfig = dataService.GetActiveDeviceConfig();
                var outputConfig = deviceConfig.OutputConfigList[SelectedOutput];
                OutputConfigs[SelectedOutput] = outputConfig.Clone();
                MonitorArrangement = deviceConfig.OutputLayout;
            }
        }

        /// <summary>
        /// Monitor messages carry a monitor ID, but these branches refresh by SelectedOutput, so
        /// they rely on the changed monitor belonging to the selected output.
        /// </summary>
        private void UpdateSelectedMonitor(UpdateSelectedMonitorMessage message)
        {
            if (message.MonitorChangeFlag == MonitorChangeFlags.MONITOR_INFO_CHANGED)
            {
                var deviceConfig = dataService.GetActiveDeviceConfig();
                MonitorArrangement = deviceConfig.OutputLayout;
                var outputConfig = deviceConfig.OutputConfigList[SelectedOutput];
                OutputConfigs[SelectedOutput] = outputConfig.Clone();
                AreAllMonitorsIdentical = (OutputConfigs[0].MonitorConfig.MonitorInfo.Id == OutputConfigs[1].MonitorConfig.MonitorInfo.Id)
                    && (OutputConfigs[0].MonitorConfig.MonitorInfo.Id == OutputConfigs[2].MonitorConfig.MonitorInfo.Id)
                    && (OutputConfigs[0].MonitorConfig.MonitorInfo.Id == OutputConfigs[3].MonitorConfig.MonitorInfo.Id);
            }
            else if (message.MonitorChangeFlag == MonitorChangeFlags.MONITOR_POSITION_CHANGED)
            {
                var deviceConfig = dataService.GetActiveDeviceConfig();
                MonitorArrangement = deviceConfig.OutputLayout;
                // With grouped monitors, a move can shift every output, so entries 0 to 3 are all
                // replaced from the config list; otherwise only the selected output is re-cloned.
                if (AreMonitorsGrouped)
                {
                    OutputConfigs[0] = deviceConfig.OutputConfigList[0];
                    OutputConfigs[1] = deviceConfig.OutputConfigList[1];
                    OutputConfigs[2] = deviceConfig.OutputConfigList[2];
                    OutputConfigs[3] = deviceConfig.OutputConfigList[3];
                }
                else
                {
                    var outputConfig = deviceConfig.OutputConfigList[SelectedOutput];
                    OutputConfigs[SelectedOutput] = outputConfig.Clone();
                }
            }
            else if (message.MonitorChangeFlag == MonitorChangeFlags.MONITOR_ROTATION_CHANGED)
            {
                var deviceConfig = dataService.GetActiveDeviceConfig();
                MonitorArrangement = deviceConfig.OutputLayout;
                var outputConfig = deviceConfig.OutputConfigList[SelectedOutput];
                OutputConfigs[SelectedOutput] = outputConfig.Clone();
            }
        }

        /// <summary>
        /// Updates the device association between the physical device and the active 
        /// device in the powerwall app..
        /// </summary> 
        private void UpdateActiveDeviceAssociation(UpdateDeviceAssociationMessage message)
        {
            // The map is stored before the check, so SetBezel and UpdateActivePhysicalDeviceId see
            // the latest association. A map with no entry for activeDeviceId makes FirstOrDefault
            // return a default pair, so ActivePhysicalDeviceId becomes null rather than empty.
            deviceAssociation = message.DeviceAssociation;

            if (deviceAssociation.IsNullOrEmpty())
            {
                ActivePhysicalDeviceId = String.Empty;
                return;
            }

            var currentActiveDevicePhysicalDeviceAssociation = deviceAssociation.FirstOrDefault(association => association.Key == activeDeviceId);
            ActivePhysicalDeviceId = currentActiveDevicePhysicalDeviceAssociation.Value;
        }

        private void UpdatePreferencesSettings(UpdatePreferencesSetttingsMessage message)
        {
            UpdatePreferencesSettings(message.WillCurrentExpanderStatePreferenceBeApplied);
        }

        /// <summary>
        /// Switching designs clears the physical pairing; a later association message or a context
        /// reload through LoadContext sets it again.
        /// </summary>
        private void OnSwitchDesignMessage(SwitchDesignMessage message)
        {
            ActivePhysicalDeviceId = String.Empty;
        }

        /// <summary>
        /// Closing the main window or the design first leaves live mode if it is on, which unlocks
        /// the buttons and restores the device configuration.
        /// </summary>
        private void OnMainnWindowClosingMessage(MainWindowClosingMessage message)
        {
            StopBezelLiveMode();
        }

        private void OnDesignClosingMessage(DesignClosingMessage message)
        {
            StopBezelLiveMode();
        }

        private void UpdateMonitorDBList(UpdateMonitorDBListMessage message)
        {
            // The manufacturer list is rebuilt from the new database before MonitorDB is replaced,
            // so both come from the same read.
            var updatedMonitorDB = new ObservableCollection<MonitorInfo>(settingsService.GetMonitorDB());
            //update monitor manufacturer list
            MonitorManufacturerDB = new ObservableCollection<String>(updatedMonitorDB.Select(x => x.Manufacturer).Distinct());
            //update the monitor db
            MonitorDB = updatedMonitorDB;

            var deviceConfig = dataService.GetActiveDeviceConfig();
            if (deviceConfig == null)
                return;

            MonitorArrangement = deviceConfig.OutputLayout;

            // Outputs are re-cloned only when OutputConfigs already has entries, indexed up to the
            // config's output count; the identity check below also needs at least four.
            if (OutputConfigs.Count != 0)
            {
                for (int i = 0; i < deviceConfig.OutputConfigList.Count; i++)
                {
                    OutputConfigs[i] = deviceConfig.OutputConfigList[i].Clone();
                }
            }

            if (OutputConfigs.Count == 0)
                return;

            AreAllMonitorsIdentical = (OutputConfigs[0].MonitorConfig.MonitorInfo.Id == OutputConfigs[1].MonitorConfig.MonitorInfo.Id)
                && (OutputConfigs[0].MonitorConfig.MonitorInfo.Id == OutputConfigs[2].MonitorConfig.MonitorInfo.Id)
                && (OutputConfigs[0].MonitorConfig.MonitorInfo.Id == OutputConfigs[3].MonitorConfig.MonitorInfo.Id);
        }

        private void MonitorsGrouped(MonitorsGroupedMessage message)
        {
            AreMonitorsGrouped = message.AreMonitorsGrouped;
        }

        /// <summary>
        /// Rebuilds the displayed state from the active device: IDs, physical pairing, layout,
        /// output clones and AreAllMonitorsIdentical. With no device, the IDs are cleared and the
        /// layout falls back to LANDSCAPE_2X2, but OutputConfigs keeps its earlier entries. With a
        /// device but no selected config, only the IDs and pairing are updated.
        /// </summary>
        private void LoadContext()
        {
            var device = dataService.GetActiveDevice();
            if (device == null)
            {
                activeDeviceId = String.Empty;
                ActivePhysicalDeviceId = String.Empty;
                MonitorArrangement = OutputLayout.LANDSCAPE_2X2;
                AreAllMonitorsIdentical = false;
                return;
            }

            activeDeviceId = device.Id;
            UpdateActivePhysicalDeviceId();

            var currentConfig = device.GetSelectedDeviceConfig();
            if (currentConfig == null)
                return;

            MonitorArrangement = currentConfig.OutputLayout;

            if (OutputConfigs.Count == 0)
            {
                foreach (var outputConfig in currentConfig.OutputConfigList)
                {
                    OutputConfigs.Add(outputConfig.Clone());
                }
            }
            else
            {
                for (int i = 0; i < currentConfig.OutputConfigList.Count; i++)
                {
                    OutputConfigs[i] = currentConfig.OutputConfigList[i].Clone();
                }
            }

            // Compares MonitorInfo.Id across outputs 0 to 3, so this line needs at least four
            // entries in OutputConfigs.
            AreAllMonitorsIdentical = (OutputConfigs[0].MonitorConfig.MonitorInfo.Id == OutputConfigs[1].MonitorConfig.MonitorInfo.Id)
            && (OutputConfigs[0].MonitorConfig.MonitorInfo.Id == OutputConfigs[2].MonitorConfig.MonitorInfo.Id)
            && (OutputConfigs[0].MonitorConfig.MonitorInfo.Id == OutputConfigs[3].MonitorConfig.MonitorInfo.Id);
        }

        /// <summary>
        /// Informs the preferences logic of the current values of Expander States and physical view unit measurement
        /// </summary>
        private void UpdatePreferencesSettings(bool willCurrentExpanderStatePreferenceBeApplied = false)
        {
            // The physical-view unit is refreshed on every call. Expander states change only when
            // asked, and then all four panels get the same saved default state.
            UserPreferencesHelper userPreferences = UserPreferencesHelper.GetInstance();

            PhysicalViewUnitMeasurement = userPreferences.GetPhysicalViewUnitMeasurement();

            if (willCurrentExpanderStatePreferenceBeApplied)
            {
                ExpanderState savedDefaultExpanderState = userPreferences.GetDefaultExpanderState();
                OutputSourceRectExpanderState = savedDefaultExpanderState;
                OutputBezelManagementExpanderState = savedDefaultExpanderState;
                OutputMonitorManagementExpanderState = savedDefaultExpanderState;
                OutputAudioSettingsExpanderState = savedDefaultExpanderState;
            }
        }

        private void SendHelpMessage()
        {
            // Sends a help request tagged with the output tab's key to whichever handler shows
            // help.
            localMessenger.Send(new ShowHelpMessage("OutputTab"));
        }

        /// <summary>
        /// Sends the live-mode bezel edits to the physical device. It looks up the paired physical
        /// ID in deviceAssociation, writes every displayed output clone into the active config at
        /// its Id position, and sends that config along with the association map.
        /// </summary>
        private void SetBezel()
        {
            if (!IsBezelSettingInLiveMode)
            {
                return;
            }

            String physicalDeviceId;
            deviceAssociation.TryGetValue(activeDeviceId, out physicalDeviceId);

            bool result = false;

            if (!String.IsNullOrEmpty(physicalDeviceId))
            {
                DeviceConfig deviceConfigCopy = dataService.GetActiveDeviceConfig();
                foreach (OutputConfig outputConfig in OutputConfigs)
                {
                    deviceConfigCopy.OutputConfigList[outputConfig.Id] = OutputConfigs[outputConfig.Id].Clone();
                }
                result = dataService.SetPhysicalDeviceConfiguration(physicalDeviceId, deviceConfigCopy, deviceAssociation);
            }

            // Any failure, including having no paired device, first leaves live mode, which
            // restores the device configuration, and then shows the error.
            if (!result)
            {
                SetSourceAdjustmentLiveMode(false);

                var completeErrorMessage = (String)Application.Current.Resources["RsErrorLiveMode"] + "\n";
                dialogService.ShowMessage(completeErrorMessage, (String)Application.Current.Resources["RsErrorMessageTitle"]);
            }
        }

        /// <summary>
        /// Item1 is the output index as text and is parsed with int.Parse, so a non-numeric value
        /// throws FormatException. Only the clone in OutputConfigs changes here; SetBezel must run
        /// for the change to reach the device.
        /// </summary>
        private void AdjustBezel(Tuple<String, BezelType, AdjustmentMode> parameters)
        {
            var outputId = int.Parse(parameters.Item1);
            var bezel = parameters.Item2;
            var adjustmentMode = parameters.Item3;

            var sourceRectangle = OutputConfigs[outputId].SourceRectangle;

            switch (adjustmentMode)
            {
                // Translate copies the edited edge's offset onto the opposite edge, so both edges
                // move together and the window shifts without resizing; BezelLeft 5 sets
                // BezelRight to 5.
                case AdjustmentMode.Translate:
                    switch (bezel)
                    {
                        case BezelType.Left:
                            OutputConfigs[outputId].BezelRight = OutputConfigs[outputId].BezelLeft;
                            break;

                        case BezelType.Top:
                            OutputConfigs[outputId].BezelBottom = OutputConfigs[outputId].BezelTop;
                            break;

                        case BezelType.Right:
                            OutputConfigs[outputId].BezelLeft = OutputConfigs[outputId].BezelRight;
                            break;

                        case BezelType.Bottom:
                            OutputConfigs[outputId].BezelTop = OutputConfigs[outputId].BezelBottom;
                            break;
                    }
                    break;

                // Zoom sets the opposite edge to the negated offset and the two remaining edges to
                // values scaled by the source aspect ratio. On a 1920 × 1080 rectangle, BezelLeft
                // 16 gives BezelRight −16, BezelTop 16 × 0.5625 = 9 and BezelBottom −9.
                case AdjustmentMode.Zoom:

                    switch (bezel)
                    {
                        case BezelType.Left:
                            OutputConfigs[outputId].BezelTop = OutputConfigs[outputId].BezelLeft * (sourceRectangle.Height / sourceRectangle.Width);
                            OutputConfigs[outputId].BezelRight = -OutputConfigs[outputId].BezelLeft;
                            OutputConfigs[outputId].BezelBottom = -OutputConfigs[outputId].BezelLeft * (sourceRectangle.Height / sourceRectangle.Width);
                            break;

                        case BezelType.Top:
                            OutputConfigs[outputId].BezelLeft = OutputConfigs[outputId].BezelTop * (sourceRectangle.Width / sourceRectangle.Height);
                            OutputConfigs[outputId].BezelRight = -OutputConfigs[outputId].BezelTop * (sourceRectangle.Width / sourceRectangle.Height);
                            OutputConfigs[outputId].BezelBottom = -OutputConfigs[outputId].BezelTop;
                            break;

                        case BezelType.Right:
                            OutputConfigs[outputId].BezelBottom = OutputConfigs[outputId].BezelRight * (sourceRectangle.Height / sourceRectangle.Width);
                            OutputConfigs[outputId].BezelLeft = -OutputConfigs[outputId].BezelRight;
                            OutputConfigs[outputId].BezelTop = -OutputConfigs[outputId].BezelRight * (sourceRectangle.Height / sourceRectangle.Width);
                            break;

                        case BezelType.Bottom:
                            OutputConfigs[outputId].BezelRight = OutputConfigs[outputId].BezelBottom * (sourceRectangle.Width / sourceRectangle.Height);
                            OutputConfigs[outputId].BezelLeft = -OutputConfigs[outputId].BezelBottom * (sourceRectangle.Width / sourceRectangle.Height);
                            OutputConfigs[outputId].BezelTop = -OutputConfigs[outputId].BezelBottom;
                            break;
                    }
                    break;
                    //No default
            }
        }

        /// <summary>
        /// The tab ID text is parsed to an output index and sent as a selection change, which
        /// UpdateSelectedOutput in this class turns into SelectedOutput. The device wall panel's
        /// status bars are then refreshed through a ViewModelLocator instance.
        /// </summary>
        private void OutputTabChanged(string outputId)
        {
            localMessenger.Send(new UpdateSelectedOutputMessage(int.Parse(outputId), OutputChangeFlags.OUTPUT_SELECTION_CHANGED));
            UpdateStatusBars();
        }

        private void UpdateStatusBars()
        {
            var statusBarMesser = new ViewModelLocator();
            statusBarMesser.DeviceWallPanel.UpdateStatusBarsCommand.Execute(null);
            statusBarMesser.DeviceWallPanel.UpdateStatusBarsCommand.Execute(null);
        }

        /// <summary>
        /// Update internal physical device ID after UpdateActiveDevice message 
        /// receiption.
        /// </summary>
        private void UpdateActivePhysicalDeviceId()
        {
            // Same lookup as in UpdateActiveDeviceAssociation, run by LoadContext after
            // activeDeviceId changes so the pairing follows the active device.
            if (deviceAssociation.IsNullOrEmpty())
            {
                ActivePhysicalDeviceId = String.Empty;
                return;
            }

            var currentActiveDevicePhysicalDeviceAssociation = deviceAssociation.FirstOrDefault(association => association.Key == activeDeviceId);
            ActivePhysicalDeviceId = currentActiveDevicePhysicalDeviceAssociation.Value;
        }

        /// <summary>
        /// Resets source adjustement values bezel right, left, top and bottom.
        /// </summary>
        private void ResetSourceAdjustmentValues()
        {
            // Clears the four offsets on each displayed clone; the stored device is not written
            // here.
            foreach (var outputConfig in OutputConfigs)
            {
                outputConfig.BezelLeft = 0.0;
                outputConfig.BezelTop = 0.0;
                outputConfig.BezelRight = 0.0;
                outputConfig.BezelBottom = 0.0;
            }
        }

        /// <summary>
        /// Leave Bezel Live mode if in Bezel Live mode
        /// </summary>
        private void StopBezelLiveMode()
        {
            // Calls the exit path only when live mode is on, so closing the app or a design
            // otherwise neither unlocks buttons nor restores a config.
            if (IsBezelSettingInLiveMode == true)
            {
                SetSourceAdjustmentLiveMode(false);
            }
        }

        private void UpdateOutputSettingsList(UpdateOutputSettingsListMessage message)
        {
            // Timing settings and names are reloaded on every list change. Only a rename or an
            // edit also triggers the timing-name refresh of all four outputs, and the UI info
            // message is sent in every case with the setting and its status.
            OutputDetailTimings = new ObservableCollection<OutputSetting>(settingsService.GetOutputDetailTimings());
            OutputDetailTimingsNames = settingsService.GetOutputDetailTimingsNames();

            if (message.OutputSettingsChangeFlags == OutputSettingsChangeFlags.RENAMED ||
                message.OutputSettingsChangeFlags == OutputSettingsChangeFlags.EDITTED)
            {
                //Updates DetailTimingsName in outputConfig if there is a change
                localMessenger.Send(new UpdateSelectedOutputMessage(SelectedOutput, OutputChangeFlags.DETAIL_TIMINGS_NAME_CHANGED));
            }

            localMessenger.Send(new UpdateUIOutputInfoListMessage(message.SelectedOutputSetting, message.PwStatus));
        }

        private void AddOutputSetting(OutputSetting outputSetting)
        {
            // The ADDED message is sent whatever status comes back, and UpdateOutputSettingsList
            // passes that status on to the UI.
            PowerWallStatus pwStatus = settingsService.AddOutputSetting(outputSetting);
            localMessenger.Send(new UpdateOutputSettingsListMessage(OutputSettingsChangeFlags.ADDED, outputSetting.FriendlyName, pwStatus));
        }

        private void RenameOutputSetting(KeyValuePair<String, String> renameContext)
        {
            String internalId = renameContext.Key;
            String friendlyName = renameContext.Value;

            // The design is reloaded only on Success, and the RENAMED message carries the returned
            // status in both cases.
            PowerWallStatus pwStatus = settingsService.RenameOutputSetting(internalId, friendlyName);

            if (pwStatus != PowerWallStatus.Success)
            {
                localMessenger.Send(new UpdateOutputSettingsListMessage(OutputSettingsChangeFlags.RENAMED, friendlyName, pwStatus));
            }
            else
            {
                //Reload new config settings
                dataService.ReloadDesign();

                localMessenger.Send(new UpdateOutputSettingsListMessage(OutputSettingsChangeFlags.RENAMED, friendlyName, pwStatus));
            }
        }

        private void EditOutputSettingInfo(KeyValuePair<String, OutputSetting> editContext)
        {
            String originalOutputSetting = editContext.Key;
            OutputSetting newOutputSetting = editContext.Value;

            // As with renaming, only a successful edit reloads the design, and the EDITTED message
            // carries the new friendly name with the status either way.
            PowerWallStatus pwStatus = settingsService.EditOutputSettingInfo(originalOutputSetting, newOutputSetting);

            if (pwStatus != PowerWallStatus.Success)
            {
                localMessenger.Send(new UpdateOutputSettingsListMessage(OutputSettingsChangeFlags.EDITTED, newOutputSetting.FriendlyName, pwStatus));
            }
            else
            {
                //Reload new config settings
                dataService.ReloadDesign();

                localMessenger.Send(new UpdateOutputSettingsListMessage(OutputSettingsChangeFlags.EDITTED,
                    newOutputSetting.FriendlyName, pwStatus));
            }
        }

        private void DeleteOutputSettings(List<OutputSetting> outputSettingList)
        {
            // Deletion sends DELETED with no setting name. The design is reloaded only when the
            // status is Success.
            PowerWallStatus pwStatus = settingsService.DeleteOutputSettings(outputSettingList);

            if (pwStatus != PowerWallStatus.Success)
            {
                localMessenger.Send(new UpdateOutputSettingsListMessage(OutputSettingsChangeFlags.DELETED, null, pwStatus));
            }
            else
            {
                //Reload new config settings
                dataService.ReloadDesign();

                localMessenger.Send(new UpdateOutputSettingsListMessage(OutputSettingsChangeFlags.DELETED, null, pwStatus));
            }
        }
    }
}
