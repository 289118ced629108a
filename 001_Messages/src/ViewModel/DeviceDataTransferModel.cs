/*
 * Keeps the list of physical devices found on the network and the virtual devices of the active
 * wall design, maps one to the other, and uploads or downloads device configuration through
 * IWallDesignService. View commands and messages from the shared IMessenger drive it. Long work
 * runs on Task.Run and reports back through AlertControl, the overlay flags and further messages.
 * After an upload attempt, a timer and a BackgroundWorker keep querying INetworkDevicesService for
 * the target serials until none is missing, and publish UpdateDeviceReachableStateMessage.
 * DesignMode decides the targets: the DeviceAssociation dictionary in SingleView, the checked
 * physical devices in MultiViews.
 */
namespace RaldaZa.ViewModel
{
    #region Using Directives

    using QH2GOLogger;

    using RaldaZa.Model;
    using RaldaZa.Views.UISettings;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;

    using RaldaZa.ViewModel.Messages.DeviceDataTransfer;

    using SelraVio;

    using DeviceAssociation = SelraVio.DeviceAssociation;
    using DeviceInfo = SelraVio.DeviceInfo;
    using RaldaZa.Messages;

    #endregion

    /// <summary>
    ///     This class contains properties that the main View can data bind to.
    ///     <para>Use the <strong>mvvminpc</strong> snippet to add ViewModel properties.</para>
    ///     <para>You can also use Blend to data bind with the tool's support.</para>
    ///     <para>See http://www.galasoft.ch/mvvm</para>
    /// </summary>
    public class DeviceDataTransferModel : ViewModelBase, IDeviceDataTransferModel
    {
        #region Private Fields

        /// <summary>
        ///     The logger
        /// </summary>
        private static ILogger log = LogManager.GetLoggerByName("PowerwallUILog.log");

        /// <summary>
        ///     The data service
        /// </summary>
        private readonly IWallDesignService dataService;

        /// <summary>
        ///     The dialog service
        /// </summary>
        private readonly IInternalDialogService dialogService;

        /// <summary>
        ///     The network devices service
        /// </summary>
        private readonly INetworkDevicesService networkDevicesService;

        /// <summary>
        ///     The alert control
        /// </summary>
        private Alert alertControl;

        /// <summary>
        ///     The loading overlay visible
        /// </summary>
        private bool loadingOverlayVisible = false;

        /// <summary>
        ///     The physical devices expander state
        /// </summary>
        private ExpanderState physicalDevicesExpanderState = ExpanderState.Collapsed;

        /// <summary>
        ///     The device association expander state
        /// </summary>
        private ExpanderState deviceAssociationExpanderState = ExpanderState.Collapsed;

        /// <summary>
        ///     The down loading overlay visible
        /// </summary>
        private bool downLoadingOverlayVisible = false;

        /// <summary>
        ///     The up loading overlay visible
        /// </summary>
        private bool upLoadingOverlayVisible = false;

        /// <summary>
        ///     The observable devices information
        /// </summary>
        private ObservableCollection<DeviceInfo> observableDevicesInfo;

        /// <summary>
        ///     The cached network device serial numbers
        /// </summary>
        private ObservableCollection<string> cachedNetworkDeviceSerialNumbers;

        /// <summary>
        ///     The failed device serial number
        /// </summary>
        private string failedDeviceSerialNumber;

        /// <summary>
        ///     The device association list
        /// </summary>
        private ObservableCollection<SelraVio.DeviceAssociation> deviceAssociationList;

        /// <summary>
        ///     The unreachable devices check worker
        /// </summary>
        private BackgroundWorker unreachableDevicesCheckWorker;

        /// <summary>
        ///     The unreachable devices check timer
        /// </summary>
        private System.Timers.Timer unreachableDevicesCheckTimer;

        /// <summary>
        ///     The unreachable device serial numbers
        /// </summary>
        private List<string> unreachableDeviceSerialNumbers;

        /// <summary>
        ///     The design mode
        /// </summary>
        private DesignMode designMode;

        /// <summary>
        ///     The device association identifier list
        /// </summary>
        private ObservableCollection<string> deviceAssociationIdList;

        /// <summary>
        ///     The virtual devices
        /// </summary>
        private ObservableCollection<VirtualDeviceIdAndName> virtualDevices;

        /// <summary>
        ///     The failed device serial number list
        /// </summary>
        private List<string> failedDeviceSerialNumberList = new List<string>();

        /// <summary>
        ///     The are all devices associated
        /// </summary>
        private bool areAllDevicesAssociated;

        /// <summary>
        ///     The directionary which supports the array of Alphabet
        /// </summary>
        private static char[] alphabetArray = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();

        /// <summary>
        /// Messenger given to the constructor. It carries the messages this view model registers
        /// for and every message it sends. Some of its own messages come back to it, such as
        /// UpdateSelectedDeviceInfoMessage, UpdateNetworkDevicesMessage and
        /// UpdateActiveDeviceMessage, so sending one of them can run a handler in this class.
        /// </summary>
        private IMessenger localMessenger;
        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the value of display mode.
        /// </summary>
        /// <value>
        ///     The value of display mode.
        /// </value>
        public DesignMode DesignMode
        {
            get
            {
                return this.designMode;
            }
            set
            {
                // Set raises PropertyChanged only when the value differs. DesignMode picks the
                // upload path, the download source and the serials the reachability worker
                // watches: the association dictionary values in SingleView, the checked physical
                // devices in MultiViews.
                this.Set(ref this.designMode, value);
            }
        }        
        
        /// <summary>
        ///     Gets the state of physical devices expander.
        /// </summary>
        /// <value>
        ///     The state of physical devices expander.
        /// </value>
        public ExpanderState PhysicalDevicesExpanderState
        {
            get
            {
                return this.physicalDevicesExpanderState;
            }
            set
            {
                // Set with broadcast false raises PropertyChanged for the named property and sends
                // no PropertyChangedMessage through the messenger; the other bindable properties
                // below follow the same pattern.
                this.Set(ref this.physicalDevicesExpanderState, value, false, "PhysicalDevicesExpanderState");
            }
        }

        /// <summary>
        ///     Gets the state of device association expander.
        /// </summary>
        /// <value>
        ///     The state of device association expander.
        /// </value>
        public ExpanderState DeviceAssociationExpanderState
        {
            get
            {
                return this.deviceAssociationExpanderState;
            }
            set
            {
                this.Set(ref this.deviceAssociationExpanderState, value, false, "DeviceAssociationExpanderState");
            }
        }

        /// <summary>
        ///     Gets the alert control.
        /// </summary>
        /// <value>
        ///     The alert control.
        /// </value>
        public Alert AlertControl
        {
            get
            {
                return this.alertControl;
            }
            set
            {
                // One Alert instance is created in the constructor. Methods running on pool
                // threads and the worker call its Show methods directly, so every success or error
                // report in this class goes through this object.
                this.Set(ref this.alertControl, value, false, "AlertControl");
            }
        }

        /// <summary>
        ///     Gets or sets the observable devices information.
        /// </summary>
        /// <value>
        ///     The observable devices information.
        /// </value>
        public ObservableCollection<DeviceInfo> ObservableDevicesInfo
        {
            get
            {
                return this.observableDevicesInfo;
            }
            set
            {
                // Physical devices known to this view. Each item's IsSelected flag is the checkbox
                // state read by the MultiViews upload, the locate and lock commands, the download
                // source choice and the reachability worker.
                this.Set(ref this.observableDevicesInfo, value, false, "ObservableDevicesInfo");
            }
        }

        /// <summary>
        ///     Gets or sets the cached network device serial numbers.
        /// </summary>
        /// <value>
        ///     The cached devices IDS.
        /// </value>
        public ObservableCollection<string> CachedNetworkDeviceSerialNumbers
        {
            get
            {
                return this.cachedNetworkDeviceSerialNumbers;
            }
            set
            {
                // Serials loaded by GetNetworkDevices or found by IP search, each added only once.
                // A serial leaves this list only when an upload or download fails for it;
                // refreshes never remove entries.
                this.Set(ref this.cachedNetworkDeviceSerialNumbers, value, false, "CachedNetworkDeviceSerialNumbers");
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [loading overlay visible].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [loading overlay visible]; otherwise, <c>false</c>.
        /// </value>
        public bool LoadingOverlayVisible
        {
            get
            {
                return this.loadingOverlayVisible;
            }
            set
            {
                // Raised during device searches. It is set from pool threads inside Task.Run and
                // lowered later on the caller's thread.
                this.Set(ref this.loadingOverlayVisible, value, false, "LoadingOverlayVisible");
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [down loading overlay visible].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [down loading overlay visible]; otherwise, <c>false</c>.
        /// </value>
        public bool DownLoadingOverlayVisible
        {
            get
            {
                return this.downLoadingOverlayVisible;
            }
            set
            {
                this.Set(ref this.downLoadingOverlayVisible, value, false, "DownLoadingOverlayVisible");
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [up loading overlay visible].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [up loading overlay visible]; otherwise, <c>false</c>.
        /// </value>
        public bool UpLoadingOverlayVisible
        {
            get
            {
                return this.upLoadingOverlayVisible;
            }
            set
            {
                // Set true by the upload confirmation callback and set false by whichever upload
                // path ends, success or failure.
                this.Set(ref this.upLoadingOverlayVisible, value, false, "UpLoadingOverlayVisible");
            }
        }

        /// <summary>
        ///     Gets or sets the device association list.
        /// </summary>
        /// <value>
        ///     The device association list.
        /// </value>
        public ObservableCollection<SelraVio.DeviceAssociation> DeviceAssociationList
        {
            get
            {
                return this.deviceAssociationList;
            }
            set
            {
                // Rebuilt from the DeviceAssociation dictionary in UpdateDeviceAssociation and
                // pruned when virtual devices leave the design. Its count is compared with
                // VirtualDevices to compute AreAllDevicesAssociated.
                this.Set(ref this.deviceAssociationList, value, false, "DeviceAssociationList");
            }
        }

        /// <summary>
        ///     Gets or sets the device association identifier list.
        /// </summary>
        /// <value>
        ///     The device association identifier list.
        /// </value>
        public ObservableCollection<string> DeviceAssociationIdList
        {
            get
            {
                return this.deviceAssociationIdList;
            }
            set
            {
                // One letter label per virtual device, rebuilt by RefreshDevicesIdList whenever
                // VirtualDevices gains or loses members.
                this.Set(ref this.deviceAssociationIdList, value, false, "DeviceAssociationIdList");
            }
        }

        /// <summary>
        ///     Gets or sets the virtual devices.
        /// </summary>
        /// <value>
        ///     The virtual devices.
        /// </value>
        public ObservableCollection<VirtualDeviceIdAndName> VirtualDevices
        {
            get
            {
                return this.virtualDevices;
            }
            set
            {
                // Ordered virtual devices of the active design. Resyncs keep existing items in
                // place and append new ones, so order set by the move commands survives, and the
                // first entry is the configuration sent to every checked device in MultiViews.
                this.Set(ref this.virtualDevices, value, false, "VirtualDevices");
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [are all devices associated].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [are all devices associated]; otherwise, <c>false</c>.
        /// </value>
        public bool AreAllDevicesAssociated
        {
            get
            {
                return this.areAllDevicesAssociated;
            }
            set
            {
                // True only when at least one virtual device exists and the association list has
                // the same count; recomputed after every association or virtual-device change.
                this.Set(ref this.areAllDevicesAssociated, value, false, "AreAllDevicesAssociated");
            }
        }

        /// <summary>
        ///     Gets or sets the device association.
        /// </summary>
        /// <value>
        ///     The device association.
        /// </value>
        public Dictionary<string, string> DeviceAssociation { get; set; }

        /// <summary>
        ///     Gets the upload device command.
        /// </summary>
        /// <value>
        ///     The upload device command.
        /// </value>
        public RelayCommand UploadDeviceCommand
        {
            // Each command property is assigned once in the constructor; the private setter keeps
            // bindings on the same instances.
            get;
            private set;
        }

        /// <summary>
        ///     Gets the download device command.
        /// </summary>
        /// <value>
        ///     The download device command.
        /// </value>
        public RelayCommand DownloadDeviceCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the send help message command.
        /// </summary>
        /// <value>
        ///     The send help message command.
        /// </value>
        public RelayCommand SendHelpMessageCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the select device information command.
        /// </summary>
        /// <value>
        ///     The select device information command.
        /// </value>
        public RelayCommand<string> SelectDeviceInfoCommand
        {
            // The parameter is the serial number of the physical device to select in the service.
            get;
            private set;
        }

        /// <summary>
        ///     Gets the search for device by ip address or serial command.
        /// </summary>
        /// <value>
        ///     The search for device by ip address or serial command.
        /// </value>
        public RelayCommand<string> SearchForDeviceByIpAddressOrSerialCommand
        {
            // The parameter is the raw search text; the handler trims it and picks a serial or an
            // IP search.
            get;
            private set;
        }

        /// <summary>
        ///     Gets the start locate selected device command.
        /// </summary>
        /// <value>
        ///     The start locate selected device command.
        /// </value>
        public RelayCommand StartLocateSelectedDeviceCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the stop locate selected device command.
        /// </summary>
        /// <value>
        ///     The stop locate selected device command.
        /// </value>
        public RelayCommand StopLocateSelectedDeviceCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the lock selected device buttons command.
        /// </summary>
        /// <value>
        ///     The lock selected device buttons command.
        /// </value>
        public RelayCommand LockSelectedDeviceButtonsCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the unlock selected device buttons command.
        /// </summary>
        /// <value>
        ///     The unlock selected device buttons command.
        /// </value>
        public RelayCommand UnlockSelectedDeviceButtonsCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the get selected device locate status command.
        /// </summary>
        /// <value>
        ///     The get selected device locate status command.
        /// </value>
        public RelayCommand GetSelectedDeviceLocateStatusCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the get selected device buttons lock status command.
        /// </summary>
        /// <value>
        ///     The get selected device buttons lock status command.
        /// </value>
        public RelayCommand GetSelectedDeviceButtonsLockStatusCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the update single view multiple device selection command.
        /// </summary>
        /// <value>
        ///     The update single view multiple device selection command.
        /// </value>
        public RelayCommand UpdateSingleViewMultipleDeviceSelectionCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the move associated device down command.
        /// </summary>
        /// <value>
        ///     The move associated device down command.
        /// </value>
        public RelayCommand<int> MoveAssociatedDeviceDownCommand
        {
            // The parameter is a position in VirtualDevices.
            get;
            private set;
        }

        /// <summary>
        ///     Gets the move associated device up command.
        /// </summary>
        /// <value>
        ///     The move associated device up command.
        /// </value>
        public RelayCommand<int> MoveAssociatedDeviceUpCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the update device association command.
        /// </summary>
        /// <value>
        ///     The update device association command.
        /// </value>
        public RelayCommand<Dictionary<string, string>> UpdateDeviceAssociationCommand
        {
            // The parameter maps virtual device id to physical serial number.
            get;
            private set;
        }

        #endregion        


        #region Constructors


        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceDataTransferModel" /> class.
        /// </summary>
        /// <param name="dataService">The data service.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="networkDevicesService">The network devices service.</param>
        /// <param name="msgr">The messenger.</param>
        public DeviceDataTransferModel(
            IWallDesignService dataService,
            IInternalDialogService dialogService,
            INetworkDevicesService networkDevicesService,
            IMessenger msgr)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // Applies the user's default expander state at start-up. It only reads the preferences
            // singleton, so running before the services are stored is fine.
            this.UpdatePreferencesSettings(true);
            this.dataService = dataService;
            this.dialogService = dialogService;
            this.networkDevicesService = networkDevicesService;

            // Created before any command exists, since every command path reports through it.
            this.AlertControl = new Alert();

            this.DeviceAssociation = new Dictionary<string, string>();
            this.ObservableDevicesInfo = new ObservableCollection<DeviceInfo>();
            // The handler is attached to this first collection instance. Every add, remove or
            // reset on it sends UpdatePhysicalDeviceCountsMessage.
            this.ObservableDevicesInfo.CollectionChanged += this.ObservableDevicesInfo_CollectionChanged;
            this.CachedNetworkDeviceSerialNumbers = new ObservableCollection<string>();
            this.DeviceAssociationList = new ObservableCollection<SelraVio.DeviceAssociation>();
            this.DeviceAssociationIdList = new ObservableCollection<string>();
            this.VirtualDevices = new ObservableCollection<VirtualDeviceIdAndName>();            
            // Shared by the worker thread, the timer callback and the association methods. It
            // holds the target serials the last check could not find.
            this.unreachableDeviceSerialNumbers = new List<string>();

            // WorkerReportsProgress must be true, otherwise ReportProgress inside
            // DeviceStatusVerifyWorker_DoWork throws InvalidOperationException.
            this.unreachableDevicesCheckWorker = new BackgroundWorker { WorkerReportsProgress = true };
            this.unreachableDevicesCheckWorker.DoWork += this.DeviceStatusVerifyWorker_DoWork;
            this.unreachableDevicesCheckWorker.ProgressChanged += this.DeviceStatusVerifyWorker_ProgressChanged;

            // Created with a 60000 ms interval but not started here. CheckForAnyUnreachableDevices
            // and the association methods start it, and it stops once no serial remains
            // unreachable.
            this.unreachableDevicesCheckTimer = new System.Timers.Timer(60000);
            this.unreachableDevicesCheckTimer.Elapsed += this.Timer_Elapsed;

            this.SendHelpMessageCommand = new RelayCommand(this.SendHelpMessage);
            this.UploadDeviceCommand = new RelayCommand(this.UploadDevice);
            this.DownloadDeviceCommand = new RelayCommand(this.DownloadDevice);
            // The command delegate is an async lambda, so it returns to the caller at the first
            // await while the search goes on.
            this.SearchForDeviceByIpAddressOrSerialCommand = new RelayCommand<string>(
                async ipAddressOrSerial =>
                    {
                        await this.SearchForDeviceByIpAddressOrSerial(ipAddressOrSerial);
                    });
            this.SelectDeviceInfoCommand = new RelayCommand<string>(this.SelectDeviceInfo);
            // These methods return a Task from Task.Run. The lambdas drop it, so the command
            // returns as soon as the work is queued, and results show only through alerts and
            // messages.
            this.StartLocateSelectedDeviceCommand = new RelayCommand(() => { this.StartLocateSelectedDevice(); });
            this.StopLocateSelectedDeviceCommand = new RelayCommand(() => { this.StopLocateSelectedDevice(); });
            this.LockSelectedDeviceButtonsCommand = new RelayCommand(() => { this.LockSelectedDeviceButtons(); });
            this.UnlockSelectedDeviceButtonsCommand = new RelayCommand(() => { this.UnlockSelectedDeviceButtons(); });
            this.GetSelectedDeviceLocateStatusCommand = new RelayCommand(this.GetSelectedDeviceLocateStatus);
            this.GetSelectedDeviceButtonsLockStatusCommand = new RelayCommand(this.GetSelectedDeviceButtonsLockStatus);
            this.UpdateSingleViewMultipleDeviceSelectionCommand = new RelayCommand(this.UpdateSingleViewMultipleDeviceSelection);
            this.UpdateDeviceAssociationCommand = new RelayCommand<Dictionary<string, string>>(this.UpdateDeviceAssociation);
            this.MoveAssociatedDeviceDownCommand = new RelayCommand<int>(this.MoveAssociatedDeviceDown);
            this.MoveAssociatedDeviceUpCommand = new RelayCommand<int>(this.MoveAssociatedDeviceUp);

            this.localMessenger = msgr;

            // Each registration ties one message type to a handler on this instance for the
            // lifetime of the registration.
            this.localMessenger.Register<UpdateActiveDesignMessage>(this, this.UpdateActiveDesign);
            this.localMessenger.Register<UpdateActiveBackgroundMediaMessage>(this, this.UpdateActiveBackgroundMessage);
            this.localMessenger.Register<UpdateActiveDeviceMessage>(this, this.UpdateActiveDevice);
            this.localMessenger.Register<UpdateNetworkDevicesMessage>(this, this.UpdateNetworkDevices);
            this.localMessenger.Register<UpdatePreferencesSetttingsMessage>(this, this.UpdatePreferencesSettings);
            this.localMessenger.Register<UpdateSelectedDeviceInfoMessage>(this, this.UpdateSelectedDeviceInfo);
            this.localMessenger.Register<SwitchDesignMessage>(this, this.OnSwitchDesignMessage);

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Uploads the device.
        /// </summary>
        public void UploadDevice()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // Validation runs in a fixed order and each check returns early with an alert or
            // dialog: the active device first, then static network settings of every device, then,
            // in SingleView, the association count.
            Device activeDevice = this.dataService.GetActiveDevice();

            if (!dataService.IsSelectedDeviceValid(activeDevice))
            {
                AlertControl.ShowErrorAlert(
                    string.Format((string)Application.Current.Resources["RsErrorUploadInvalidDisplayModeConfig"], (string)Application.Current.Resources["RsUnknown"]),
                    8);
                return;
            }

            WallDesign activeDesign = this.dataService.GetActiveDesign();

            // Every device of every background media is checked, not only the active one. The
            // first device with DHCP off and any invalid IPv4 field stops the upload with a dialog
            // naming that device.
            foreach (var backgroundMedia in activeDesign.BackgroundMedias)
            {
                foreach (var device in backgroundMedia.Devices)
                {
                    // Validating the network configurations when DHCP is disabled
                    if (!device.Network.DHCP
                        && (!this.dataService.IsIPv4Valid(device.Network.IPAddress)
                            || !this.dataService.IsIPv4Valid(device.Network.SubnetMask)
                            || !this.dataService.IsIPv4Valid(device.Network.Gateway)
                            || !this.dataService.IsIPv4Valid(device.Network.PreferredDNS)))
                    {
                        this.ShowInvalidNetworkConfigMessageAtUpload(device.Name);
                        return;
                    }
                }
            }
            
            if (this.DesignMode == DesignMode.SingleView)
            {
                // In SingleView every virtual device must be mapped. Example: background medias
                // with 2 and 3 devices give a total of 5, so DeviceAssociation must hold exactly 5
                // entries or the upload stops with an incomplete-association alert.
                int totalDeviceCountInTheDesign = 0;
                foreach (var backgroundMedia in activeDesign.BackgroundMedias)
                {
                    totalDeviceCountInTheDesign += backgroundMedia.Devices.Count;
                }

                if (this.DeviceAssociation.Count != totalDeviceCountInTheDesign)
                {
                    this.AlertControl.ShowErrorAlert((string)Application.Current.Resources["RsDeviceAssociationIncomplete"], 3);
                    return;
                }
            }

            // Network devices are reloaded before the dialog, so the checked count in the
            // MultiViews text and the failure clean-up afterwards work on a current list.
            this.GetNetworkDevices();

            // The confirmation text depends on the mode; in MultiViews it includes the number of
            // checked devices. Nothing is uploaded until the callback receives true.
            this.dialogService.ShowMessage(this.DesignMode == DesignMode.SingleView ?
                             (string)Application.Current.Resources["RsUploadDeviceConfirmation"] :
                             String.Format(
                                (string)Application.Current.Resources["RsUploadMultipleDevicesConfirmation"],
                                this.ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected).Count()),
                             (string)Application.Current.Resources["RsConfirmationTitle"],
                             (string)Application.Current.Resources["RsConfirmationYes"],
                             (string)Application.Current.Resources["RsConfirmationNo"],
                             async confirmed =>
                                 {
                                     if (confirmed)
                                     {
                                         // The overlay and Uploading status are set here. The
                                         // upload tasks clear them and send Ready on each path
                                         // they take.
                                         this.UpLoadingOverlayVisible = true;

                                         this.localMessenger.Send(new UpdateDeviceStatusMessage(DeviceStatus.Uploading));

                                         if (this.DesignMode == DesignMode.SingleView)
                                         {
                                             // After the single upload, the failed serial written
                                             // through the out parameter is removed from the cache
                                             // by exact match and from the visible list by
                                             // case-insensitive match, so the dead entry
                                             // disappears.
                                             await this.UploadDeviceAsync();

                                             if (!string.IsNullOrEmpty(this.failedDeviceSerialNumber))
                                             {
                                                 this.CachedNetworkDeviceSerialNumbers.Remove(
                                                     this.failedDeviceSerialNumber);

                                                 DeviceInfo failedDeviceInfo = this.ObservableDevicesInfo.FirstOrDefault(x => x.SerialNumber.Equals(this.failedDeviceSerialNumber, StringComparison.InvariantCultureIgnoreCase));
                                                 if (failedDeviceInfo != null)
                                                 {
                                                     this.ObservableDevicesInfo.Remove(failedDeviceInfo);
                                                 }
                                             }
                                         }
                                         else
                                         {
                                             // Each serial collected by the per-device loop is
                                             // removed the same way; an empty list removes
                                             // nothing.
                                             await this.UploadSameConfigToMultipleDevicesAsync();
                                             foreach (var serialNumber in this.failedDeviceSerialNumberList)
                                             {
                                                 this.CachedNetworkDeviceSerialNumbers.Remove(
                                                   serialNumber);

                                                 DeviceInfo failedDeviceInfo = this.ObservableDevicesInfo.FirstOrDefault(x => x.SerialNumber.Equals(serialNumber, StringComparison.InvariantCultureIgnoreCase));
                                                 if (failedDeviceInfo != null)
                                                 {
                                                     this.ObservableDevicesInfo.Remove(failedDeviceInfo);
                                                 }
                                             }
                                         }

                                         // Failure records are reset after every confirmed upload,
                                         // so the next upload or download starts with none.
                                         this.failedDeviceSerialNumber = string.Empty;
                                         this.failedDeviceSerialNumberList.Clear();
                                     }
                                 });

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        ///     Downloads the device.
        /// </summary>
        public void DownloadDevice()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // Only a missing active device blocks the download here; the source physical device is
            // chosen later in DownloadDeviceAsync.
            Device activeDevice = this.dataService.GetActiveDevice();
            if (activeDevice == null)
            {
                this.AlertControl.ShowErrorAlert((string)Application.Current.Resources["RsDeviceAssociationIncomplete"], 3);
                return;
            }

            this.dialogService.ShowMessage(
                (string)Application.Current.Resources["RsDownloadDeviceConfirmation"],
                (string)Application.Current.Resources["RsConfirmationTitle"],
                (string)Application.Current.Resources["RsConfirmationYes"],
                (string)Application.Current.Resources["RsConfirmationNo"],
                async confirmed =>
                    {
                        if (confirmed)
                        {
                            this.DownLoadingOverlayVisible = true;

                            this.localMessenger.Send(new UpdateDeviceStatusMessage(DeviceStatus.Downloading));

                            // DownloadDeviceAsync records the source serial as failed when the
                            // service returns no device. That serial is then removed from the
                            // cache and the visible list.
                            await this.DownloadDeviceAsync();

                            if (!string.IsNullOrEmpty(this.failedDeviceSerialNumber))
                            {
                                this.CachedNetworkDeviceSerialNumbers.Remove(this.failedDeviceSerialNumber);

                                DeviceInfo failedDeviceInfo = this.ObservableDevicesInfo.FirstOrDefault(x => x.SerialNumber.Equals(this.failedDeviceSerialNumber, StringComparison.InvariantCultureIgnoreCase));
                                if (failedDeviceInfo != null)
                                {
                                    this.ObservableDevicesInfo.Remove(failedDeviceInfo);
                                }
                            }
                            this.failedDeviceSerialNumber = string.Empty;
                        }
                    });
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        ///     Searches for device by IP address or serial.
        /// </summary>
        /// <param name="ipAddressOrSerial">The ip address or serial.</param>
        /// <returns></returns>
        public async Task SearchForDeviceByIpAddressOrSerial(string ipAddressOrSerial)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // If inputString is empty, return
            if (string.IsNullOrWhiteSpace(ipAddressOrSerial))
            {
                this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                return;
            }

            // Surrounding whitespace is trimmed, so pasted values still match the serial pattern
            // or the IPv4 check.
            string input = ipAddressOrSerial.Trim();

            // Check if the second string is a serial number
            Regex regex = new Regex(@"^([a-zA-Z]\d{6})|([a-zA-Z]{2,3}\d{4,5})$");
            Match match = regex.Match(input);

            if (match.Success)
            {
                await this.SearchForDeviceBySerial(input);
            }
            else
            {
                await this.SearchForDeviceByIpAddress(input);
            }

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        ///     Selects the device information.
        /// </summary>
        /// <param name="newDeviceSerialNumber">The new device serial number.</param>
        public void SelectDeviceInfo(string newDeviceSerialNumber)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            DeviceInfo previousSelectedDeviceInfo = this.networkDevicesService.GetSelectedDeviceInfo();

            // Selecting the device the service already has selected does nothing and sends no
            // message; the comparison is case-sensitive.
            if (previousSelectedDeviceInfo != null
                && previousSelectedDeviceInfo.SerialNumber.Equals(newDeviceSerialNumber))
            {
                return;
            }

            // The service holds the single selection. The message that follows also reaches
            // UpdateSelectedDeviceInfo in this class, which unchecks every device and checks only
            // this serial.
            this.networkDevicesService.SelectDeviceInfo(newDeviceSerialNumber);

            this.localMessenger.Send(new UpdateSelectedDeviceInfoMessage(
                newDeviceSerialNumber,
                DeviceInfoChangeFlags.DEVICE_INFO_SELECTION_CHANGED));

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        ///     Starts the locate selected device.
        /// </summary>
        public Task StartLocateSelectedDevice()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // Runs on a pool thread. The returned task carries no result and finishes after the
            // alert and message are sent.
            return Task.Run(() =>
                {
                    // Where is lazy, so Count and each ElementAt run the filter again over the
                    // current IsSelected flags. Exactly one checked device is required.
                    var multipleSelectedDeviceInfo = this.ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected);
                    try
                    {
                        if (multipleSelectedDeviceInfo == null || multipleSelectedDeviceInfo.Count() != 1)
                        {
                            this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToStartLocateDevice"], "Invalid selection"), 2);
                            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                            return;
                        }

                        // A false result means the service did not change the locate state, and
                        // the user gets an error naming the serial.
                        bool isDriverLocateStatusChanged = this.networkDevicesService.StartLocateDevice(multipleSelectedDeviceInfo.ElementAt(0).SerialNumber);

                        if (!isDriverLocateStatusChanged)
                        {
                            this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToStartLocateDevice"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);
                            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                            return;
                        }

                        this.AlertControl.ShowSuccessAlert(String.Format((string)Application.Current.Resources["RsInformationLocateDeviceStarted"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);

                        // The message carries the locate flag, so UpdateSelectedDeviceInfo copies
                        // IsLocateStarted from the service into the checked item.
                        this.localMessenger.Send(new UpdateSelectedDeviceInfoMessage(
                            multipleSelectedDeviceInfo.ElementAt(0).SerialNumber,
                            DeviceInfoChangeFlags.DEVICE_INFO_LOCATE_STATUS_CHANGED));
                    }
                    catch (Exception)
                    {
                        // Any exception thrown during the service call or the alert becomes the
                        // same error alert as a false result.
                        this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToStartLocateDevice"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);
                    }

                    this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                });
        }

        /// <summary>
        ///     Stops the locate selected device.
        /// </summary>
        public Task StopLocateSelectedDevice()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");

           // Same sequence as StartLocateSelectedDevice, but it calls StopLocateDevice and uses
           // the stop resource keys.
           return Task.Run(() =>
                {
                    var multipleSelectedDeviceInfo = this.ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected);
                    try
                    {
                        if (multipleSelectedDeviceInfo == null || multipleSelectedDeviceInfo.Count() != 1)
                        {
                            this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToStopLocateDevice"], "Invalid selection"), 2);
                            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                            return;
                        }

                        bool isDriverLocateStatusChanged = this.networkDevicesService.StopLocateDevice(multipleSelectedDeviceInfo.ElementAt(0).SerialNumber);

                        if (!isDriverLocateStatusChanged)
                        {
                            this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToStopLocateDevice"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);
                            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                            return;
                        }

                        this.AlertControl.ShowSuccessAlert(String.Format((string)Application.Current.Resources["RsInformationLocateDeviceStopped"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);

                        this.localMessenger.Send(new UpdateSelectedDeviceInfoMessage(
                            multipleSelectedDeviceInfo.ElementAt(0).SerialNumber,
                            DeviceInfoChangeFlags.DEVICE_INFO_LOCATE_STATUS_CHANGED));
                    }
                    catch (Exception)
                    {
                        this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToStopLocateDevice"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);
                    }

                    this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                });
        }

        /// <summary>
        ///     Locks the selected device buttons.
        /// </summary>
        public Task LockSelectedDeviceButtons()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // Mirrors the locate commands: exactly one checked device, the service call, an alert,
            // then a lock-status message so the item's AreButtonsLocked is refreshed from the
            // service.
            return Task.Run(() =>
                {
                    var multipleSelectedDeviceInfo = this.ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected);
                    try
                    {
                        if (multipleSelectedDeviceInfo == null || multipleSelectedDeviceInfo.Count() != 1)
                        {
                            this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToLockDeviceButtons"], "Invalid selection"), 2);
                            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                            return;
                        }

                        bool isDriverButtonsLockStatusChanged = this.networkDevicesService.LockDeviceButtons(multipleSelectedDeviceInfo.ElementAt(0).SerialNumber);
                        if (!isDriverButtonsLockStatusChanged)
                        {
                            this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToLockDeviceButtons"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);
                            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                            return;
                        }

                        this.AlertControl.ShowSuccessAlert(String.Format((string)Application.Current.Resources["RsInformationDeviceButtonsLocked"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);

                        this.localMessenger.Send(new UpdateSelectedDeviceInfoMessage(
                            multipleSelectedDeviceInfo.ElementAt(0).SerialNumber,
                            DeviceInfoChangeFlags.DEVICE_INFO_LOCK_STATUS_CHANGED));
                    }
                    catch (Exception)
                    {
                        this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToLockDeviceButtons"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);
                    }

                    this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                });
        }

        /// <summary>
        ///     Unlocks the selected device buttons.
        /// </summary>
        public Task UnlockSelectedDeviceButtons()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // Same as LockSelectedDeviceButtons, using UnlockDeviceButtons and the unlock resource
            // keys.
            return Task.Run(() =>
                {
                    var multipleSelectedDeviceInfo = this.ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected);
                    try
                    {
                        if (multipleSelectedDeviceInfo == null || multipleSelectedDeviceInfo.Count() != 1)
                        {
                            this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToUnlockDeviceButtons"], "Invalid selection"), 2);
                            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                            return;
                        }

                        var isDriverButtonsLockStatusChanged = this.networkDevicesService.UnlockDeviceButtons(multipleSelectedDeviceInfo.ElementAt(0).SerialNumber);
                        if (!isDriverButtonsLockStatusChanged)
                        {
                            this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToUnlockDeviceButtons"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);
                            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                            return;
                        }

                        this.AlertControl.ShowSuccessAlert(String.Format((string)Application.Current.Resources["RsInformationDeviceButtonsUnlocked"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);

                        this.localMessenger.Send(new UpdateSelectedDeviceInfoMessage(
                            multipleSelectedDeviceInfo.ElementAt(0).SerialNumber,
                            DeviceInfoChangeFlags.DEVICE_INFO_LOCK_STATUS_CHANGED));
                    }
                    catch (Exception)
                    {
                        this.AlertControl.ShowErrorAlert(String.Format((string)Application.Current.Resources["RsErrorUnableToUnlockDeviceButtons"], multipleSelectedDeviceInfo.ElementAt(0).SerialNumber), 2);
                    }

                    this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                });
        }

        /// <summary>
        ///     Gets the selected device locate status.
        /// </summary>
        public void GetSelectedDeviceLocateStatus()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            var multipleSelectedDeviceInfo = ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected);
            // With zero or several checked devices the status is not queried and the item keeps
            // its old value.
            if (multipleSelectedDeviceInfo.Count() != 1)
            {
                return;
            }

            // The query runs on a pool thread and the caller blocks for at most 1000 ms. On
            // timeout an exception is thrown while the task keeps running; a failure inside the
            // task surfaces from Wait as AggregateException.
            if (!Task.Run(
                () =>
                {
                    bool? isLocateStarted = this.networkDevicesService.GetDeviceLocateStatus(multipleSelectedDeviceInfo.ElementAt(0).SerialNumber);
                    // A null result is stored as it is, so IsLocateStarted can be true, false or
                    // unknown.
                    multipleSelectedDeviceInfo.ElementAt(0).IsLocateStarted = isLocateStarted;
                }).Wait(1000))
            {
                throw new Exception("The operation has not been completed in the 1 second timeout.");
            };

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        ///     Gets the selected device buttons lock status.
        /// </summary>
        public void GetSelectedDeviceButtonsLockStatus()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            var multipleSelectedDeviceInfo = ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected);
            if (multipleSelectedDeviceInfo.Count() != 1)
            {
                return;
            }

            // Same pattern as the locate query with the same 1000 ms limit, writing the nullable
            // lock result to AreButtonsLocked.
            if (!Task.Run(
                () =>
                {
                    bool? isLocateStarted = this.networkDevicesService.GetDeviceButtonsLockStatus(multipleSelectedDeviceInfo.ElementAt(0).SerialNumber);
                    multipleSelectedDeviceInfo.ElementAt(0).AreButtonsLocked = isLocateStarted;
                }).Wait(1000))
            {
                throw new Exception("The operation has not been completed in the 1 second timeout.");
            };

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        ///     Updates the device association.
        /// </summary>
        public void UpdateDeviceAssociation(Dictionary<string, string> deviceAssociation)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // The caller's dictionary instance is stored, not copied.
            // UpdateSingleViewMultipleDeviceSelection later clears and refills this same instance.
            this.DeviceAssociation = deviceAssociation;
            
            // While any serial is still unreachable, the state is reported false and the check
            // restarts on a 10000 ms interval instead of waiting for the 60000 ms one.
            if (this.unreachableDeviceSerialNumbers.Count > 0)
            {
                this.localMessenger.Send(new UpdateDeviceReachableStateMessage(false));

                // It takes a while to bring the unreachable device back to normal state
                // Hence wait for a while
                this.unreachableDevicesCheckTimer.Stop();
                this.unreachableDevicesCheckTimer.Interval = 10000;
                this.unreachableDevicesCheckTimer.Start();
                if (!this.unreachableDevicesCheckWorker.IsBusy)
                {
                    // RunWorkerAsync is called only when the worker is idle, because a busy
                    // BackgroundWorker throws on a second start.
                    this.unreachableDevicesCheckWorker.RunWorkerAsync();
                }
            }

            // Each pair becomes a DeviceAssociation of virtual device id and physical serial.
            // Assigning a whole new collection raises one PropertyChanged instead of one
            // notification per item.
            ObservableCollection<SelraVio.DeviceAssociation> newDeviceAssociation = new ObservableCollection<SelraVio.DeviceAssociation>();
            foreach (KeyValuePair<string, string> pair in this.DeviceAssociation)
            {
                newDeviceAssociation.Add(new SelraVio.DeviceAssociation(pair.Key, pair.Value));
            }
            this.DeviceAssociationList = newDeviceAssociation;
            // Example: 3 virtual devices and 2 pairs give false; 3 and 3 give true; 0 and 0 give
            // false.
            this.AreAllDevicesAssociated = this.VirtualDevices.Count > 0 && this.VirtualDevices.Count == this.DeviceAssociationList.Count;


            // The mapping is rebroadcast so other listeners work from the same dictionary.
            this.localMessenger.Send(new UpdateDeviceAssociationMessage(deviceAssociation));

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        ///     Updates the single view multiple device selection.
        /// </summary>
        public void UpdateSingleViewMultipleDeviceSelection()
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            IEnumerable<DeviceInfo> multipleSelectedDeviceInfo = ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected);

            // The mapping is cleared first, so any state other than one checked device and one
            // virtual device leaves it empty.
            this.DeviceAssociation.Clear();

            // Additional checks to ensure that exactly one device information is selected
            if (multipleSelectedDeviceInfo.Count() == 1 && this.VirtualDevices.Count == 1)
            {
                // Example: with the single virtual device id X and the checked serial S, the
                // mapping becomes the one entry X to S.
                this.DeviceAssociation[this.VirtualDevices[0].Id] = multipleSelectedDeviceInfo.ElementAt(0).SerialNumber;
            }

            // Sent even when the mapping is empty, so listeners also learn that the association
            // was removed.
            this.localMessenger.Send(new UpdateDeviceAssociationMessage(this.DeviceAssociation));

            // It takes a while to bring the unreachable device back to normal state
            // Hence wait for a while
            if (this.unreachableDeviceSerialNumbers.Count > 0)
            {
                // Same restart as in UpdateDeviceAssociation: report unreachable, use the 10000 ms
                // interval, run the worker if idle.
                this.localMessenger.Send(new UpdateDeviceReachableStateMessage(false));
                this.unreachableDevicesCheckTimer.Stop();
                this.unreachableDevicesCheckTimer.Interval = 10000;
                this.unreachableDevicesCheckTimer.Start();
                if (!this.unreachableDevicesCheckWorker.IsBusy)
                {
                    this.unreachableDevicesCheckWorker.RunWorkerAsync();
                }
            }

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        ///     Moves the selected associated device up.
        /// </summary>
        /// <param name="selectedIndex">Index of the selected.</param>
        public void MoveAssociatedDeviceUp(int selectedIndex)
        {
            this.Log().Debug($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // Index 0 has nothing above it. Move shifts the item and raises a move notification,
            // and later resyncs keep the new order.
            if (selectedIndex > 0)
            {
                this.VirtualDevices.Move(selectedIndex, selectedIndex - 1);
            }

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        /// <summary>
        ///     Moves the associated device down.
        /// </summary>
        /// <param name="selectedIndex">Index of the selected.</param>
        public void MoveAssociatedDeviceDown(int selectedIndex)
        {
            this.Log().Debug($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            // The last index stays in place. Example: with 4 virtual devices, index 2 moves to 3
            // and index 3 does nothing.
            if (selectedIndex + 1 < this.VirtualDevices.Count)
            {
                this.VirtualDevices.Move(selectedIndex, selectedIndex + 1);
            }

            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///     Sends the help message.
        /// </summary>
        private void SendHelpMessage()
        {
            // The tab name is the only payload of the help request.
            localMessenger.Send(new ShowHelpMessage("DeviceDataTransferTab"));
        }

        /// <summary>
        ///     Updates the active design.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateActiveDesign(UpdateActiveDesignMessage message)
        {
            // For these four flags the design mode is read again and the virtual devices are
            // resynchronized; any other flag is ignored.
            if (message.DesignChangeFlags == DesignChangeFlags.NOT_APPLICABLE
                || message.DesignChangeFlags == DesignChangeFlags.DESIGN_DELETED
                || message.DesignChangeFlags == DesignChangeFlags.DESIGN_SELECTION_CHANGED
                || message.DesignChangeFlags == DesignChangeFlags.NEW_DESIGN_ADDED)
            {
                WallDesign activeDesign = this.dataService.GetActiveDesign();


                // With no active design the previous DesignMode is kept, while
                // OnVirtualDevicesListChanged empties the virtual device lists.
                if (activeDesign != null)
                {
                    this.DesignMode = activeDesign.DesignMode;
                }

                this.OnVirtualDevicesListChanged();
            }
        }

        /// <summary>
        ///     Updates the active background message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateActiveBackgroundMessage(UpdateActiveBackgroundMediaMessage message)
        {
            // NOT_APPLICABLE runs the full resync; MEDIA_DELETED only prunes virtual devices that
            // left the design; other flags do nothing.
            if (message.ChangeFlags == BackgroundMediaChangeFlags.NOT_APPLICABLE)
            {
                this.OnVirtualDevicesListChanged();
            }
            else if (message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_DELETED)
            {
                this.OnVirtualDevicesDeleted();
            }
        }

        /// <summary>
        ///     Updates the active device.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateActiveDevice(UpdateActiveDeviceMessage message)
        {
            // NOT_APPLICABLE and DEVICE_DOWNLOADED trigger a full resync, which also picks up
            // names changed by a download. The chain below handles added, renamed and deleted
            // devices with narrower updates. No flag matches both parts, and DEVICE_UPLOADED, sent
            // by this class after an upload, matches neither.
            if (message.DeviceChangeFlags == DeviceChangeFlags.NOT_APPLICABLE
                || message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_DOWNLOADED)
            {
                this.OnVirtualDevicesListChanged();
            }

            if (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_ADDED)
            {
                this.OnVirtualDevicesAdded();
            }
            else if (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_RENAMED)
            {
                this.OnActiveVirtualRenamed();
            }
            else if (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_DELETED)
            {
                this.OnVirtualDevicesDeleted();
            }
        }        
        
        /// <summary>
        ///     Updates the network devices.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateNetworkDevices(UpdateNetworkDevicesMessage message)
        {
            // The upload tasks send this message after a successful upload, so the physical list
            // is refreshed then.
            this.GetNetworkDevices();
        }

        /// <summary>
        ///     Updates the preferences settings.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdatePreferencesSettings(UpdatePreferencesSetttingsMessage message)
        {
            // The message says whether the stored default expander state applies now; when false,
            // nothing changes.
            this.UpdatePreferencesSettings(message.WillCurrentExpanderStatePreferenceBeApplied);
        }

        /// <summary>
        ///     Updates the selected device information.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateSelectedDeviceInfo(UpdateSelectedDeviceInfoMessage message)
        {
            // Selection changes make the checkboxes mirror the service's single selection.
            if (message.DeviceInfoChangeFlags == DeviceInfoChangeFlags.NOT_APPLICABLE
                || message.DeviceInfoChangeFlags == DeviceInfoChangeFlags.DEVICE_INFO_SELECTION_CHANGED)
            {
                string selectedDeviceInfoSerialNumber = this.networkDevicesService.GetSelectedDeviceInfoSerialNumber();
                if (String.IsNullOrEmpty(selectedDeviceInfoSerialNumber))
                {
                    // An empty service selection leaves every device unchecked.
                    this.ResetMultiSelectedDeviceInfo();
                    return;
                }

                // The lookup is case-sensitive and done before the reset. If the serial is not
                // listed, all checkboxes end unchecked.
                var selectedDeviceInfo = this.ObservableDevicesInfo.FirstOrDefault(info => info.SerialNumber.Equals(selectedDeviceInfoSerialNumber));

                this.ResetMultiSelectedDeviceInfo();
                // By default everything should be unchecked, check the checkbox only for the selected Device Info
                if (selectedDeviceInfo != null)
                {
                    selectedDeviceInfo.IsSelected = true;
                }
                
                return;
            }

            // Status-change messages apply only when exactly one device is checked; otherwise they
            // are dropped.
            var multipleSelectedDeviceInfo = ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected);
            if (multipleSelectedDeviceInfo == null || multipleSelectedDeviceInfo.Count() != 1)
            {
                return;
            }

            if (message.DeviceInfoChangeFlags
                == DeviceInfoChangeFlags.DEVICE_INFO_LOCATE_STATUS_CHANGED)
            {
                // The current state is read from the service for the checked serial and copied
                // into the list item the view binds to.
                var selecteDeviceInfo = this.networkDevicesService.GetDeviceInfo(multipleSelectedDeviceInfo.ElementAt(0).SerialNumber);
                multipleSelectedDeviceInfo.ElementAt(0).IsLocateStarted = selecteDeviceInfo.IsLocateStarted;
            }
            else if (message.DeviceInfoChangeFlags
                     == DeviceInfoChangeFlags.DEVICE_INFO_LOCK_STATUS_CHANGED)
            {
                var selecteDeviceInfo = this.networkDevicesService.GetDeviceInfo(multipleSelectedDeviceInfo.ElementAt(0).SerialNumber);
                multipleSelectedDeviceInfo.ElementAt(0).AreButtonsLocked = selecteDeviceInfo.AreButtonsLocked;
            }
        }

        /// <summary>
        ///     Called when [switch design message].
        /// </summary>
        /// <param name="message">The message.</param>
        private void OnSwitchDesignMessage(SwitchDesignMessage message)
        {
            // Checkboxes are cleared on a design switch only in MultiViews, where they choose the
            // upload targets; in SingleView they are left as they are.
            if (DesignMode == DesignMode.MultiViews)
            {
                this.ResetMultiSelectedDeviceInfo();
            }
        }

        /// <summary>
        ///     Resets the multi selected device information.
        /// </summary>
        private void ResetMultiSelectedDeviceInfo()
        {
            // By default everything should be unchecked
            foreach (var deviceInfo in ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected))
            {
                // Setting IsSelected while enumerating is allowed, because it changes an item's
                // property and not the collection's membership.
                deviceInfo.IsSelected = false;
            }
        }

        /// <summary>
        ///     Settings the expanders' state.
        /// </summary>
        /// <param name="willCurrentExpanderStatePreferenceBeApplied">Whether the expander state preference is applied.</param>
        private void UpdatePreferencesSettings(bool willCurrentExpanderStatePreferenceBeApplied = false)
        {
            var preferencesHelper = UserPreferencesHelper.GetInstance();

            if (willCurrentExpanderStatePreferenceBeApplied)
            {
                // The preferences singleton is read on each call, and both expanders get the same
                // default state.
                ExpanderState expanderState = preferencesHelper.GetDefaultExpanderState();
                this.DeviceAssociationExpanderState = expanderState;
                this.PhysicalDevicesExpanderState = expanderState;
            }
        }

        /// <summary>
        ///     Searches for device by serial.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns></returns>
        private async Task SearchForDeviceBySerial(string serialNumber)
        {
            // The search waits for the serial to appear in the list filled by other refreshes; it
            // does not query the network itself.
            int msElapsedCount = 0;
            DeviceInfo deviceInfo = null;

            await Task.Run(() =>
                {
                    // The overlay is raised from the pool thread and lowered at the end of the
                    // method on the caller's thread.
                    this.LoadingOverlayVisible = true;

                    // Wait for 15 seconds if the device is not located
                    do
                    {
                        // Polls every 500 ms until the device is found or 15000 ms have passed: up
                        // to 30 lookups, at 0, 500 and so on to 14500 ms. Matching ignores case.
                        deviceInfo =
                            this.ObservableDevicesInfo.FirstOrDefault(
                                info =>
                                info.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase));

                        if (deviceInfo == null)
                        {
                            Thread.Sleep(500);
                            msElapsedCount += 500;
                        }
                    }
                    while (deviceInfo == null && msElapsedCount < 15000);
                });

            if (deviceInfo != null)
            {
                string message = String.Format(
                    (string)Application.Current.Resources["RsDeviceFoundMessage"],
                    deviceInfo.SerialNumber);

                //By default everything should be unchecked
                this.ResetMultiSelectedDeviceInfo();

                // Only the found device ends up checked. SelectedDeviceInfoUpdatingMessage then
                // tells listeners that the checked set changed.
                deviceInfo.IsSelected = true;

                this.localMessenger.Send(new SelectedDeviceInfoUpdatingMessage());

                this.AlertControl.ShowSuccessAlert(message, 2);
            }
            else
            {
                this.AlertControl.ShowErrorAlert((string)Application.Current.Resources["RsErrorUnableToFindDevice"], 2);
            }

            this.LoadingOverlayVisible = false;
        }

        /// <summary>
        ///     Searches for device by IP address.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <returns></returns>
        private async Task SearchForDeviceByIpAddress(string ipAddress)
        {
            // Input that failed the serial pattern must be a valid IPv4 address. Otherwise an
            // invalid-input error is shown and the overlay is never raised.
            if (!this.dataService.IsIPv4Valid(ipAddress))
            {
                this.AlertControl.ShowErrorAlert((string)Application.Current.Resources["RsErrorMessageInvalidIpAddressOrSerialNumber"], 2);
                return;
            }

            // A device already listed with exactly this IP is selected through SelectDeviceInfo
            // and reported as already added, with no network search.
            foreach (var deviceInfo in this.ObservableDevicesInfo)
            {
                if (deviceInfo.NetworkInformation.IPAddress == ipAddress)
                {
                    this.SelectDeviceInfo(deviceInfo.SerialNumber);
                    this.ShowDeviceAlreadyAddedMessage(deviceInfo.SerialNumber, deviceInfo.NetworkInformation.IPAddress);
                    return;
                }
            }

            DeviceInfo deviceInfoToBeSelected = null;
            // The network search runs on a pool thread, and the overlay stays up until the end of
            // this method.
            await Task.Run(() =>
                {
                    this.LoadingOverlayVisible = true;
                    deviceInfoToBeSelected = this.networkDevicesService.SearchNetworkDeviceByIpAddress(ipAddress);
                });

            if (deviceInfoToBeSelected != null)
            {
                // The collection changes run synchronously on the UI dispatcher, and the serial is
                // cached only if it is not already there.
                Application.Current.Dispatcher.Invoke(
                    () =>
                        {
                            this.ObservableDevicesInfo.Add(deviceInfoToBeSelected);
                            if (!this.CachedNetworkDeviceSerialNumbers.Contains(deviceInfoToBeSelected.SerialNumber))
                            {
                                this.CachedNetworkDeviceSerialNumbers.Add(deviceInfoToBeSelected.SerialNumber);
                            }
                        });

                string message = String.Format(
                    (string)Application.Current.Resources["RsDeviceFoundMessage"],
                    deviceInfoToBeSelected.SerialNumber);

                //By default everything should be unchecked
                this.ResetMultiSelectedDeviceInfo();

                // Same outcome as the serial search: every other device is unchecked and only the
                // found one is checked.
                deviceInfoToBeSelected.IsSelected = true;

                this.localMessenger.Send(new SelectedDeviceInfoUpdatingMessage());

                this.AlertControl.ShowSuccessAlert(message, 2);
            }
            else
            {
                this.AlertControl.ShowErrorAlert((string)Application.Current.Resources["RsErrorUnableToFindDevice"], 2);
            }

            this.LoadingOverlayVisible = false;
        }

        /// <summary>
        ///     Shows the invalid network configuration message at upload.
        /// </summary>
        /// <param name="deviceName">The device name.</param>
        private void ShowInvalidNetworkConfigMessageAtUpload(string deviceName)
        {
            // The device name fills the resource format string. The dialog has no callback, so the
            // upload simply stops.
            var message = String.Format((string)Application.Current.Resources["RsErrorMessageInvalidNetworkConfigurationAtUpload"], deviceName);
            
            this.dialogService.ShowMessage(
                message,
                (string)Application.Current.Resources["RsErrorMessageBoxTitle"]);            
        }

        /// <summary>
        ///     Gets the network devices.
        /// </summary>
        private void GetNetworkDevices()
        {
            // The service refresh runs on the calling thread. The copy into ObservableDevicesInfo
            // runs synchronously on the UI dispatcher, and its change events send the count
            // message.
            this.networkDevicesService.RefreshNetworkDevices();
            Application.Current.Dispatcher.Invoke(
                () =>
                    {
                        networkDevicesService.LoadDevices(ObservableDevicesInfo);
                        // Each serial is cached once; nothing here removes cached serials of
                        // devices that have gone.
                        foreach (DeviceInfo deviceInfo in ObservableDevicesInfo)
                        {
                            if (!this.CachedNetworkDeviceSerialNumbers.Contains(deviceInfo.SerialNumber))
                            {
                                CachedNetworkDeviceSerialNumbers.Add(deviceInfo.SerialNumber);
                            }
                        }
                    });
        }

        /// <summary>
        ///     Uploads the device asynchronous.
        /// </summary>
        /// <returns></returns>
        private Task UploadDeviceAsync()
        {
            return Task.Run(
                () =>
                    {
                        // Cleared first so a failure from an earlier run is not read as this
                        // one's.
                        this.failedDeviceSerialNumber = string.Empty;

                        // Datatransfer might fail if driver is busy
                        try
                        {
                            // The service writes the failing serial straight into the field
                            // through out, and the confirmation callback reads it after the await.
                            if (!this.dataService.UploadDevice(this.DeviceAssociation, out this.failedDeviceSerialNumber))
                            {
                                // Failure path: overlay off, Ready status, an alert naming the
                                // serial, then a reachability check so that offline devices are
                                // marked before the next operation.
                                this.UpLoadingOverlayVisible = false;

                                this.localMessenger.Send(new UpdateDeviceStatusMessage(DeviceStatus.Ready));

                                this.AlertControl.ShowErrorAlert(
                                    String.Format(
                                    (string)Application.Current.Resources["RsUnableToUpload"],
                                    this.failedDeviceSerialNumber),
                                    2);

                                // Early checking for unreachable devices
                                // So that device inforamtion will be refreshed/removed
                                // before the next operation, there by improving the user interface
                                this.CheckForAnyUnreachableDevices();

                                this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                                return;
                            }
                        }
                        catch (WebException)
                        {
                            // A WebException shows the RsPossibleUploadFailure text with no serial
                            // and otherwise follows the failure path.
                            this.UpLoadingOverlayVisible = false;
                            this.localMessenger.Send(new UpdateDeviceStatusMessage(DeviceStatus.Ready));
                            this.AlertControl.ShowErrorAlert((string)Application.Current.Resources["RsPossibleUploadFailure"], 2);

                            // Early checking for unreachable devices
                            // So that device inforamtion will be refreshed/removed
                            // before the next operation, there by improving the user interface
                            this.CheckForAnyUnreachableDevices();

                            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                            return;
                        }

                        // Success path order: alert, overlay off, Ready, then DEVICE_UPLOADED for
                        // the active device id, then a network refresh request handled by
                        // UpdateNetworkDevices, then the reachability check.
                        this.AlertControl.ShowSuccessAlert(
                            (string)Application.Current.Resources["RsUploadSuccess"],
                            2);

                        this.UpLoadingOverlayVisible = false;

                        this.localMessenger.Send(new UpdateDeviceStatusMessage(DeviceStatus.Ready));

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Invoke runs this send on the UI thread, so the message handlers also
                            // run there.
                            this.localMessenger.Send(new UpdateActiveDeviceMessage(
                            this.dataService.GetActiveDevice().Id,
                            DeviceChangeFlags.DEVICE_UPLOADED));
                        });

                        this.localMessenger.Send(new UpdateNetworkDevicesMessage());

                        // Early checking for unreachable devices
                        // So that device inforamtion will be refreshed/removed
                        // before the next operation, there by improving the user interface
                        this.CheckForAnyUnreachableDevices();

                        this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                    });
        }        
        
        /// <summary>
        ///     Uploads the same configuration to the selected devices asynchronously.
        /// </summary>
        /// <returns></returns>
        private Task UploadSameConfigToMultipleDevicesAsync()
        {
            return Task.Run(
                () =>
                    {
                        // Both failure records are cleared before the loop.
                        this.failedDeviceSerialNumber = string.Empty;
                        this.failedDeviceSerialNumberList.Clear();

                        // Datatransfer might fail if driver is busy
                        try
                        {
                            // The checked devices are copied into a list once, so checkbox changes
                            // during the upload do not change the targets.
                            List<DeviceInfo> selectedDeviceInfos = this.ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected).ToList();

                            // One reusable single-entry map sends the first virtual device's
                            // configuration to each checked serial in turn. Example: serials S1,
                            // S2 and S3 each get the entry from VirtualDevices[0].Id.
                            Dictionary<string, string> temporaryDeviceAssociation = new Dictionary<string, string>();
                            foreach (var deviceInfo in selectedDeviceInfos)
                            {
                                temporaryDeviceAssociation.Clear();
                                temporaryDeviceAssociation[this.VirtualDevices[0].Id] = deviceInfo.SerialNumber;
                                // A failure is recorded only when the service returns false and
                                // names a serial, and later devices are still tried. Example: if
                                // only S2 fails, the list holds S2, while S1 and S3 were uploaded.
                                if (!this.dataService.UploadDevice(temporaryDeviceAssociation, out this.failedDeviceSerialNumber)
                                    && !String.IsNullOrEmpty(this.failedDeviceSerialNumber))
                                {
                                    failedDeviceSerialNumberList.Add(failedDeviceSerialNumber);
                                }
                            }

                            if (this.failedDeviceSerialNumberList.Count > 0)
                            {
                                this.UpLoadingOverlayVisible = false;

                                this.localMessenger.Send(new UpdateDeviceStatusMessage(DeviceStatus.Ready));

                                // The second argument grows with the number of failed serials and
                                // is capped at 10. Example: 3 failures give 4; 12 failures give
                                // 10.
                                this.AlertControl.ShowErrorAlert(
                                    String.Format(
                                        (string)Application.Current.Resources["RsUnableToUpload"],
                                        string.Join(", ", this.failedDeviceSerialNumberList)),
                                        this.failedDeviceSerialNumberList.Count > 9 ? 10 : this.failedDeviceSerialNumberList.Count + 1);

                                // Early checking for unreachable devices
                                // So that device inforamtion will be refreshed/removed
                                // before the next operation, there by improving the user interface
                                this.CheckForAnyUnreachableDevices();

                                this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                                return;
                            }
                        }
                        catch (WebException)
                        {
                            // A WebException ends the loop at the device being uploaded; the
                            // remaining checked devices are not tried.
                            this.UpLoadingOverlayVisible = false;
                            this.localMessenger.Send(new UpdateDeviceStatusMessage(DeviceStatus.Ready));
                            this.AlertControl.ShowErrorAlert((string)Application.Current.Resources["RsPossibleUploadFailure"], 2);

                            // Early checking for unreachable devices
                            // So that device inforamtion will be refreshed/removed
                            // before the next operation, there by improving the user interface
                            this.CheckForAnyUnreachableDevices();

                            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                            return;
                        }

                        this.AlertControl.ShowSuccessAlert(
                            (string)Application.Current.Resources["RsUploadSuccess"],
                            2);

                        this.UpLoadingOverlayVisible = false;

                        this.localMessenger.Send(new UpdateDeviceStatusMessage(DeviceStatus.Ready));

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.localMessenger.Send(new UpdateActiveDeviceMessage(
                            this.dataService.GetActiveDevice().Id,
                            DeviceChangeFlags.DEVICE_UPLOADED));
                        });

                        this.localMessenger.Send(new UpdateNetworkDevicesMessage());

                        // Early checking for unreachable devices
                        // So that device inforamtion will be refreshed/removed
                        // before the next operation, there by improving the user interface
                        this.CheckForAnyUnreachableDevices();

                        this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
                    });
        }

        /// <summary>
        ///     Checks for any unreachable devices.
        /// </summary>
        private void CheckForAnyUnreachableDevices()
        {
            // The reachable state is reported false first; the worker publishes the real state
            // after querying the service.
            this.localMessenger.Send(new UpdateDeviceReachableStateMessage(false));

            // It takes a while to bring the unreachable device back to normal state
            // Hence wait for a while
            this.unreachableDevicesCheckTimer.Stop();
            // The first tick waits 60000 ms. Timer_Elapsed then drops the interval to 10000 ms for
            // later ticks while anything stays unreachable.
            this.unreachableDevicesCheckTimer.Interval = 60000;
            this.unreachableDevicesCheckTimer.Start();
            if (!this.unreachableDevicesCheckWorker.IsBusy)
            {
                this.unreachableDevicesCheckWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        ///     Devices the status verify worker do work.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs" /> instance containing the event data.</param>
        private void DeviceStatusVerifyWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread. Pass one releases serials that are no longer targets once
            // the service finds them. Pass two checks every current target serial and moves it
            // into or out of the unreachable list.
            var worker = sender as BackgroundWorker;

            // Lazy filter, evaluated again against the current IsSelected flags each time Any or
            // Select is called below.
            IEnumerable<DeviceInfo> multipleSelectedDeviceInfo = ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected);

            // Release the devices that are neither associated nor selected once they are reachable again
            for (int i = 0; i < this.unreachableDeviceSerialNumbers.Count; i++)
            {
                var serialNumber = this.unreachableDeviceSerialNumbers[i];
                if ((this.DesignMode == DesignMode.SingleView
                     && !this.DeviceAssociation.Values.Contains(serialNumber))
                    || (this.DesignMode == DesignMode.MultiViews
                        && !multipleSelectedDeviceInfo.Any(deviceInfo => deviceInfo.SerialNumber.Equals(serialNumber, StringComparison.InvariantCultureIgnoreCase))))
                {
                    // A non-null service lookup means the device is reachable; the removal then
                    // reports progress and marks the list item reachable.
                    if (networkDevicesService.GetDeviceInformation(serialNumber) != null
                        && this.unreachableDeviceSerialNumbers.Remove(serialNumber))
                    {
                        // The progress value is 100 minus the remaining count, for example 97 with
                        // 3 left. The ProgressChanged handler ignores it and reads the count
                        // directly.
                        worker.ReportProgress(100 - this.unreachableDeviceSerialNumbers.Count);

                        // Update the reachability status in ObservableDevicesInfo
                        var deviceToBeChanged = this.ObservableDevicesInfo.FirstOrDefault(devInfo => devInfo.SerialNumber.Equals(serialNumber, StringComparison.InvariantCultureIgnoreCase));
                        if (deviceToBeChanged != null)
                        {
                            deviceToBeChanged.IsReachable = true;
                        }
                    }
                }
            }

            var serialNumberListOfAssociatedEntities = new List<string>();
            if (this.DesignMode == DesignMode.SingleView)
            {
                // SingleView targets are the mapped serials; MultiViews targets are the checked
                // serials, sorted.
                serialNumberListOfAssociatedEntities = this.DeviceAssociation.Values.ToList();
            }
            else
            {
                serialNumberListOfAssociatedEntities = multipleSelectedDeviceInfo.Select(deviceInfo => deviceInfo.SerialNumber).OrderBy(serialNumber => serialNumber).ToList<string>();
            }

            foreach (var serialNumber in serialNumberListOfAssociatedEntities)
            {
                if (networkDevicesService.GetDeviceInformation(serialNumber) == null)
                {
                    // A serial already known to be unreachable is not added or reported again, but
                    // its item is still marked unreachable.
                    if (!this.unreachableDeviceSerialNumbers.Contains(serialNumber))
                    {
                        this.unreachableDeviceSerialNumbers.Add(serialNumber);
                        worker.ReportProgress(100 - this.unreachableDeviceSerialNumbers.Count);
                    }

                    // Update the reachability status in ObservableDevicesInfo
                    var deviceToBeChanged = this.ObservableDevicesInfo.FirstOrDefault(devInfo => devInfo.SerialNumber.Equals(serialNumber, StringComparison.InvariantCultureIgnoreCase));
                    if (deviceToBeChanged != null)
                    {
                        deviceToBeChanged.IsReachable = false;
                    }
                }
                else
                {
                    if (this.unreachableDeviceSerialNumbers.Remove(serialNumber))
                    {
                        worker.ReportProgress(100 - this.unreachableDeviceSerialNumbers.Count);

                        // Update the reachability status in ObservableDevicesInfo
                        var deviceToBeChanged = this.ObservableDevicesInfo.FirstOrDefault(devInfo => devInfo.SerialNumber.Equals(serialNumber, StringComparison.InvariantCultureIgnoreCase));
                        if (deviceToBeChanged != null)
                        {
                            deviceToBeChanged.IsReachable = true;
                        }
                    }
                }
            }

            // The overall state is published once both passes finish.
            this.UpdateDeviceAssociationReachableState();
        }

        /// <summary>
        ///     Updates the device association reachable state.
        /// </summary>
        private void UpdateDeviceAssociationReachableState()
        {
            // With no unreachable serials, reachable true is sent and the timer stops, which ends
            // the periodic checks.
            if (this.unreachableDeviceSerialNumbers == null
                || this.unreachableDeviceSerialNumbers.Count == 0)
            {
                this.localMessenger.Send(new UpdateDeviceReachableStateMessage(true));
                this.unreachableDevicesCheckTimer.Stop();
                return;
            }

            bool unreachableDevicePresent = false;
            // Only unreachable serials that are still targets count: mapped values in SingleView,
            // checked devices matched without case in MultiViews. One false message is sent at the
            // first match; otherwise true is sent.
            if (this.DesignMode == DesignMode.SingleView)
            {
                foreach (var unreachableDeviceSerialNumber in this.unreachableDeviceSerialNumbers)
                {
                    if (this.DeviceAssociation.ContainsValue(unreachableDeviceSerialNumber))
                    {
                        unreachableDevicePresent = true;
                        this.localMessenger.Send(new UpdateDeviceReachableStateMessage(false));
                        break;
                    }
                }
            }
            else
            {
                IEnumerable<DeviceInfo> multipleSelectedDeviceInfo = ObservableDevicesInfo.Where(deviceInfo => deviceInfo.IsSelected);
                foreach (var unreachableDeviceSerialNumber in this.unreachableDeviceSerialNumbers)
                {
                    if (multipleSelectedDeviceInfo.Any(deviceInfo => deviceInfo.SerialNumber.Equals(unreachableDeviceSerialNumber, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        unreachableDevicePresent = true;
                        this.localMessenger.Send(new UpdateDeviceReachableStateMessage(false));
                        break;
                    }
                }
            }

            if (!unreachableDevicePresent)
            {
                this.localMessenger.Send(new UpdateDeviceReachableStateMessage(true));
            }
        }

        /// <summary>
        ///     Devices the status verify worker progress changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ProgressChangedEventArgs" /> instance containing the event data.</param>
        private void DeviceStatusVerifyWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Each reported change shows either the unreachable count or an all-reachable success
            // alert.
            if (this.unreachableDeviceSerialNumbers.Count > 0)
            {
                this.AlertControl.ShowErrorAlert(
                    String.Format(
                        (string)Application.Current.Resources["RsUnreachableDeviceCount"],
                        this.unreachableDeviceSerialNumbers.Count),
                    2);

                return;
            }

            this.AlertControl.ShowSuccessAlert(
                (string)Application.Current.Resources["RsAllDevicesAreReachable"],
                2);

        }

        /// <summary>
        ///     Timers the elapsed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="T:System.Timers.ElapsedEventArgs" /> instance containing the event data.</param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Either there are no unreachable device or everything is resolved
            if (this.unreachableDeviceSerialNumbers.Count == 0)
            {
                // Stops the cycle when the list became empty between ticks.
                this.unreachableDevicesCheckTimer.Stop();
                return;
            }

            // After the first long wait, later checks repeat every 10000 ms.
            if (this.unreachableDevicesCheckTimer.Interval
                == 60000)
            {
                this.unreachableDevicesCheckTimer.Interval =
                    10000;
            }

            // A tick that arrives while the worker is still running is skipped.
            if (!this.unreachableDevicesCheckWorker.IsBusy)
            {
                this.unreachableDevicesCheckWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        ///     Observables the devices information collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        private void ObservableDevicesInfo_CollectionChanged(
            object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only membership changes raise this; toggling IsSelected or IsReachable on an item
            // sends no count message.
            localMessenger.Send(new UpdatePhysicalDeviceCountsMessage());
        }

        /// <summary>
        ///     Downloads the device asynchronous.
        /// </summary>
        /// <returns></returns>
        private Task DownloadDeviceAsync()
        {
            return Task.Run(
                () =>
                    {
                        // Runs on a pool thread and picks one physical source device.
                        Device activeDevice = this.dataService.GetActiveDevice();
                        string selectedDeviceInfoSerialNumber = string.Empty;

                        if (this.DesignMode == DesignMode.SingleView)
                        {
                            // SingleView uses the first mapped serial; MultiViews uses the first
                            // checked device, or an empty serial when none is checked.
                            selectedDeviceInfoSerialNumber = this.DeviceAssociation.First().Value;
                        }
                        else
                        {
                            DeviceInfo selectedDeviceInfo = this.ObservableDevicesInfo
                            .Where(deviceInfo => deviceInfo.IsSelected)
                            .FirstOrDefault();
                            selectedDeviceInfoSerialNumber = selectedDeviceInfo != null ? selectedDeviceInfo.SerialNumber : string.Empty;
                        }

                        Device device = this.dataService.DownloadDevice(activeDevice.Id, selectedDeviceInfoSerialNumber);

                        if (device != null)
                        {
                            // The downloaded device replaces the stored one. DEVICE_DOWNLOADED,
                            // sent on the UI dispatcher, makes UpdateActiveDevice resync the
                            // virtual devices and pick up a changed name.
                            this.dataService.UpdateDevice(device);
                            this.AlertControl.ShowSuccessAlert(
                                (string)Application.Current.Resources["RsDownloadSuccess"],
                                2);

                            Application.Current.Dispatcher.Invoke(() =>
                                {
                                    this.localMessenger.Send(new UpdateActiveDeviceMessage(
                                       activeDevice.Id,
                                       DeviceChangeFlags.DEVICE_DOWNLOADED));
                                });
                        }
                        else
                        {
                            // The serial is recorded so the callback in DownloadDevice removes it
                            // from the cache and the list.
                            this.failedDeviceSerialNumber = selectedDeviceInfoSerialNumber;
                            this.AlertControl.ShowErrorAlert(
                                (string)Application.Current.Resources["RsUnableToDownload"],
                                2);
                        }

                        // Overlay off and Ready are sent after both outcomes.
                        this.DownLoadingOverlayVisible = false;

                        this.localMessenger.Send(new UpdateDeviceStatusMessage(DeviceStatus.Ready));
                    });
        }

        /// <summary>
        ///     Shows the device already added message.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="ipAddress">The ip address.</param>
        private void ShowDeviceAlreadyAddedMessage(string serialNumber, string ipAddress)
        {
            // Builds a three-line text: the resource heading, then IP and serial lines indented by
            // four spaces, each ending with a newline.
            string message = (string)Application.Current.Resources["RsDeviceAlreadyAddedMessage"] + "\n";
            message += "    " + (string)Application.Current.Resources["RsDeviceIpAddress"] + " " + ipAddress
                       + "\n";
            message += "    " + (string)Application.Current.Resources["RsDeviceSerialNumber"] + " " + serialNumber
                       + "\n";

            this.dialogService.ShowMessage(
                message,
                (string)Application.Current.Resources["RsSearchForDeviceTitle"]);
        }

        #region Device Association Methods

        /// <summary>
        ///     Refreshes the device association identifier list.
        /// </summary>
        private void RefreshDevicesIdList()
        {
            // Labels follow list position, not device id. Example: three virtual devices give A, B
            // and C, taken in order from the alphabet array.
            this.DeviceAssociationIdList.Clear();
            for (int i = 0; i < this.VirtualDevices.Count; i++)
            {
                this.DeviceAssociationIdList.Add(alphabetArray[i].ToString());
            }

        }

        /// <summary>
        ///     Refreshes the virtual device list on Active Background Media Selection Changed.
        /// </summary>
        private void OnVirtualDevicesListChanged()
        {
            // Full resync with the active design: add new devices, refresh renamed ones, drop ones
            // that left, then relabel and recompute the flag.
            WallDesign design = this.dataService.GetActiveDesign();
            if (design == null)
            {
                // With no active design every list is emptied and the flag is false.
                this.VirtualDevices.Clear();
                this.DeviceAssociationList.Clear();
                this.DeviceAssociationIdList.Clear();
                this.AreAllDevicesAssociated = false;
                return;
            }

            // Maintaining a list of devices in the active design to find the Device Ids not part of the current desing
            // Those will be removed from the listing shortly
            List<string> activeDesignDeviceIdList = new List<string>();

            foreach (var backgroundMedia in design.BackgroundMedias)
            {
                foreach (var device in backgroundMedia.Devices)
                {
                    activeDesignDeviceIdList.Add(device.Id);

                    // New ids are appended, so the existing order, including manual moves, is
                    // kept.
                    if (!this.VirtualDevices.Any(id => id.Id.Equals(device.Id)))
                    {
                        this.VirtualDevices.Add(new VirtualDeviceIdAndName(device.Id, device.Name));
                    }
                    else // There may be a change in the device name
                        {
                            int index = this.VirtualDevices.IndexOf(this.VirtualDevices.Where(dev => dev.Id.Equals(device.Id)).FirstOrDefault());
                            if (index != -1) // It should be either 1) found always or 2) not found at all. Just ensuring not to disturb the operation due to any anomaly
                            {
                                if (!this.VirtualDevices[index].Name.Equals(device.Name))
                                {
                                    // A rename replaces the item at the same index instead of
                                    // changing it, so the collection raises a replace notification
                                    // for the view.
                                    this.VirtualDevices[index] = new VirtualDeviceIdAndName(device.Id, device.Name);
                                }
                            }
                        }
                }
            }

            // Found in the this.VirtualDevices but not anywhere in the active design
            // Remove that id from the this.VirtualDevices and also from the device association
            List<string> deviceIdsToRemove = new List<string>();
            // Ids to drop are gathered first, because removing from VirtualDevices while
            // enumerating it throws InvalidOperationException.
            foreach (var virtualDevice in this.VirtualDevices)
            {
                if (!activeDesignDeviceIdList.Contains(virtualDevice.Id))
                {
                    deviceIdsToRemove.Add(virtualDevice.Id);
                }
            }

            // Each dropped id also loses its association entry, if it has one. Example:
            // VirtualDevices d1, d2, d3 with a design holding d1, d3, d4 end as d1, d3, d4,
            // labelled A, B, C.
            foreach (string id in deviceIdsToRemove)
            {
                int indexToBeRemoved = this.VirtualDevices.IndexOf(this.VirtualDevices.Where(dev => dev.Id.Equals(id)).FirstOrDefault());
                this.VirtualDevices.RemoveAt(indexToBeRemoved);
                indexToBeRemoved = this.DeviceAssociationList.IndexOf(this.DeviceAssociationList.Where(dev => dev.VirtualDeviceId.Equals(id)).FirstOrDefault());
                if (indexToBeRemoved != -1)
                {
                    this.DeviceAssociationList.RemoveAt(indexToBeRemoved);
                }                
            }

            this.RefreshDevicesIdList();
            // Same rule as in UpdateDeviceAssociation: at least one virtual device and equal
            // counts.
            this.AreAllDevicesAssociated = this.VirtualDevices.Count > 0 && this.VirtualDevices.Count == this.DeviceAssociationList.Count;
        }

        /// <summary>
        ///     Called when Virtual devices added.
        /// </summary>
        private void OnVirtualDevicesAdded()
        {
            // Only appends ids missing from VirtualDevices; names, removals and order stay as they
            // are.
            WallDesign design = dataService.GetActiveDesign();
            foreach (BackgroundMedia media in design.BackgroundMedias)
            {
                foreach (Device device in media.Devices)
                {
                    if (!this.VirtualDevices.Any(dev => dev.Id.Equals(device.Id)))
                    {
                        this.VirtualDevices.Add(new VirtualDeviceIdAndName(device.Id, device.Name));
                    }
                }
            }

            this.RefreshDevicesIdList();
            this.AreAllDevicesAssociated = this.VirtualDevices.Count > 0 && this.VirtualDevices.Count == this.DeviceAssociationList.Count;
        }

        /// <summary>
        ///     Called when Virtual device deleted.
        /// </summary>
        private void OnVirtualDevicesDeleted()
        {
            // Prune-only counterpart of the full resync: removes the virtual devices, and their
            // association entries, that no longer appear in the active design.
            WallDesign design = dataService.GetActiveDesign();

            List<string> activeDesignDeviceIdList = new List<string>();
            foreach (BackgroundMedia media in design.BackgroundMedias)
            {
                foreach (Device device in media.Devices)
                {
                    activeDesignDeviceIdList.Add(device.Id);
                }
            }

            var deviceIdsToRemove = new List<string>();

            // Found in the this.VirtualDevices but not anywhere in the active design
            // Remove that id from the this.VirtualDevices and also from the device association
            foreach (var virtualDevice in this.VirtualDevices)
            {
                if (!activeDesignDeviceIdList.Any(id => id.Equals(virtualDevice.Id)))
                {
                    deviceIdsToRemove.Add(virtualDevice.Id);
                }
            }

            foreach (string id in deviceIdsToRemove)
            {
                int indexToBeRemoved = this.VirtualDevices.IndexOf(this.VirtualDevices.Where(dev => dev.Id.Equals(id)).FirstOrDefault());
                this.VirtualDevices.RemoveAt(indexToBeRemoved);
                indexToBeRemoved = this.DeviceAssociationList.IndexOf(this.DeviceAssociationList.Where(dev => dev.VirtualDeviceId.Equals(id)).FirstOrDefault());
                if (indexToBeRemoved != -1)
                {
                    this.DeviceAssociationList.RemoveAt(indexToBeRemoved);
                }
            }

            this.RefreshDevicesIdList();
            // Same rule as elsewhere, with an added null check on the association list.
            this.AreAllDevicesAssociated = this.VirtualDevices.Count > 0 && this.DeviceAssociationList != null && this.VirtualDevices.Count == this.DeviceAssociationList.Count;
        }

        /// <summary>
        ///     Called when Virtual device name changed.
        /// </summary>
        private void OnActiveVirtualRenamed()
        {
            // Only the active device's entry is renamed, by replacing it at the same index; if its
            // id is not listed, nothing changes.
            Device device = dataService.GetActiveDevice();
            int indexToBeRenamed = this.VirtualDevices.IndexOf(this.VirtualDevices.Where(dev => dev.Id.Equals(device.Id)).FirstOrDefault());

            if (indexToBeRenamed != -1)
            {
                this.VirtualDevices[indexToBeRenamed] = new VirtualDeviceIdAndName(device.Id, device.Name);
            }
        }

        #endregion

        #endregion
    }
}
