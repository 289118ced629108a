/*
 * Acts as the main window's view model. It keeps the list of wall design names and the active
 * design in step with the design data service, and exposes commands to open, create, rename,
 * delete, close and save designs, along with the preference settings pages. Most design operations
 * follow one order: save the current design, change the active design through the data service,
 * re-read the active name and the design list, persist the last design name, then broadcast
 * messages on the injected messenger. Preference pages use Preview commands to update bound values
 * and validity flags, and Set commands to persist them through UserPreferencesHelper or the
 * settings service. Popups open as modal windows owned by the main window, and some are deferred
 * through a BackgroundWorker that hands the work back to the UI dispatcher.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using SelraVio;
using System.Threading.Tasks;
using RaldaZa.Model;
using RaldaZa.Model.DataLink;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RaldaZa.Views.Popups;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Animation;
using RaldaZa.Messages;
using RaldaZa.Messages.MainWindow;
using QH2GOLogger;
using System.Text.RegularExpressions;
using RaldaZa.Views.UISettings;
using RaldaZa.Validators;
using System.Linq;
using System.Globalization;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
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
    
    public class MainViewModel : ViewModelBase, IMainViewModel
    {
        
        #region private properties

        /// <summary>
        /// Names of all stored designs, rebuilt by GetDesignNames. Its order decides which design
        /// opens after a delete or a close, and its first entry is the fallback in
        /// GetLastDesignName.
        /// </summary>
        private ObservableCollection<string> designNames;

        /// <summary>
        /// Backing field for IsLeftPanelOverCanvas. It is loaded from user preferences and
        /// persisted by SetLeftPanelOverCanvasValue.
        /// </summary>
        private bool isLeftPanelOverCanvas;

        private MonitorInfo defaultMonitorInfo;

        /// <summary>
        /// Always replaced as a whole rather than edited in place, both in the constructor and in
        /// UpdateMonitorDBList.
        /// </summary>
        private ObservableCollection<MonitorInfo> monitorDB = new ObservableCollection<MonitorInfo>();

        private ViewPerspective defaultViewPerspective;
        /// <summary>
        /// Name of the design the data service reports as active, or empty when there is none. Only
        /// GetActiveDesign refreshes it, so it can differ from the data service until that runs.
        /// </summary>
        private string activeWallDesignName;

        /// <summary>
        /// Set from UpdateBezelModeMessage. CloseDesign polls it to wait until live bezel setting
        /// ends.
        /// </summary>
        private bool isBezelSettingInLiveMode;

        #endregion

        #region public properties

        /// <summary>
        /// A public field rather than a Set-backed property, so assigning it raises no change
        /// notification for bindings.
        /// </summary>
        public DesignMode DesignMode;

        public ObservableCollection<string> DesignNames
        {
            get
            {
                return designNames;
            }
            set
            {
                Set(ref designNames, value);
            }
        }

        /// <summary>
        /// The unit chosen on the preferences page. It can change, through the binding, before
        /// SetPhysicalViewUnitMeasurement persists it.
        /// </summary>
        private UnitMeasurement physicalViewUnitMeasurement = UnitMeasurement.Centimeter;
        public UnitMeasurement PhysicalViewUnitMeasurement
        {
            get
            {
                return physicalViewUnitMeasurement;
            }
            set
            {
                Set(ref physicalViewUnitMeasurement, value);
            }
        }

        /// <summary>
        /// Builds a new list of every UnitMeasurement value on each read, for use as selectable
        /// items.
        /// </summary>
        public List<UnitMeasurement> PhysicalViewUnitMeasurementValues
        {
            get
            {
                return Enum.GetValues(typeof(UnitMeasurement)).Cast<UnitMeasurement>().ToList();
            }
        }

        /// <summary>
        /// The unit that DefaultPhysicalViewWidth and DefaultPhysicalViewHeight are currently
        /// expressed in. PreviewPhysicalViewUnitMeasurement converts from it to the newly chosen
        /// unit and then updates it to match.
        /// </summary>
        private UnitMeasurement previousPhysicalViewUnitMeasurement = UnitMeasurement.Centimeter;
        public UnitMeasurement PreviousPhysicalViewUnitMeasurement
        {
            get
            {
                return previousPhysicalViewUnitMeasurement;
            }
            set
            {
                Set(ref previousPhysicalViewUnitMeasurement, value);
            }
        }

        /// <summary>
        /// Expressed in PreviousPhysicalViewUnitMeasurement. The initial 300 and the height's 200
        /// are replaced by stored preferences during construction.
        /// </summary>
        private double defaultPhysicalViewWidth = 300;
        public double DefaultPhysicalViewWidth
        {
            get
            {
                return defaultPhysicalViewWidth;
            }
            set
            {
                Set(ref defaultPhysicalViewWidth, value);
            }
        }

        private double defaultPhysicalViewHeight = 200;
        public double DefaultPhysicalViewHeight
        {
            get
            {
                return defaultPhysicalViewHeight;
            }
            set
            {
                Set(ref defaultPhysicalViewHeight, value);
            }
        }

        /// <summary>
        /// Distinct manufacturer names taken from MonitorDB. It is rebuilt every time MonitorDB is
        /// reloaded, so the two lists come from the same load.
        /// </summary>
        private ObservableCollection<string> monitorManufacturerDB = new ObservableCollection<string>();
        public ObservableCollection<string> MonitorManufacturerDB
        {
            get
            {
                return monitorManufacturerDB;
            }
            set
            {
                Set(ref monitorManufacturerDB, value);
            }
        }

        public ObservableCollection<MonitorInfo> MonitorDB
        {
            get
            {
                return monitorDB;
            }
            set
            {
                Set(ref monitorDB, value);
            }
        }

        public MonitorInfo DefaultMonitorInfo
        {
            get
            {
                return defaultMonitorInfo;
            }
            set
            {
                Set(ref defaultMonitorInfo, value);
            }
        }

        /// <summary>
        /// This initial value, and those of the other preference fields, are overwritten by
        /// GetLatestPreferenceSettings in the constructor.
        /// </summary>
        private string defaultDesignNamePrefix = "New Design ";

        public string DefaultDesignNamePrefix
        {
            get
            {
                return defaultDesignNamePrefix;
            }
            set
            {
                Set(ref defaultDesignNamePrefix, value);
            }
        }

        /// <summary>
        /// The name suggested to the new design popup at startup. WorkerShowNewDesignPopup fills it
        /// from GenerateNextDefaultDesignName just before the popup is created.
        /// </summary>
        private string defaultDesignName = "New Design 1";

        public string DefaultDesignName
        {
            get
            {
                return defaultDesignName;
            }
            set
            {
                Set(ref defaultDesignName, value);
            }
        }

        private ExpanderState defaultExpanderState = ExpanderState.Collapsed;

        public ExpanderState DefaultExpanderState
        {
            get
            {
                return defaultExpanderState;
            }
            set
            {
                Set(ref defaultExpanderState, value);
            }
        }

        public ViewPerspective DefaultViewPerspective
        {
            get
            {
                return defaultViewPerspective;
            }

            set
            {
                Set(ref defaultViewPerspective, value);
            }
        }
        /// <summary>
        /// Like the other *Values properties, it returns a fresh list of all enum values on each
        /// read.
        /// </summary>
        public List<ExpanderState> ExpanderStateValues
        {
            get
            {
                return Enum.GetValues(typeof(ExpanderState)).Cast<ExpanderState>().ToList();
            }
        }
        public List<ViewPerspective> ViewPerspectiveValues
        {
            get
            {
                return Enum.GetValues(typeof(ViewPerspective)).Cast<ViewPerspective>().ToList();
            }
        }
        private string defaultDeviceNamePrefix = "New Device ";

        public string DefaultDeviceNamePrefix
        {
            get
            {
                return defaultDeviceNamePrefix;
            }
            set
            {
                Set(ref defaultDeviceNamePrefix, value);
            }
        }

        private bool snappingOnWallElementsEnabled = true;

        public bool SnappingOnWallElementsEnabled
        {
            get
            {
                return snappingOnWallElementsEnabled;
            }
            set
            {
                Set(ref snappingOnWallElementsEnabled, value);
            }
        }

        /// <summary>
        /// True only while both name-prefix flags below are true. The two Preview prefix handlers
        /// keep it in step with them.
        /// </summary>
        private bool arePreferenceSettingsValid = true;
        public bool ArePreferenceSettingsValid
        {
            get
            {
                return arePreferenceSettingsValid;
            }
            set
            {
                Set(ref arePreferenceSettingsValid, value);
            }
        }

        private bool isDefaultDesignNamePrefixValid = true;
        public bool IsDefaultDesignNamePrefixValid
        {
            get
            {
                return isDefaultDesignNamePrefixValid;
            }
            set
            {
                Set(ref isDefaultDesignNamePrefixValid, value);
            }
        }

        private bool isDefaultDeviceNamePrefixValid = true;
        public bool IsDefaultDeviceNamePrefixValid
        {
            get
            {
                return isDefaultDeviceNamePrefixValid;
            }
            set
            {
                Set(ref isDefaultDeviceNamePrefixValid, value);
            }
        }

        public string ActiveWallDesignName
        {
            get
            {
                return activeWallDesignName;
            }

            set
            {
                Set(ref activeWallDesignName, value);
            }
        }

        public bool IsBezelSettingInLiveMode
        {
            get
            {
                return isBezelSettingInLiveMode;
            }

            set
            {
                Set(ref isBezelSettingInLiveMode, value);
            }
        }

        /// <summary>
        /// The four Alert instances are created in the constructor before any command exists,
        /// because the CanExecute checks and message handlers call them directly.
        /// </summary>
        private Alert newDesignAlertControl;
        public Alert NewDesignAlertControl
        {
            get
            {
                return newDesignAlertControl;
            }

            set
            {
                Set(ref newDesignAlertControl, value);
            }
        }

        private Alert renameDesignAlertControl;

        public Alert RenameDesignAlertControl
        {
            get
            {
                return renameDesignAlertControl;
            }

            set
            {
                Set(ref renameDesignAlertControl, value);
            }
        }

        private Alert preferencesSettingsAlertControl;
        public Alert PreferencesSettingsAlertControl
        {
            get
            {
                return preferencesSettingsAlertControl;
            }

            set
            {
                Set(ref preferencesSettingsAlertControl, value);
            }
        }

        private Alert mainAlertControl;
        public Alert MainAlertControl
        {
            get
            {
                return mainAlertControl;
            }

            set
            {
                Set(ref mainAlertControl, value);
            }
        }

        /// <summary>
        /// True when the active design's mode is MultiViews. Only GetActiveDesign sets it, and only
        /// when a design is present, so it keeps its last value when no design is active.
        /// </summary>
        private bool isMultiViewMode;
        public bool IsMultiViewMode
        {
            get
            {
                return isMultiViewMode;
            }

            set
            {
                Set(ref isMultiViewMode, value);
            }
        }

        public bool IsLeftPanelOverCanvas
        {
            get
            {
                return isLeftPanelOverCanvas;
            }

            set
            {
                Set(ref isLeftPanelOverCanvas, value);
            }
        }

        /// <summary>
        /// All commands are wired in the constructor. New, rename and delete have CanExecute
        /// handlers; RefreshEditMenu makes rename and delete re-query theirs.
        /// </summary>
        public RelayCommand<string> OpenDesignCommand { get; private set; }
        public RelayCommand<string> NewDesignCommand { get; private set; }
        public RelayCommand CloseDesignCommand { get; private set; }
        public RelayCommand<bool> SaveDesignCommand { get; private set; }
        public RelayCommand RefreshDesignListCommand { get; private set; }
        public RelayCommand RefreshEditMenuCommand { get; private set; }
        public RelayCommand<string> RenameDesignCommand { get; private set; }
        public RelayCommand DeleteDesignCommand { get; private set; }

        public RelayCommand<string> ShowHelpCommand { get; private set; }

        public RelayCommand ManageMonitorInfoCommand { get; private set; }
        public RelayCommand ManageInputInfoCommand { get; private set; }
        public RelayCommand ManageOutputInfoCommand { get; private set; }

        public RelayCommand SaveLastDesignNameCommand { get; private set; }
        public RelayCommand GetLastDesignNameCommand { get; private set; }

        public RelayCommand ResizePhysicalWallCommand { get; private set; }
        public RelayCommand PreviewPhysicalViewUnitMeasurementCommand { get; private set; }
        public RelayCommand SetPhysicalViewUnitMeasurementCommand { get; private set; }

        public RelayCommand SetDefaultPhysicalViewWidthCommand { get; private set; }
        public RelayCommand SetDefaultPhysicalViewHeightCommand { get; private set; }

        public RelayCommand<SelectionChangedEventArgs> PreviewDefaultMonitorManufacturerCommand { get; private set; }
        public RelayCommand<SelectionChangedEventArgs> PreviewDefaultMonitorModelCommand { get; private set; }
        public RelayCommand SetDefaultMonitorInfoCommand { get; private set; }

        public RelayCommand<TextChangedEventArgs> PreviewDefaultDesignNamePrefixCommand { get; private set; }
        public RelayCommand SetDefaultDesignNamePrefixCommand { get; private set; }

        public RelayCommand SetDefaultExpanderStateCommand { get; private set; }

        public RelayCommand SetDefaultViewPerspectiveCommand { get; private set; }

        public RelayCommand<TextChangedEventArgs> PreviewDefaultDeviceNamePrefixCommand { get; private set; }
        public RelayCommand SetDefaultDeviceNamePrefixCommand { get; private set; }

        public RelayCommand SetSnappingOnWallElementsEnabledCommand { get; private set; }

        public RelayCommand SetLeftPanelOverCanvasValueCommand { get; private set; }

        #endregion

        /// <summary>
        /// The design data service. It holds the active design and the stored designs, while this
        /// class only mirrors names and flags read from it.
        /// </summary>
        public readonly IWallDesignService dataService;

        private readonly IInternalDialogService dialogService;

        private readonly INetworkDevicesService networkDevicesService;

        private readonly ISettingsService settingsService;
        /// <summary>
        /// Assigned from the constructor's messenger and used for every message this class sends
        /// and receives.
        /// </summary>
        private IMessenger localMessenger;

        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel(IWallDesignService dataService, IInternalDialogService dialogService, INetworkDevicesService networkDevicesService, ISettingsService settingsService, IMessenger msgr)
        {
            this.Log().Debug($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            this.dataService = dataService;
            this.dialogService = dialogService;
            this.networkDevicesService = networkDevicesService;
            this.settingsService = settingsService;

            // MonitorDB is loaded before the preferences and before the manufacturer list is
            // derived from it.
            this.MonitorDB = new ObservableCollection<MonitorInfo>(settingsService.GetMonitorDB());
            this.GetLatestPreferenceSettings();
            this.MonitorManufacturerDB = new ObservableCollection<string>(this.MonitorDB.Select(x => x.Manufacturer).Distinct()); ;

            // Fills DesignNames so the CanExecute checks and the startup logic below have a list
            // to compare against.
            this.GetDesignNames();

            NewDesignAlertControl = new Alert();
            RenameDesignAlertControl = new Alert();
            PreferencesSettingsAlertControl = new Alert();
            MainAlertControl = new Alert();

            // The callback only forwards an UpdateNetworkDevicesMessage through localMessenger,
            // which is assigned further down in this constructor.
            networkDevicesService.StartListeningToServerEvents(UpdateNetworkDevices);

            this.OpenDesignCommand = new RelayCommand<string>(OpenDesign);

            // Because NewDesignCanExecute is attached, the parameter is validated, and an error
            // alert may be shown, every time the command's executability is queried.
            this.NewDesignCommand = new RelayCommand<string>(NewDesign, NewDesignCanExecute);

            this.CloseDesignCommand = new RelayCommand(CloseDesign);

            this.SaveDesignCommand = new RelayCommand<bool>(SaveDesign);

            this.RefreshDesignListCommand = new RelayCommand(GetDesignNames);

            this.RefreshEditMenuCommand = new RelayCommand(RefreshEditMenu);

            this.ShowHelpCommand = new RelayCommand<string>(ShowHelpWindowCommand);

            this.RenameDesignCommand = new RelayCommand<string>(RenameDesign, RenameDesignCanExecute);

            this.DeleteDesignCommand = new RelayCommand(DeleteDesign, DeleteDesignCanExecute);

            this.SaveLastDesignNameCommand = new RelayCommand(SaveLastDesignName);

            this.GetLastDesignNameCommand = new RelayCommand(GetLastDesignName);

            #region PhysicalViewSettings

            this.ResizePhysicalWallCommand = new RelayCommand(ResizePhysicalWall);

            this.PreviewPhysicalViewUnitMeasurementCommand = new RelayCommand(PreviewPhysicalViewUnitMeasurement);

            this.SetPhysicalViewUnitMeasurementCommand = new RelayCommand(SetPhysicalViewUnitMeasurement);

            this.SetDefaultPhysicalViewWidthCommand = new RelayCommand(SetDefaultPhysicalViewWidth);

            this.SetDefaultPhysicalViewHeightCommand = new RelayCommand(SetDefaultPhysicalViewHeight);

            #endregion

            #region DeviceManagementSettings

            this.PreviewDefaultMonitorManufacturerCommand = new RelayCommand<SelectionChangedEventArgs>(PreviewDefaultMonitorManufacturer);

            this.PreviewDefaultMonitorModelCommand = new RelayCommand<SelectionChangedEventArgs>(PreviewDefaultMonitorModel);

            this.SetDefaultMonitorInfoCommand = new RelayCommand(SetDefaultMonitorInfo);

            #endregion

            #region NetworkSettings

            this.PreviewDefaultDesignNamePrefixCommand = new RelayCommand<TextChangedEventArgs>(PreviewDefaultDesignNamePrefix);

            this.SetDefaultDesignNamePrefixCommand = new RelayCommand(SetDefaultDesignNamePrefix);

            this.SetDefaultExpanderStateCommand = new RelayCommand(SetDefaultExpanderState);

            this.SetDefaultViewPerspectiveCommand = new RelayCommand(SetDefaultViewPerspective);

            this.PreviewDefaultDeviceNamePrefixCommand = new RelayCommand<TextChangedEventArgs>(PreviewDefaultDeviceNamePrefix);

            this.SetDefaultDeviceNamePrefixCommand = new RelayCommand(SetDefaultDeviceNamePrefix);

            #endregion

            #region CanvasSettings

            this.SetSnappingOnWallElementsEnabledCommand = new RelayCommand(SetSnappingOnWallElementsEnabled);

            this.SetLeftPanelOverCanvasValueCommand = new RelayCommand(SetLeftPanelOverCanvasValue);

            #endregion

            //SHOW MENU COMMANDS

            this.ManageMonitorInfoCommand = new RelayCommand(ManageMonitorInformation);
            this.ManageInputInfoCommand = new RelayCommand(ManageInputInformation);
            this.ManageOutputInfoCommand = new RelayCommand(ManageOutputInformation);

            // Must be assigned before the startup OpenDesign call below, which sends several
            // messages through it.
            localMessenger = msgr;

            // With this registration, the instance receives the UpdateActiveDesignMessage it sends
            // itself, so each such send also re-runs GetActiveDesign here.
            localMessenger.Register<UpdateActiveDesignMessage>(this, UpdateActiveDesign);

            localMessenger.Register<ShowHelpMessage>(this, ShowHelpWindow);

            localMessenger.Register<ShowAlertMessage>(this, ShowAlert);

            localMessenger.Register<UpdateBezelModeMessage>(this, UpdateBezelMode);

            localMessenger.Register<IntroductionAnimationEventMessage>(this, IntroductionAnimationEvent);

            localMessenger.Register<UpdateMonitorDBListMessage>(this, UpdateMonitorDBList);

            // The RsStartupDesign resource holds either a design name or the literal string
            // "null". Only a real name opens a design during construction.
            if ((string)Application.Current.Resources["RsStartupDesign"] != "null")
            {
                this.OpenDesign((string)Application.Current.Resources["RsStartupDesign"]);
            }
            this.Log().Debug($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        /// Acts only when the message flags include MEDIA_END. With no last design name and no
        /// active design, it asks for a first design through NewDesignPopup. Otherwise it removes
        /// the MediaElement from the given grid, and the null-conditional skips that when no grid
        /// was sent.
        /// </summary>
        private void IntroductionAnimationEvent(IntroductionAnimationEventMessage message)
        {
            if (message.IntroductionAnimationFlag.HasFlag(IntroductionAnimationStatus.MEDIA_END))
            {
                if (string.IsNullOrEmpty(dataService.GetLastDesignName()) && dataService.GetActiveDesign() == null)
                {
                    // The worker does nothing but hand the work back to the UI dispatcher. The
                    // modal popup therefore opens once the dispatcher is free, rather than inside
                    // this message handler.
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += WorkerShowNewDesignPopup;
                    bw.RunWorkerAsync(message.DeviceWallPanelGridContainer);
                }
                else
                {
                    // dispose media immediately
                    message.DeviceWallPanelGridContainer?.Children.Remove(Views.Utils.FindVisualChild<MediaElement>(message.DeviceWallPanelGridContainer));
                }
            }
        }

        /// <summary>
        /// Reloads in the same order as the constructor: the default monitor, then the monitor
        /// list, then the manufacturers derived from the new list.
        /// </summary>
        private void UpdateMonitorDBList(UpdateMonitorDBListMessage message)
        {
            this.DefaultMonitorInfo = this.settingsService.GetDefaultMonitorInfo();
            this.MonitorDB = new ObservableCollection<MonitorInfo>(settingsService.GetMonitorDB());
            this.MonitorManufacturerDB = new ObservableCollection<string>(this.MonitorDB.Select(x => x.Manufacturer).Distinct());
        }

        /// <summary>
        /// Runs on the worker thread. Dispatcher.Invoke moves all UI work onto the UI thread and
        /// blocks the worker until the dialog closes. The "as" cast yields null if the argument
        /// passed to RunWorkerAsync is not a Grid.
        /// </summary>
        private void WorkerShowNewDesignPopup(object sender, DoWorkEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var deviceWallPanelGridContainer = e.Argument as Grid;
                // Computed just before the popup is created, so DefaultDesignName reflects the
                // design list as it stands now.
                DefaultDesignName = GenerateNextDefaultDesignName();
                var newDesignPopup = new NewDesignPopup(true, deviceWallPanelGridContainer)
                {
                    ShowInTaskbar = false,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                newDesignPopup.ShowDialog();
            }));
        }

        /// <summary>
        /// Opens the design recorded as last used, falling back to the first name in DesignNames.
        /// If both are absent, it sends MEDIA_START with no grid to start the intro media instead
        /// of opening anything.
        /// </summary>
        private void GetLastDesignName()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");
            string lastDesignName = dataService.GetLastDesignName();
            if (string.IsNullOrEmpty(lastDesignName) && DesignNames.Count > 0)
            {
                lastDesignName = DesignNames.First();
            }
            if (!string.IsNullOrEmpty(lastDesignName))
            {
                OpenDesign(lastDesignName);
            }
            else
            {
                localMessenger.Send(new IntroductionAnimationEventMessage(null, IntroductionAnimationStatus.MEDIA_START));
            }
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        /// Copies each stored preference into its bound property. The previous unit is set equal to
        /// the current one, so the next unit preview starts from the stored unit with no conversion
        /// pending.
        /// </summary>
        public void GetLatestPreferenceSettings()
        {
            var userPreferences = UserPreferencesHelper.GetInstance();
            PhysicalViewUnitMeasurement = userPreferences.GetPhysicalViewUnitMeasurement();
            PreviousPhysicalViewUnitMeasurement = PhysicalViewUnitMeasurement;
            DefaultPhysicalViewWidth = userPreferences.GetDefaultPhysicalViewWidth();
            DefaultPhysicalViewHeight = userPreferences.GetDefaultPhysicalViewHeight();
            DefaultMonitorInfo = settingsService.GetDefaultMonitorInfo();
            DefaultDesignNamePrefix = userPreferences.GetDefaultDesignNamePrefix();
            DefaultExpanderState = userPreferences.GetDefaultExpanderState();
            DefaultViewPerspective = userPreferences.GetDefaultViewPerspective();
            DefaultDeviceNamePrefix = userPreferences.GetDefaultDeviceNamePrefix();
            SnappingOnWallElementsEnabled = userPreferences.GetSnappingOnWallElementsEnabled();
            IsLeftPanelOverCanvas = userPreferences.GetLeftPanelOverCanvas();
        }

        /// <summary>
        /// Tries the stored prefix followed by 1, 2, 3 and so on against a freshly reloaded
        /// DesignNames, ignoring case, and returns the first unused name. Example: prefix "New
        /// Design " with designs "New Design 1" and "new design 2" yields "New Design 3". The
        /// prefix is read from UserPreferencesHelper, not from DefaultDesignNamePrefix, so an
        /// unsaved edit on the preferences page is not used.
        /// </summary>
        public string GenerateNextDefaultDesignName()
        {
            bool nextNumberIsAvailable = true;
            int currentNumber = 1;
            string defaultDesignNamePrefix = UserPreferencesHelper.GetInstance().GetDefaultDesignNamePrefix();
            string nextDesignName = defaultDesignNamePrefix + currentNumber;
            GetDesignNames();
            while (nextNumberIsAvailable)
            {
                if (DesignNames.Any(name => name.Equals(nextDesignName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    currentNumber++;
                    nextDesignName = defaultDesignNamePrefix + currentNumber;
                }
                else
                {
                    nextNumberIsAvailable = false;
                }
            }
            return nextDesignName;
        }

        /// <summary>
        /// First saves the current design; SaveDesign skips this when that design has no background
        /// media. The data service then creates the new design, and ActiveWallDesignName is re-read
        /// before any message carries it. The output selection is cleared with -1, the name is
        /// stored as last used, and the new design is saved even though empty. Only then do the
        /// switch and preference messages go out.
        /// </summary>
        public void AddNewDesign(string designName, DesignMode designMode, PhysicalWall physicalWall)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            SaveDesign();

            dataService.NewDesign(designName, designMode, physicalWall);

            GetActiveDesign();
            
            localMessenger.Send(new UpdateActiveDesignMessage(ActiveWallDesignName, DesignChangeFlags.NEW_DESIGN_ADDED));

            localMessenger.Send(new UpdateSelectedOutputMessage(-1, OutputChangeFlags.UNDEFINED));

            GetDesignNames();

            SaveLastDesignName();

            SaveDesign(true);

            ResetStatusBars();

            localMessenger.Send(new SwitchDesignMessage());

            localMessenger.Send(new UpdatePreferencesSetttingsMessage(true));

            // For single-view designs, the background media popup is deferred through a worker
            // that marshals back to the UI dispatcher. It therefore opens after this method and
            // its messages have completed.
            if (designMode == DesignMode.SingleView)
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += AddBackgroundMedia_DoWork;
                bw.RunWorkerAsync();
            }
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        /// A null parameter means nothing to rename, so the method returns at once. Otherwise the
        /// data service receives only the new name. The list is reloaded and the last-used name is
        /// stored again, because the stored name has changed.
        /// </summary>
        public void RenameDesign(string parameter)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");
            if (parameter == null)
            {
                this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                return;
            }
            dataService.RenameDesign(parameter);

            GetDesignNames();

            SaveLastDesignName();

            // This instance also receives this message, which runs GetActiveDesign and re-reads
            // ActiveWallDesignName from the data service.
            localMessenger.Send(new UpdateActiveDesignMessage(ActiveWallDesignName, DesignChangeFlags.DESIGN_RENAMED));
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        /// Asks for confirmation, and the deletion happens only inside the callback when the user
        /// confirms. Another design is opened first, so the active design has moved away from the
        /// one being deleted before DeleteDesign is called on the data service.
        /// </summary>
        public void DeleteDesign()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");
            dialogService.ShowMessage(
                (string)Application.Current.Resources["RsDeleteDesignConfirmation"],
                (string)Application.Current.Resources["RsConfirmationTitle"],
                (string)Application.Current.Resources["RsConfirmationYes"],
                (string)Application.Current.Resources["RsConfirmationNo"],
                (confirmed) =>
                {
                    if (confirmed)
                    {
                        // Captured before any switch, because OpenDesign changes
                        // activeWallDesignName.
                        var designToBeDeleted = activeWallDesignName;

                        // Example: with names ["A","B","C"] and "A" active, it opens "B" and then
                        // deletes "A". With "B" active, it opens "A" and then deletes "B". With
                        // only "A" present, it creates a new default-named design first.
                        // OpenDesign saves the outgoing design before switching.
                        if (DesignNames[0].Equals(designToBeDeleted))
                        {
                            if (DesignNames.Count <= 1)
                            {
                                OpenNewDesign();
                            }
                            else
                            {
                                OpenDesign(DesignNames[1]);
                            }
                            dataService.DeleteDesign(designToBeDeleted);
                        }
                        else
                        {
                            OpenDesign(DesignNames[0]);
                            dataService.DeleteDesign(designToBeDeleted);
                        }

                        localMessenger.Send(new UpdateActiveDesignMessage(ActiveWallDesignName, DesignChangeFlags.DESIGN_DELETED));
                    }
                });
            // Runs once ShowMessage returns, whatever the user answers.
            ResetStatusBars();
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        /// The callback handed to the network service in the constructor. It only relays the event
        /// as a messenger message.
        /// </summary>
        private void UpdateNetworkDevices()
        {
            localMessenger.Send(new UpdateNetworkDevicesMessage());
        }

        /// <summary>
        /// Builds a new collection each time instead of clearing the old one, so Set raises a
        /// change notification and bindings receive the new instance.
        /// </summary>
        private void GetDesignNames()
        {
            this.DesignNames = new ObservableCollection<string>();

            foreach(var designName in dataService.GetDesignNames())
            {
                DesignNames.Add(designName);
            }
        }

        private void SaveLastDesignName()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");
            dataService.SaveLastDesignName();
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        /// Mirrors the data service's active design into ActiveWallDesignName and IsMultiViewMode,
        /// using an empty name when there is none, then reloads the design list. Most methods call
        /// it before reading ActiveWallDesignName.
        /// </summary>
        private void GetActiveDesign()
        {
            var design = dataService.GetActiveDesign();
            if (design != null)
            {
                ActiveWallDesignName = design.DesignName;
                IsMultiViewMode = design.DesignMode == DesignMode.MultiViews;
            }
            else
            {
                ActiveWallDesignName = string.Empty;
            }
            GetDesignNames();
        }

        /// <summary>
        /// Reloads the names, then makes the rename and delete commands re-query CanExecute. Both
        /// compare ActiveWallDesignName against DesignNames.
        /// </summary>
        private void RefreshEditMenu()
        {
            GetDesignNames();
            RenameDesignCommand.RaiseCanExecuteChanged();
            DeleteDesignCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Switches to the named design. The outgoing design is saved only when one is active, and
        /// SaveDesign still skips it when it has no background media. After activation, discovery
        /// starts on a thread-pool task while the refresh runs on this thread; the last-used name
        /// is stored and design and network messages are sent. If the design has an active device
        /// config, its first enabled output is selected.
        /// </summary>
        private void OpenDesign(string parameter)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");
            Views.Utils.ShowApplicationWaitCursorUntilIdle();

            if (!string.IsNullOrEmpty(ActiveWallDesignName))
            {
                SaveDesign();
            }

            var designToBeOpened = parameter;

            dataService.OpenDesign(designToBeOpened);

            GetActiveDesign();

            Task.Factory.StartNew(() =>
            {
                networkDevicesService.StartNetworkDevicesDiscovery();
            });

            networkDevicesService.RefreshNetworkDevices();

            SaveLastDesignName();

            localMessenger.Send(new UpdateActiveDesignMessage(ActiveWallDesignName, DesignChangeFlags.DESIGN_SELECTION_CHANGED));

            localMessenger.Send(new UpdateNetworkDevicesMessage());

            var activeDeviceConfig = dataService.GetActiveDeviceConfig();
            if (activeDeviceConfig != null)
            {
                var outputId = activeDeviceConfig.GetFirstEnabledOutputId();
                localMessenger.Send(new UpdateSelectedOutputMessage(outputId, OutputChangeFlags.OUTPUT_SELECTION_CHANGED));

            }

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");

            // May show popups that change output configurations. The SaveDesign that follows
            // stores those changes before the switch and preference messages go out.
            ValidateOutputDetailTimings();

            SaveDesign();

            localMessenger.Send(new SwitchDesignMessage());

            localMessenger.Send(new UpdatePreferencesSetttingsMessage(true));
        }

        /// <summary>
        /// Walks every output of every device config in the active design. Disabled outputs are
        /// marked "Inactive". Enabled outputs whose timing name is in the valid list are left
        /// unchanged. Enabled outputs with any other name receive a replacement.
        /// </summary>
        private void ValidateOutputDetailTimings()
        {
            List<string> validDetailTimingsNames = SettingsServiceInterface.GetValidOutputDetailTimingsNames();

            bool isConfigApplicableForAll = false;
            bool hasCanceled = false;
            string outputTimingValue = validDetailTimingsNames.First();

            foreach (var backgroundMedia in dataService.GetActiveDesign().BackgroundMedias)
            {
                foreach (Device device in backgroundMedia.Devices)
                {
                    foreach (DeviceConfig deviceConfig in device.DeviceConfigList)
                    {
                        for (int j = 0; j < deviceConfig.OutputConfigList.Count; j++)
                        {
                            // The user is asked about each invalid output until they choose
                            // apply-for-all; after that, the last chosen timing is reused without
                            // asking. Once the user cancels, no further popup is shown, and every
                            // remaining invalid enabled output gets "Unknown".
                            if (!validDetailTimingsNames.Contains(deviceConfig.OutputConfigList[j].DetailTimingsName)
                                && deviceConfig.OutputConfigList[j].Enabled)
                            {
                                if (isConfigApplicableForAll == false)
                                {
                                    // The output Id is shown plus one, so the message numbers
                                    // outputs from 1.
                                    String message = String.Format((String)Application.Current.FindResource("RsErrorInvalidDisplayModeConfig")
                                        , device.Name, deviceConfig.OutputConfigList[j].DetailTimingsName, deviceConfig.Name, deviceConfig.OutputConfigList[j].Id + 1);

                                    OutputConfigPopup outputConfigPopup = new OutputConfigPopup(validDetailTimingsNames, message)
                                    {
                                        ShowInTaskbar = false,
                                        Owner = Application.Current.MainWindow,
                                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                                    };

                                    if (hasCanceled == false)
                                    {
                                        outputConfigPopup.ShowDialog();
                                        isConfigApplicableForAll = outputConfigPopup.IsApplicableForAll;
                                        outputTimingValue = outputConfigPopup.SelectedOutputTiming;
                                        hasCanceled = outputConfigPopup.HasCanceled;
                                    }

                                    if (hasCanceled)
                                    {
                                        outputTimingValue = "Unknown";
                                    }
                                }
                                // Reached only for enabled outputs with an invalid name. Valid
                                // enabled outputs skip both branches and keep their timing.
                                deviceConfig.OutputConfigList[j].DetailTimingsName = outputTimingValue;
                            }
                            else if (!deviceConfig.OutputConfigList[j].Enabled)
                            {
                                deviceConfig.OutputConfigList[j].DetailTimingsName = "Inactive";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the first name of the form prefix plus i that is not in DesignNames, for i from 1
        /// to Count+1. At most Count names can be taken, so one of the Count+1 candidates is always
        /// free. Example: names "New Design 1" and "New Design 3" give "New Design 2". Unlike
        /// GenerateNextDefaultDesignName, it uses the bound DefaultDesignNamePrefix and a
        /// case-sensitive Contains.
        /// </summary>
        private void OpenNewDesign()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            String designName = "";
            for (int i = 1; i <= DesignNames.Count + 1; i++)
            {
                designName = DefaultDesignNamePrefix + i;
                if (!DesignNames.Contains(designName))
                {
                    break;
                }
            }
            Views.Utils.ShowApplicationWaitCursorUntilIdle();

            // Always a single-view design on a 300 × 200 centimetre wall. It is saved below even
            // though it has no background media yet.
            dataService.NewDesign(designName, DesignMode.SingleView, new PhysicalWall(300.0, 200.0, UnitMeasurement.Centimeter));
            
            SaveLastDesignName();

            SaveDesign(true);

            this.localMessenger.Send(new UpdateActiveDesignMessage(ActiveWallDesignName, DesignChangeFlags.DESIGN_SELECTION_CHANGED));
            
            this.localMessenger.Send(new UpdateSelectedOutputMessage(-1, OutputChangeFlags.UNDEFINED));

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        /// Clears both status bar texts on the DeviceWallPanel reached through a newly created
        /// ViewModelLocator.
        /// </summary>
        private void ResetStatusBars()
        {
            ViewModelLocator vm = new ViewModelLocator();
            vm.DeviceWallPanel.PhysicalViewStatusBarText = "";
            vm.DeviceWallPanel.SourceViewStatusBarText = "";
        }

        //NewDesignCommand
        private void NewDesign(string parameter)
        {
            // The wall is fixed at 300 × 200 centimetres here; the DefaultPhysicalViewWidth and
            // DefaultPhysicalViewHeight preferences are not read.
            var designName = parameter;

            AddNewDesign(designName, DesignMode.SingleView, new PhysicalWall(300.0, 200.0, UnitMeasurement.Centimeter));
        }

        /// <summary>
        /// Uses the same pattern as WorkerShowNewDesignPopup: the worker thread only invokes the
        /// popup on the UI dispatcher and waits for it to close.
        /// </summary>
        private void AddBackgroundMedia_DoWork(object sender, DoWorkEventArgs e)
        {

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var newBackgroundMediaPopup = new NewBackgroundMediaPopup()
                {
                    ShowInTaskbar = false,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                newBackgroundMediaPopup.ShowDialog();
            })); 

        }

        //NewDesignCommand, CanExecute
        private bool NewDesignCanExecute(string parameter)
        {
            // Null returns false with no alert. Other rejections each show an alert: first a
            // duplicate or blank name, then a pattern failure. For a pattern failure, the length
            // bounds decide which message is shown. Example: "A&B" fails the pattern but has an
            // allowed length, so it gets the non-alphanumeric message.
            if (parameter == null)
            {
                return false;
            }
            if (DesignNameExists(parameter) || parameter.Trim() == "")
            {
                NewDesignAlertControl.ShowErrorAlert((String)Application.Current.FindResource("RsInvalidDesignName"), 5);
                return false;
            }
            // Note the inverted sense: true here means the name failed the allowed pattern.
            if (ValidateDesignName(parameter))
            {
                if(parameter.Length < Constants.MIN_DESIGN_NAME_LENGTH || parameter.Length > Constants.MAX_DESIGN_NAME_LENGTH)
                {
                    NewDesignAlertControl.ShowErrorAlert((String)Application.Current.FindResource("RsInvalidDesignNameLengthError"), 5);
                    return false;
                }
                NewDesignAlertControl.ShowErrorAlert((String)Application.Current.FindResource("RsNonAlphanumericDesignNameError"), 5);
                return false;
            }
            return true;
        }

        private bool ValidateDesignName(string designName)
        {
            // Case-insensitive pattern of 1 to 64 characters. It excludes control characters and \
            // ? * : " ; | / < > ! @ # $ % ^ & ( ) +, names that start with a dot, and reserved
            // device names (CON, PRN, AUX, NUL, or COM or LPT with a digit), with or without an
            // extension. Example: "Lobby Wall" matches and returns false; "COM1.txt" does not
            // match and returns true.
            Regex isValidFileName = new Regex(@"(?i)^(?!^(PRN|AUX|NUL|CON|COM\d|LPT\d|\..*)(\..+)?$)[^\x00-\x1f\\?*:\"";|/<>!@#$%^&()+]{1,64}$");
            if (isValidFileName.IsMatch(designName))
            {
                return false;
            }
            return true;
        }

        private bool DesignNameExists(string designName)
        {
            // Only the candidate is trimmed, and the comparison ignores case. Example: "  wall a "
            // matches a stored "Wall A".
            string designNameToBeCompared = designName.Trim();
            foreach (string name in DesignNames)
            {
                if (name.Equals(designNameToBeCompared, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        //CloseDesignCommand
        private void CloseDesign()
        {
            // Does nothing without an active design. Otherwise it sends DesignClosingMessage, then
            // waits while IsBezelSettingInLiveMode stays true, checking once a second at most 10
            // times, about ten seconds in all. Only UpdateBezelModeMessage clears that flag. It
            // then saves, even an empty design, and opens the first design unless that one is
            // already active, in which case it stays open.
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // Return if there's nothing to close
            if (string.IsNullOrEmpty(ActiveWallDesignName))
            {
                this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                return;
            }

            localMessenger.Send(new DesignClosingMessage());

            int numTimeOut = 10;

            while (IsBezelSettingInLiveMode && numTimeOut > 0)
            {
                numTimeOut--;
#pragma warning disable GAM0002 // Blocking call
                System.Threading.Thread.Sleep(1000);
#pragma warning restore GAM0002 // Blocking call
            }
            
            SaveDesign(true);

            // Open the first design if it is not the active one
            if (DesignNames.Count > 0 && !ActiveWallDesignName.Equals(DesignNames[0]))
            {
                OpenDesign(DesignNames[0]);
            }

            ResetStatusBars();

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        /// Re-reads the active design first, so ActiveWallDesignName is current for the message
        /// below. With no active design, or one without background media, nothing is saved unless
        /// saveEmptyDesign is true; true reaches dataService.SaveDesign even when no design is
        /// active. The SAVE_DESIGN_REQUIRED message is also received by this instance.
        /// </summary>
        private void SaveDesign(bool saveEmptyDesign = false)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            GetActiveDesign();

            var activeDesign = dataService.GetActiveDesign();

            if (activeDesign == null || activeDesign.BackgroundMedias.Count == 0)
            {
                if (!saveEmptyDesign)
                {
                    this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                    return;
                }
            }

            dataService.SaveDesign();
           
            localMessenger.Send(new UpdateActiveDesignMessage(ActiveWallDesignName, DesignChangeFlags.SAVE_DESIGN_REQUIRED));
            
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        /// Command entry point for help. It uses the same page lookup as the ShowHelpMessage path.
        /// </summary>
        private void ShowHelpWindowCommand(string parameter)
        {
            ShowHelp(parameter);
        }

        private bool RenameDesignCanExecute(string parameter)
        {
            // A null parameter only decides whether rename is enabled: it is, when the active
            // design is in the list.
            if (parameter == null)
            {
                return DesignNameExists(ActiveWallDesignName);
            }

            // Rejects a new name already in the list (including the active name itself in any
            // case), an active design missing from the list, or a blank name. The same pattern and
            // length checks as in NewDesignCanExecute follow, with alerts on
            // RenameDesignAlertControl.
            if (DesignNameExists(parameter)
                || !DesignNameExists(ActiveWallDesignName)
                || parameter.Trim() == "")
            {
                RenameDesignAlertControl.ShowErrorAlert((String)Application.Current.FindResource("RsInvalidDesignNameError"), 5);
                return false;
            }
            if (ValidateDesignName(parameter))
            {
                if (parameter.Length < Constants.MIN_DESIGN_NAME_LENGTH || parameter.Length > Constants.MAX_DESIGN_NAME_LENGTH)
                {
                    RenameDesignAlertControl.ShowErrorAlert((String)Application.Current.FindResource("RsInvalidDesignNameLengthError"), 5);
                    return false;
                }
                RenameDesignAlertControl.ShowErrorAlert((String)Application.Current.FindResource("RsNonAlphanumericDesignNameError"), 5);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Delete is enabled only while the active design's name appears in DesignNames, compared
        /// ignoring case.
        /// </summary>
        private bool DeleteDesignCanExecute()
        {
            if (DesignNameExists(ActiveWallDesignName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The message's contents are ignored; the handler always re-reads the active design from
        /// the data service.
        /// </summary>
        private void UpdateActiveDesign(UpdateActiveDesignMessage message)
        {
            GetActiveDesign();
        }

        private void ShowHelpWindow(ShowHelpMessage message)
        {
            ShowHelp(message.PageName);
        }

        /// <summary>
        /// Maps a page name to a help resource. A name not listed leaves the path empty, and
        /// nothing is shown. The help window opens with Show, not ShowDialog, so the main window
        /// stays usable while help is open.
        /// </summary>
        private void ShowHelp(string parameter)
        {
            String urlRelativePath = "";
            if (parameter == "DeviceDataTransferTab")
            {
                urlRelativePath = Application.Current.FindResource("RsHelpDeviceDataTransfer") as string;
            }
            if (parameter == "OutputTab")
            {
                urlRelativePath = Application.Current.FindResource("RsHelpOutputSettings") as string;
            }
            if (parameter == "NetworkTab")
            {
                urlRelativePath = Application.Current.FindResource("RsHelpNetwork") as string;
            }
            if (parameter == "InputTab")
            {
                urlRelativePath = Application.Current.FindResource("RsHelpInputSettings") as string;
            }
            if (parameter == "DeviceManagementTab")
            {
                urlRelativePath = Application.Current.FindResource("RsHelpDeviceManagement") as string;
            }
            if (parameter == "MainWindow")
            {
                urlRelativePath = Application.Current.FindResource("RsHelpOverview") as string;
            }

            if (urlRelativePath != "")
            {
                HelpControl helpControl = HelpControl.GetInstance();
                helpControl.ApplyUrl(urlRelativePath);
                helpControl.ShowInTaskbar = false;
                helpControl.Owner = Application.Current.MainWindow;
                helpControl.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                helpControl.Show();
                helpControl.Focus();
            }
        }

        #region Manage Devices

        /// <summary>
        /// Each manage popup is a new modal window owned by the main window and centred on it.
        /// ShowDialog blocks until it closes.
        /// </summary>
        private void ManageMonitorInformation()
        {
            Window monitorManagement = new MonitorManagementPopup();
            monitorManagement.ShowInTaskbar = false;
            monitorManagement.Owner = Application.Current.MainWindow;
            monitorManagement.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            monitorManagement.ShowDialog();
        }

        private void ManageInputInformation()
        {
            Window inputManagement = new InputManagementPopup();
            inputManagement.ShowInTaskbar = false;
            inputManagement.Owner = Application.Current.MainWindow;
            inputManagement.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            inputManagement.ShowDialog();
        }

        private void ManageOutputInformation()
        {
           Window outputManagement = new OutputManagementPopup();
            outputManagement.ShowInTaskbar = false;
            outputManagement.Owner = Application.Current.MainWindow;
            outputManagement.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            outputManagement.ShowDialog();
        }

        #endregion
        #region
        /// <summary>
        /// Passes the message's type, text and duration to the main alert unchanged.
        /// </summary>
        private void ShowAlert(ShowAlertMessage message)
        {
            MainAlertControl.ShowAlert(message.AlertType, message.Message, message.Duration);
        }
        #endregion
        #region

        /// <summary>
        /// The only place that writes IsBezelSettingInLiveMode. CloseDesign's wait loop ends early
        /// only when this message clears it.
        /// </summary>
        private void UpdateBezelMode(UpdateBezelModeMessage message)
        {
            IsBezelSettingInLiveMode = message.IsBezelInLiveMode;
        }

        #endregion

        #region PhysicalViewSettings

        /// <summary>
        /// Opens the resize popup modally and returns once it closes.
        /// </summary>
        private void ResizePhysicalWall()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");
            var resizePhysicalWallPopup = new ResizePhysicalWallPopup()
            {
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            resizePhysicalWallPopup.ShowDialog();
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        /// Runs when the unit selection changes before it is saved. Width and height are first
        /// capped at 999999.99 millimetres expressed in the old unit, then converted from the old
        /// unit to the new one and truncated, not rounded, to two decimals (12.3456 becomes 12.34).
        /// Updating the previous unit afterwards makes a repeat call with the same unit do nothing,
        /// and a further change converts from the unit just applied.
        /// </summary>
        private void PreviewPhysicalViewUnitMeasurement()
        {
            if (PreviousPhysicalViewUnitMeasurement != PhysicalViewUnitMeasurement)
            {
                double maxUnitWidth = UnitMeasurementHelper.ConvertToUnitMeasurement(999999.99, UnitMeasurement.Millimeter, PreviousPhysicalViewUnitMeasurement);
                double maxUnitHeight = UnitMeasurementHelper.ConvertToUnitMeasurement(999999.99, UnitMeasurement.Millimeter, PreviousPhysicalViewUnitMeasurement);
                if (DefaultPhysicalViewWidth > maxUnitWidth)
                {
                    DefaultPhysicalViewWidth = Convert.ToDouble(maxUnitWidth);
                }
                if (DefaultPhysicalViewHeight > maxUnitHeight)
                {
                    DefaultPhysicalViewHeight = Convert.ToDouble(maxUnitHeight);
                }

                DefaultPhysicalViewWidth = UnitMeasurementHelper.ConvertToUnitMeasurement(DefaultPhysicalViewWidth, PreviousPhysicalViewUnitMeasurement, PhysicalViewUnitMeasurement);
                DefaultPhysicalViewWidth = (Math.Truncate(DefaultPhysicalViewWidth * 100) / 100);

                DefaultPhysicalViewHeight = UnitMeasurementHelper.ConvertToUnitMeasurement(DefaultPhysicalViewHeight, PreviousPhysicalViewUnitMeasurement, PhysicalViewUnitMeasurement);
                DefaultPhysicalViewHeight = (Math.Truncate(DefaultPhysicalViewHeight * 100) / 100);

                PreviousPhysicalViewUnitMeasurement = PhysicalViewUnitMeasurement;
            }
        }

        /// <summary>
        /// Each Set method persists its bound value and then sends
        /// UpdatePreferencesSetttingsMessage with false. Design operations send the same message
        /// with true.
        /// </summary>
        private void SetPhysicalViewUnitMeasurement()
        {
            UserPreferencesHelper.GetInstance().SetPhysicalViewUnitMeasurement(PhysicalViewUnitMeasurement);
            localMessenger.Send(new UpdatePreferencesSetttingsMessage(false));
        }

        private void SetDefaultPhysicalViewWidth()
        {
            UserPreferencesHelper.GetInstance().SetDefaultPhysicalViewWidth(DefaultPhysicalViewWidth);
            localMessenger.Send(new UpdatePreferencesSetttingsMessage(false));
        }

        private void SetDefaultPhysicalViewHeight()
        {
            UserPreferencesHelper.GetInstance().SetDefaultPhysicalViewHeight(DefaultPhysicalViewHeight);
            localMessenger.Send(new UpdatePreferencesSetttingsMessage(false));
        }

        #endregion

        #region NetworkSettings

        /// <summary>
        /// When several items are added, the last one wins. DefaultMonitorInfo becomes the first
        /// MonitorDB entry whose manufacturer matches under the current culture, ignoring case,
        /// which means the first listed model of that manufacturer. First throws if nothing
        /// matches, but the manufacturer list is derived from the same MonitorDB load.
        /// </summary>
        private void PreviewDefaultMonitorManufacturer(SelectionChangedEventArgs eventArgs)
        {
            string selectedMonitorManufacturer = "Generic";
            if (eventArgs.AddedItems.Count > 0)
            {
                foreach (string selectedItem in eventArgs.AddedItems)
                {
                    selectedMonitorManufacturer = selectedItem;
                }
                DefaultMonitorInfo = MonitorDB.First(x => x.Manufacturer.Equals(selectedMonitorManufacturer, StringComparison.CurrentCultureIgnoreCase));

            }
        }

        /// <summary>
        /// Persisted through the settings service rather than UserPreferencesHelper, matching where
        /// GetLatestPreferenceSettings reads it.
        /// </summary>
        private void SetDefaultMonitorInfo()
        {
            settingsService.SetDefaultMonitorInfo(DefaultMonitorInfo);
            localMessenger.Send(new UpdatePreferencesSetttingsMessage(false));
        }

        /// <summary>
        /// An empty selection is ignored. The entry is looked up by Id, so DefaultMonitorInfo
        /// becomes the instance held in MonitorDB rather than the event's item.
        /// </summary>
        private void PreviewDefaultMonitorModel(SelectionChangedEventArgs eventArgs)
        {
            if (eventArgs.AddedItems.Count == 0)
            {
                return;
            }

            string defaultMonitorId = (eventArgs.AddedItems[0] as MonitorInfo).Id;

            DefaultMonitorInfo = this.MonitorDB.First(x => x.Id.Equals(defaultMonitorId, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Validates the text of the TextBox that raised the event. If valid, it dismisses the
        /// alert and marks the prefix valid; overall validity becomes true only if the device
        /// prefix is also valid. If invalid, both flags go false and the validator's error is
        /// shown. Example: while the device prefix is invalid, a valid design prefix leaves
        /// ArePreferenceSettingsValid false.
        /// </summary>
        private void PreviewDefaultDesignNamePrefix(TextChangedEventArgs eventArgs)
        {
            TextBox explorerDesignNameBox = eventArgs.Source as TextBox;
            var results = new DesignNamePrefixValidator().Validate(explorerDesignNameBox.Text, CultureInfo.InvariantCulture);
            if (results == ValidationResult.ValidResult)
            {
                PreferencesSettingsAlertControl.Dismiss();
                IsDefaultDesignNamePrefixValid = true;
                if (this.IsDefaultDeviceNamePrefixValid)
                {
                    ArePreferenceSettingsValid = true;
                }
            }
            else
            {
                IsDefaultDesignNamePrefixValid = false;
                ArePreferenceSettingsValid = false;
                PreferencesSettingsAlertControl.ShowErrorAlert(results.ErrorContent as string, 5);
            }
        }

        private void SetDefaultDesignNamePrefix()
        {
            UserPreferencesHelper.GetInstance().SetDefaultDesignNamePrefix(DefaultDesignNamePrefix);
            localMessenger.Send(new UpdatePreferencesSetttingsMessage(false));
        }

        private void SetDefaultExpanderState()
        {
            UserPreferencesHelper.GetInstance().SetDefaultExpanderState(DefaultExpanderState);
            localMessenger.Send(new UpdatePreferencesSetttingsMessage(false));
        }

        /// <summary>
        /// Sends UpdateViewPerspectiveSettingMessage instead of the general preferences message.
        /// </summary>
        private void SetDefaultViewPerspective()
        {
            UserPreferencesHelper.GetInstance().SetDefaultViewPerspective(DefaultViewPerspective);
            localMessenger.Send(new UpdateViewPerspectiveSettingMessage());
        }

        /// <summary>
        /// Mirrors PreviewDefaultDesignNamePrefix, using NameValidator and a fixed error message
        /// resource in place of the validator's own text.
        /// </summary>
        private void PreviewDefaultDeviceNamePrefix(TextChangedEventArgs eventArgs)
        {
            TextBox defaultDeviceNamePrefixBox = eventArgs.Source as TextBox;
            if (new NameValidator().Validate(defaultDeviceNamePrefixBox.Text, CultureInfo.InvariantCulture) == ValidationResult.ValidResult)
            {
                PreferencesSettingsAlertControl.Dismiss();
                IsDefaultDeviceNamePrefixValid = true;
                if (this.IsDefaultDesignNamePrefixValid)
                {
                    ArePreferenceSettingsValid = true;
                }
            }
            else
            {
                IsDefaultDeviceNamePrefixValid = false;
                ArePreferenceSettingsValid = false;
                PreferencesSettingsAlertControl.ShowErrorAlert((String)Application.Current.FindResource("RsInvalidDefaultDeviceNamePrefixError"), 5);
            }
        }

        private void SetDefaultDeviceNamePrefix()
        {
            UserPreferencesHelper.GetInstance().SetDefaultDeviceNamePrefix(DefaultDeviceNamePrefix);
            localMessenger.Send(new UpdatePreferencesSetttingsMessage(false));
        }

        #endregion

        #region CanvasSettings

        /// <summary>
        /// Persists the snapping flag and notifies listeners in the same way as the other Set
        /// methods.
        /// </summary>
        private void SetSnappingOnWallElementsEnabled()
        {
            UserPreferencesHelper.GetInstance().SetSnappingOnWallElementsEnabled(SnappingOnWallElementsEnabled);
            localMessenger.Send(new UpdatePreferencesSetttingsMessage(false));
        }

        /// <summary>
        /// Sends IsLeftPanelOverCanvasMessage rather than the general preferences message.
        /// </summary>
        private void SetLeftPanelOverCanvasValue()
        {
            UserPreferencesHelper.GetInstance().SetLeftPanelOverCanvas(IsLeftPanelOverCanvas);
            localMessenger.Send(new IsLeftPanelOverCanvasMessage());
        }

        #endregion
    }
}
