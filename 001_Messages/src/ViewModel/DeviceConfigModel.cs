/*
 * Exposes three bindable flags: whether the data service has an active device, whether it has
 * active background media, and whether bezel settings are in live mode. It also turns an
 * output-tab command into an output-selection message. The constructor subscribes four handlers on
 * the default messenger. Three of them filter by change flag and then re-read the active items
 * from the injected service rather than from the message. The bezel handler copies the value the
 * message carries. All three flags start false and change only when a matching message arrives.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RaldaZa.Messages;
using RaldaZa.Model;
using QH2GOLogger;
using System;
using System.Linq;
using SelraVio;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// The only constructor registers the message handlers; without those registrations none of the
    /// flags would change after construction.
    /// </summary>
    public class DeviceConfigModel : ViewModelBase
    {
        #region Public Properties
        /// <summary>
        /// Queried for the current active device and background media each time a relevant change
        /// message arrives; nothing from it is cached here.
        /// </summary>
        private readonly IWallDesignService dataService;
        private readonly IInternalDialogService dialogService;
        /// <summary>
        /// Stays false until the first design, background media or device message triggers a query,
        /// even if the service has no active device at that point.
        /// </summary>
        private bool isActiveDeviceNull;
        public bool IsActiveDeviceNull
        {
            get
            {
                return isActiveDeviceNull;
            }

            set
            {
                // Set from ViewModelBase raises PropertyChanged only when the new value differs,
                // so repeated refreshes with the same result do not notify bindings.
                Set(ref isActiveDeviceNull, value);
            }
        }

        private bool isActiveBackgroundMediaNull;
        public bool IsActiveBackgroundMediaNull
        {
            get
            {
                return isActiveBackgroundMediaNull;
            }

            set
            {
                Set(ref isActiveBackgroundMediaNull, value);
            }
        }

        private bool isBezelSettingInLiveMode;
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
        /// Bound to the output tabs; its string parameter must hold an integer output index, as
        /// OutputTabChanged parses it.
        /// </summary>
        public RelayCommand<string> OutputTabChangedCommand { get; private set; }

        #endregion

        #region Public Functions

        /// <summary>
        /// Initializes a new instance of the DeviceConfigModel class.
        /// </summary>
        public DeviceConfigModel(IWallDesignService dataService, IInternalDialogService dialogService)
        {
            this.Log().Info($"{SelraVio.Utils.GetCurrentMethodName()} - {"Entered"}");

            this.dataService = dataService;
            this.dialogService = dialogService;
            // Built without a can-execute predicate, so the command is always enabled.
            this.OutputTabChangedCommand = new RelayCommand<string>(this.OutputTabChanged);

            // register collection change message from services
            Messenger.Default.Register<UpdateActiveDesignMessage>(this, UpdateActiveDesign);
            Messenger.Default.Register<UpdateActiveBackgroundMediaMessage>(this, UpdateActiveBackgroundMessage);
            Messenger.Default.Register<UpdateActiveDeviceMessage>(this, UpdateActiveDevice);
            // The four registrations are independent of each other, because each handler either
            // re-reads service state or copies one value from its message.
            Messenger.Default.Register<UpdateBezelModeMessage>(this, UpdateBezelMode);

            this.Log().Info($"{SelraVio.Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        public void ShowInvalidNetworkConfigMessage()
        {
            // A trailing newline is appended to the resource text before it is passed as the
            // message body; the dialog title comes from a second resource key.
            string messageText = (string)System.Windows.Application.Current.Resources["RsErrorMessageInvalidNetworkConfiguration"] + "\n";
            dialogService.ShowMessage(messageText,
                                    (string)System.Windows.Application.Current.Resources["RsErrorMessageBoxTitle"]);
        }

        // local reference to loggers we need
        private static ILogger log = LogManager.GetLoggerByName("PowerwallUILog.log");
        #endregion

        #region Private Functions

        /// <summary>
        /// Updates the active background message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateActiveBackgroundMessage(UpdateActiveBackgroundMediaMessage message)
        {
            // Only these four media change kinds cause a refresh; any other flag value leaves both
            // flags as they were.
            if (message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_ADDED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_DELETED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_SELECTION_CHANGED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.UNDEFINED)
            {
                // Both flags are recomputed here, not only the media flag, so the device flag also
                // follows background media changes.
                this.IsActiveBackgroundMediaNull = (dataService.GetActiveBackgroundMedia() == null ? true : false);
                this.IsActiveDeviceNull = (dataService.GetActiveDevice() == null ? true : false);
            }
        }

        /// <summary>
        /// Updates the active design.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateActiveDesign(UpdateActiveDesignMessage message)
        {
            // Same refresh as for background media, triggered by five design change kinds; other
            // design flags are ignored.
            if (message.DesignChangeFlags == DesignChangeFlags.DESIGN_DELETED ||
                message.DesignChangeFlags == DesignChangeFlags.DESIGN_SELECTION_CHANGED ||
                message.DesignChangeFlags == DesignChangeFlags.NEW_DESIGN_ADDED ||
                message.DesignChangeFlags == DesignChangeFlags.SAVE_DESIGN_REQUIRED ||
                message.DesignChangeFlags == DesignChangeFlags.UNDEFINED)
            {
                this.IsActiveBackgroundMediaNull = (dataService.GetActiveBackgroundMedia() == null ? true : false);
                this.IsActiveDeviceNull = (dataService.GetActiveDevice() == null ? true : false);
            }
        }

        /// <summary>
        /// Outputs the tab changed.
        /// </summary>
        /// <param name="commandParameter">The command parameter.</param>
        private void OutputTabChanged(string commandParameter)
        {
            // Int32.Parse throws for a null, empty or non-numeric parameter, so the bound value
            // must be a plain integer; for example, "2" sends output index 2 with the UNDEFINED
            // change flag.
            Messenger.Default.Send(new UpdateSelectedOutputMessage(Int32.Parse(commandParameter), OutputChangeFlags.UNDEFINED));
        }

        /// <summary>
        /// Updates the active device.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateActiveDevice(UpdateActiveDeviceMessage message)
        {
            // Only the device flag is refreshed for these four device change kinds; the background
            // media flag is left untouched.
            if (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_ADDED ||
                message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_DELETED ||
                message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_SELECTION_CHANGED ||
                message.DeviceChangeFlags == DeviceChangeFlags.UNDEFINED)
            {
                this.IsActiveDeviceNull = (dataService.GetActiveDevice() == null ? true : false);
            }
        }

        /// <summary>
        /// Updates the bezel mode.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateBezelMode(UpdateBezelModeMessage message)
        {
            // No filtering here: every bezel message overwrites the flag with the value it
            // carries.
            this.IsBezelSettingInLiveMode = message.IsBezelInLiveMode;
        }
        #endregion
    }
}
