/*
 * Presents and edits the input-side state of a display wall design: the active background media's
 * source, visibility, rectangle and aspect ratio, plus the active device's input setting and
 * copy-protection flag. Each command method checks for an active design, background media or
 * device, writes the change through IWallDesignService or ISettingsService, and then broadcasts a
 * change message. This instance is registered on the same messenger, so its handlers are what read
 * service state back into the bound properties, either one field at a time or by a full
 * LoadContext that clears first. Rectangles are stored in the design's unit and converted to and
 * from the user's PhysicalViewUnitMeasurement at this boundary, so that preference must be loaded
 * before any context is built. When the media rectangle changes, output source rectangles of every
 * device on that media are rescaled and saved as one batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using QH2GOLogger;
using RaldaZa.Messages;
using RaldaZa.Model;
using RaldaZa.Messages.InputManagement;
using RaldaZa.Views.UISettings;
using SelraVio;
using RaldaZa.Properties;
using StyleCop;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// View model for the input tab; all lasting state lives in the services, and the properties
    /// here are a unit-converted projection that the message handlers refresh after each change.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "Reviewed.")]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public class InputManagementModel : ViewModelBase, IInputManagementModel
    {
        #region Public Properties

        /// <summary>
        /// Every property setter goes through MvvmLight's Set, which stores the value and raises
        /// PropertyChanged only when it differs from the current one, so assigning an equal value
        /// is silent. SelectedSourceMedia is refreshed by UpdateSelectedSourceMedia from the active
        /// background media; its setter does not write back to the service.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public SourceMediaBase SelectedSourceMedia
        {
            get
            {
                return selectedSourceMedia;
            }

            set
            {
                Set(ref selectedSourceMedia, value);
            }
        }

        /// <summary>
        /// Mirrors the active background media's IsVisible; ClearContext resets it to true and a
        /// MEDIA_VISIBILITY_CHANGED message re-reads it.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public bool IsMediaImageVisible
        {
            get
            {
                return isMediaImageVisible;
            }

            set
            {
                Set(ref isMediaImageVisible, value);
            }
        }

        /// <summary>
        /// Media rectangle expressed in PhysicalViewUnitMeasurement, converted from the design's
        /// unit; null after ClearContext until an active background media is found.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public SimpleRectangle SourceMediaRectangle
        {
            get
            {
                return sourceMediaRectangle;
            }

            set
            {
                Set(ref sourceMediaRectangle, value);
            }
        }

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public AspectRatioInfo AspectRatioInfo
        {
            get
            {
                return aspectRatioInfo;
            }

            set
            {
                Set(ref aspectRatioInfo, value);
            }
        }

        /// <summary>
        /// Id of the service's active device, or null when none is active; written by LoadContext,
        /// UpdateActiveDevice and UpdateSelectedOutput.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public string ActiveDeviceId
        {
            get
            {
                return activeDeviceId;
            }

            set
            {
                Set(ref activeDeviceId, value);
            }
        }


        /// <summary>
        /// Design mode of the active design; UpdateActiveDevice uses it to decide whether a
        /// DEVICE_ADDED message needs a full reload, which happens only in SingleView.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public DesignMode WallDesignMode
        {
            get
            {
                return wallDesignMode;
            }

            set
            {
                Set(ref wallDesignMode, value);
            }
        }

        /// <summary>
        /// The message handlers write the backing field activeBackgroundMediaName directly, so
        /// those writes raise no PropertyChanged for this property.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public string ActiveBackgroundMediaName
        {
            get
            {
                return activeBackgroundMediaName;
            }

            set
            {
                Set(ref activeBackgroundMediaName, value);
            }
        }

        /// <summary>
        /// True when the active device config has no enabled output. ClearContext sets it true,
        /// LoadContext clears it only when an enabled output exists, and UpdateSelectedOutput
        /// recomputes it either way.
        /// </summary>
        public bool AreAllOutputsDisabled
        {
            get
            {
                return areAllOutputsDisabled;
            }

            set
            {
                Set(ref areAllOutputsDisabled, value);
            }
        }

        /// <summary>
        /// User's preferred unit for displayed physical sizes; starts at Inch and is refreshed in
        /// the constructor and on preference messages. Every conversion between view values and
        /// service values uses it as the view-side unit.
        /// </summary>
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
        /// Mirrors the active device's CopyProtectionSupport. ClearContext does not reset it, so it
        /// keeps its previous value when no device is active.
        /// </summary>
        public bool CopyProtectionSupport
        {
            get
            {
                return copyProtectionSupport;
            }

            set
            {
                Set(ref copyProtectionSupport, value);
            }
        }

        /// <summary>
        /// Replaced by a new collection from the settings service rather than edited in place, so
        /// bindings see a new instance after each add, rename, edit or delete.
        /// </summary>
        public ObservableCollection<InputSetting> InputSettings
        {
            get
            {
                return inputSettings;
            }

            set
            {
                Set(ref inputSettings, value);
            }
        }

        /// <summary>
        /// Either an entry of InputSettings or, for a device config whose setting is named Custom,
        /// a clone of that config's setting. Becomes null when the config's setting name matches no
        /// entry.
        /// </summary>
        public InputSetting SelectedInputSetting
        {
            get
            {
                return selectedInputSetting;
            }

            set
            {
                Set(ref selectedInputSetting, value);
            }
        }

        /// <summary>
        /// Loaded from the settings service in the constructor; UpdateSelectedSourceMedia picks
        /// SelectedSourceMedia out of it with Equals.
        /// </summary>
        public ObservableCollection<SourceMediaBase> SourcesMedia
        {
            get
            {
                return sourcesMedia;
            }

            set
            {
                Set(ref sourcesMedia, value);
            }
        }
        #endregion

        #region Commands Property Handler
        /// <summary>
        /// Commands are created once in the constructor, each wrapping the method it is built with
        /// and passing the view's parameter straight through.
        /// </summary>
        public RelayCommand SendHelpMessageCommand { get; private set; }
        public RelayCommand<SourceMediaBase> SetSourceMediaBaseCommand { get; private set; }
        public RelayCommand<bool> SetBackgroundMediaVisibilityCommand { get; private set; }
        public RelayCommand<InputSetting> AddInputSettingCommand { get; private set; }
        public RelayCommand<List<InputSetting>> DeleteInputSettingCommand { get; private set; }
        public RelayCommand<SimpleRectangle> SetBackgroundMediaRectangleCommand { get; private set; }
        public RelayCommand<EnablingMediaAspectRatioContext> EnableMediaAspectRatioCommand { get; private set; }
        public RelayCommand DisableMediaAspectRatioCommand { get; private set; }
        public RelayCommand MaximizeSourceMediaRectangleCommand { get; private set; }
        public RelayCommand<string> SelectInputSettingCommand { get; private set; }
        public RelayCommand<int> SetCustomInputSettingWidthCommand { get; private set; }
        public RelayCommand<int> SetCustomInputSettingHeightCommand { get; private set; }
        public RelayCommand<int> SetCustomInputSettingRefreshRate_mHzCommand { get; private set; }
        public RelayCommand<bool> SetCopyProtectionSupportCommand { get; private set; }
        public RelayCommand<KeyValuePair<string, string>> RenameInputSettingCommand { get; private set; }
        public RelayCommand<KeyValuePair<string, InputSetting>> EditInputSettingInfoCommand { get; private set; }
        #endregion

        #region Fields

        /// <summary>
        /// Wall design service: source of the active design, background media, device and device
        /// config, and the store that every geometry and device change is written to.
        /// </summary>
        [SuppressMessage(
            "StyleCop.CSharp.MaintainabilityRules",
            "SA1401:FieldsMustBePrivate",
            Justification = "Reviewed.")]

        private readonly IWallDesignService dataService;
        /// <summary>
        /// Used only to show the error box when maximizing the media fails.
        /// </summary>
        private readonly IInternalDialogService dialogService;
        /// <summary>
        /// Supplies and persists the input setting list and the source media list.
        /// </summary>
        private readonly ISettingsService settingsService;
        private string activeDeviceId = null;
        private string activeBackgroundMediaName = null;
        private DesignMode wallDesignMode;
        private ObservableCollection<InputSetting> inputSettings;
        private SourceMediaBase selectedSourceMedia = null;
        private bool isMediaImageVisible = false;
        private bool areAllOutputsDisabled;
        private UnitMeasurement physicalViewUnitMeasurement = UnitMeasurement.Inch;
        private InputSetting selectedInputSetting;
        /// <summary>
        /// Non-null from the start so bindings have a collection before the constructor loads the
        /// real list.
        /// </summary>
        private ObservableCollection<SourceMediaBase> sourcesMedia = new ObservableCollection<SourceMediaBase>();

        // Information about physical background media
        private SimpleRectangle sourceMediaRectangle = new SimpleRectangle();
        /// <summary>
        /// Shared with the view as one instance and changed in place through Copy and ClearInfo;
        /// this class never reassigns the field.
        /// </summary>
        private AspectRatioInfo aspectRatioInfo = new AspectRatioInfo();
        // Information about the device for the selected output
        private bool copyProtectionSupport = false;

        // For sending messages.
        private GalaSoft.MvvmLight.Messaging.IMessenger localMessenger;
        private static ILogger log = LogManager.GetLoggerByName("PowerwallUILog.log");
        #endregion

        /// <summary>
        /// Parameter of EnableMediaAspectRatioCommand: the aspect ratio settings to store plus the
        /// media width and height, both in PhysicalViewUnitMeasurement units.
        /// </summary>
        public struct EnablingMediaAspectRatioContext
        {
            public AspectRatioInfo AspectRatioInfo;
            public double MediaWidth;
            public double MediaHeight;
        };

        #region Constructors
        /// <summary>
        /// Order matters: preferences come first so PhysicalViewUnitMeasurement is set before
        /// LoadContext converts rectangles, and the services and both lists must be assigned before
        /// LoadContext, which reads the services, looks up SelectedInputSetting in InputSettings
        /// and, through ClearContext, searches SourcesMedia. Messenger registrations come last, so
        /// no message reaches this instance before its context is built.
        /// </summary>
        public InputManagementModel(
            IWallDesignService dataService,
            IInternalDialogService dialogService,
            ISettingsService settingsService,
            GalaSoft.MvvmLight.Messaging.IMessenger msgr)
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            // set up preferences helper
            UpdatePreferencesSettings();

            this.dataService = dataService;
            this.dialogService = dialogService;
            this.settingsService = settingsService;
            this.SourcesMedia = new ObservableCollection<SourceMediaBase>(settingsService.GetSourcesMedia());
            this.InputSettings = new ObservableCollection<InputSetting>(settingsService.GetInputSettings());
            this.SourcesMedia = new ObservableCollection<SourceMediaBase>(settingsService.GetSourcesMedia());            
            // Initialize selected input setting, this is being overridden when a device is selected.
            //  However this is also possible to be overridden by service when a wall design is selected. 
            this.SelectedInputSetting = InputSettings.FirstOrDefault((inputSetting) => inputSetting.FriendlyName.Equals("3840x2160@60"));
            // Design mode and context are read once here; UpdateActiveDesign repeats both steps
            // when the design changes.
            UpdateWallDesignMode();
            LoadContext();

            // Initialize the Commands.
            SendHelpMessageCommand = new RelayCommand(SendHelpMessage);
            SetSourceMediaBaseCommand = new RelayCommand<SourceMediaBase>(SetSourceMediaBase);
            SetBackgroundMediaVisibilityCommand = new RelayCommand<bool>(SetBackgroundMediaVisibility);
            SetBackgroundMediaRectangleCommand = new RelayCommand<SimpleRectangle>(SetBackgroundMediaRectangle);
            EnableMediaAspectRatioCommand = new RelayCommand<EnablingMediaAspectRatioContext>(EnableMediaAspectRatio);
            DisableMediaAspectRatioCommand = new RelayCommand(DisableMediaAspectRatio);
            MaximizeSourceMediaRectangleCommand = new RelayCommand(MaximizeSourceMediaRectangle);
            SelectInputSettingCommand = new RelayCommand<string>(SelectInputSetting);            
            SetCopyProtectionSupportCommand = new RelayCommand<bool>(SetCopyProtectionSupport);            
            SetCustomInputSettingWidthCommand = new RelayCommand<int>(SetCustomInputSettingWidth);            
            SetCustomInputSettingHeightCommand = new RelayCommand<int>(SetCustomInputSettingHeight);
            SetCustomInputSettingRefreshRate_mHzCommand = new RelayCommand<int>(SetCustomInputSettingRefreshRate_mHz);
            AddInputSettingCommand = new RelayCommand<InputSetting>(AddInputSetting);
            DeleteInputSettingCommand = new RelayCommand<List<InputSetting>>(DeleteInputSettings);
            RenameInputSettingCommand = new RelayCommand<KeyValuePair<string, string>>(RenameInputSetting);
            EditInputSettingInfoCommand = new RelayCommand<KeyValuePair<string, InputSetting>>(EditInputSettingInfo);
            // The same messenger is used for sending and receiving, so messages this instance
            // sends also reach its own handlers registered below.
            localMessenger = msgr;
            localMessenger.Register<UpdateActiveDesignMessage>(this, UpdateActiveDesign);
            localMessenger.Register<UpdateActiveBackgroundMediaMessage>(this, UpdateActiveBackground);
            localMessenger.Register<UpdateActiveDeviceMessage>(this, UpdateActiveDevice);
            localMessenger.Register<UpdateSelectedOutputMessage>(this, UpdateSelectedOutput);
            localMessenger.Register<UpdatePreferencesSetttingsMessage>(this, UpdatePreferencesSettings);
            localMessenger.Register<UpdateInputSettingsListMessage>(this, UpdateInputSettingsList);

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }

        /// <summary>
        /// Handles the list-changed message that add, rename, edit and delete send. Reloads the
        /// whole list from the settings service before forwarding the message's setting and status
        /// in UpdateUIInputInfoListMessage, so receivers of the UI message already see the new
        /// list.
        /// </summary>
        private void UpdateInputSettingsList(UpdateInputSettingsListMessage message)
        {
            this.InputSettings = new ObservableCollection<InputSetting>(settingsService.GetInputSettings());
            localMessenger.Send(new UpdateUIInputInfoListMessage(message.SelectedInputSetting, message.PWStatus));
        }

        /// <summary>
        /// Persists the new setting and sends the ADDED list message whatever status comes back, so
        /// success or failure reaches the UI through UpdateInputSettingsList.
        /// </summary>
        private void AddInputSetting(InputSetting inputSetting)
        {
            PowerWallStatus pwStatus = settingsService.AddInputSetting(inputSetting);
            localMessenger.Send(new UpdateInputSettingsListMessage(InputSettingsChangeFlags.ADDED, inputSetting.FriendlyName, pwStatus));
        }

        /// <summary>
        /// Key is the current friendly name and Value the new one. The design is reloaded and the
        /// list message sent only on Success; on any other status nothing is sent.
        /// </summary>
        private void RenameInputSetting(KeyValuePair<string, string> renameContext)
        {
            var oldName = renameContext.Key;
            var renamedInputSetting = renameContext.Value;
            PowerWallStatus pwStatus = settingsService.RenameInputSetting(oldName, renamedInputSetting);
            if (pwStatus == PowerWallStatus.Success)
            {
                dataService.ReloadDesign();
                localMessenger.Send(new UpdateInputSettingsListMessage(InputSettingsChangeFlags.RENAMED, renamedInputSetting, pwStatus));
            }
        }

        /// <summary>
        /// Key is the setting's friendly name before the edit, Value the edited setting, whose
        /// FriendlyName may differ. Unlike rename, the list message is sent with the returned
        /// status whether or not the edit succeeded.
        /// </summary>
        private void EditInputSettingInfo(KeyValuePair<string, InputSetting> editContext)
        {
            var oldFriendlyName = editContext.Key;
            var renamedInputSettingInfo = editContext.Value;
            PowerWallStatus pwStatus = settingsService.EditInputSettingInfo(oldFriendlyName, renamedInputSettingInfo);
            if (pwStatus == PowerWallStatus.Success)
            {
                dataService.ReloadDesign();
                // When the edited setting is the selected one (names compared ignoring case), the
                // list is reloaded first so that SelectInputSetting, which finds the setting by
                // its new name in InputSettings, sees the edited entry; it then applies that
                // setting to the active device and recomputes its output positions.
                if (SelectedInputSetting.FriendlyName.Equals(oldFriendlyName, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.InputSettings = new ObservableCollection<InputSetting>(settingsService.GetInputSettings());
                    SelectInputSetting(renamedInputSettingInfo.FriendlyName);
                }

                localMessenger.Send(new UpdateInputSettingsListMessage(InputSettingsChangeFlags.EDITTED, renamedInputSettingInfo.FriendlyName, pwStatus));
            }
            else
            {
                localMessenger.Send(new UpdateInputSettingsListMessage(InputSettingsChangeFlags.EDITTED, renamedInputSettingInfo.FriendlyName, pwStatus));
            }
        }

        /// <summary>
        /// Deletes the whole batch in one service call and always sends a DELETED list message with
        /// no setting name; the status passed on equals the one returned, Success included.
        /// </summary>
        private void DeleteInputSettings(List<InputSetting> inputSettingList)
        {
            PowerWallStatus pwStatus = settingsService.DeleteInputSettings(inputSettingList);
            if (pwStatus == PowerWallStatus.Success)
            {
                localMessenger.Send(new UpdateInputSettingsListMessage(InputSettingsChangeFlags.DELETED, null, PowerWallStatus.Success));
            }
            else
            {
                localMessenger.Send(new UpdateInputSettingsListMessage(InputSettingsChangeFlags.DELETED, null, pwStatus));
            }
        }
        #endregion // Constructors


        #region Public Methods

        /// <summary>
        /// Makes newSourceMedia the source of the active background media. A null argument or no
        /// active background media returns with no change and no message; otherwise
        /// MEDIA_PATH_CHANGED makes UpdateActiveBackground refresh SelectedSourceMedia.
        /// </summary>
        public void SetSourceMediaBase(SourceMediaBase newSourceMedia)
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            
            // check argument is valid
            if (newSourceMedia == null)
            {
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            var backgroundMedia = dataService.GetActiveBackgroundMedia();
            if (backgroundMedia == null)
            {
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            // call the service for setting the source media
            dataService.SetBackgroundMediaSource(backgroundMedia.Name, newSourceMedia);

            // Send message in order to update view
            localMessenger.Send(new UpdateActiveBackgroundMediaMessage(backgroundMedia.Name, BackgroundMediaChangeFlags.MEDIA_PATH_CHANGED));

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }


        /// <summary>
        /// Sets the active background media's visibility and sends MEDIA_VISIBILITY_CHANGED, whose
        /// handler copies IsVisible back into IsMediaImageVisible. The message is sent even when
        /// the value is unchanged.
        /// </summary>
        public void SetBackgroundMediaVisibility(bool isVisible)
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            
            var backgroundMedia = dataService.GetActiveBackgroundMedia();
            if (backgroundMedia == null)
            {
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }
            
            // call the service for setting the background media visibility
            dataService.SetBackgroundMediaVisibility(backgroundMedia.Name, isVisible);

            // Send message in order to update view
            localMessenger.Send(new UpdateActiveBackgroundMediaMessage(backgroundMedia.Name, BackgroundMediaChangeFlags.MEDIA_VISIBILITY_CHANGED));

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }


        /// <summary>
        /// newMediaRect is in PhysicalViewUnitMeasurement; it is converted to the active design's
        /// unit before it is compared or stored. Requires an active design, checked below, and an
        /// active background media, which is read without a check.
        /// </summary>
        public void SetBackgroundMediaRectangle(SimpleRectangle newMediaRect)
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            
            var activeDesign = dataService.GetActiveDesign();
            if (activeDesign == null)
            {
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            // convert given newMediaRectange to wallDesign default UnitMeasurement
            UnitMeasurement unitMeasurement = activeDesign.PhysicalWall.UnitMeasurement;
            var convertedMediaRect = UnitMeasurementHelper.ConvertToUnitMeasurement(newMediaRect, PhysicalViewUnitMeasurement, unitMeasurement);

            // call the service for setting the mediaa rectangle
            var bm = dataService.GetActiveBackgroundMedia();

            // Test by comparing left, top, width, height explicitly.
            if (bm.MediaRect.Left == convertedMediaRect.Left &&
                    bm.MediaRect.Top == convertedMediaRect.Top &&
                    bm.MediaRect.Width == convertedMediaRect.Width &&
                    bm.MediaRect.Height == convertedMediaRect.Height)
            {
                // Reached only when all four edges match exactly after conversion; a change in any
                // one of them, even a move that keeps the size, goes on to store the rectangle,
                // rescale outputs and send the message.
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            // Previous rectangle, read before the service call, which
            // UpdateOutputsRectangleOnBackgroundMediaResing compares with the new one to rescale
            // each output's source rectangle.
            SimpleRectangle oldMediaRect = bm.MediaRect.Clone();
            dataService.SetBackgroundMediaRectangle(bm.Name, convertedMediaRect);

            // update the output rectangles
            UpdateOutputsRectangleOnBackgroundMediaResing(oldMediaRect);

            // Send message in order to update view
            localMessenger.Send(new UpdateActiveBackgroundMediaMessage(bm.Name, BackgroundMediaChangeFlags.MEDIA_RECTANGLE_CHANGED));

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }


        /// <summary>
        /// Stores the aspect ratio settings, then a rectangle that keeps the old Left and Top but
        /// takes the width and height from the context, converted from PhysicalViewUnitMeasurement
        /// to the design's unit. Output source rectangles are rescaled only when KeepAspectRatio is
        /// true; MEDIA_ASPECT_RATIO_ENABLED is sent in both cases and makes the handler re-read the
        /// rectangle and aspect ratio.
        /// </summary>
        public void EnableMediaAspectRatio(EnablingMediaAspectRatioContext context)
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            
            var bm = dataService.GetActiveBackgroundMedia();
            var oldMediaRect = bm.MediaRect.Clone();

            var newMediaRect = oldMediaRect.Clone();

            // convert the modified width, height to design default UnitMeasurement
            newMediaRect.Width = UnitMeasurementHelper.ConvertToUnitMeasurement(context.MediaWidth, PhysicalViewUnitMeasurement, dataService.GetActiveDesign().PhysicalWall.UnitMeasurement);
            newMediaRect.Height = UnitMeasurementHelper.ConvertToUnitMeasurement(context.MediaHeight, PhysicalViewUnitMeasurement, dataService.GetActiveDesign().PhysicalWall.UnitMeasurement);

            dataService.SetBackgroundMediaAspectRatio(bm.Name, context.AspectRatioInfo);

            dataService.SetBackgroundMediaRectangle(bm.Name, newMediaRect);

            // update the output rectangles
            if (context.AspectRatioInfo.KeepAspectRatio)
                UpdateOutputsRectangleOnBackgroundMediaResing(oldMediaRect);

            // Send message in order to update view
            localMessenger.Send(new UpdateActiveBackgroundMediaMessage(bm.Name, BackgroundMediaChangeFlags.MEDIA_ASPECT_RATIO_ENABLED));

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }


        /// <summary>
        /// Turns off KeepAspectRatio on the active background media and leaves the rest of its
        /// aspect ratio info as it was. Returns with no message when it is already off; the
        /// rectangle and outputs are not touched.
        /// </summary>
        public void DisableMediaAspectRatio()
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            
            var bm = dataService.GetActiveBackgroundMedia();
            if (!bm.AspectRatioInfo.KeepAspectRatio)
            {
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            var aspectRatioInfo = bm.AspectRatioInfo.Clone();
            aspectRatioInfo.KeepAspectRatio = false;
            dataService.SetBackgroundMediaAspectRatio(bm.Name, aspectRatioInfo);

            // Send message in order to update view
            localMessenger.Send(new UpdateActiveBackgroundMediaMessage(bm.Name, BackgroundMediaChangeFlags.MEDIA_ASPECT_RATIO_DISABLED));

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }
        
        
        /// <summary>
        /// Asks the service to enlarge the active background media to its maximum size. Requires an
        /// active design and background media. On success, outputs are rescaled from the rectangle
        /// read before the call and MEDIA_RECTANGLE_CHANGED refreshes SourceMediaRectangle.
        /// </summary>
        public void MaximizeSourceMediaRectangle()
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            
            var design = dataService.GetActiveDesign();
            if (design == null)
            {
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            var activeBackgroundMedia = dataService.GetActiveBackgroundMedia();
            if (activeBackgroundMedia == null)
            {
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            var oldMediaRect = activeBackgroundMedia.MediaRect.Clone();

            // A false result shows an error box whose text and title come from the application
            // resources, and returns without rescaling outputs or sending a message.
            bool rc = dataService.MaximizeBackgroundMediaSize(activeBackgroundMedia.Name);
            if (rc == false)
            {
                dialogService.ShowMessage(
                    (string)Application.Current.Resources["RsInvalidAreaAfterMaximize"],
                    (string)Application.Current.Resources["RsErrorMessageBoxTitle"]);
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            // update the output rectangles
            UpdateOutputsRectangleOnBackgroundMediaResing(oldMediaRect);
            
            // Send message in order to update view
            localMessenger.Send(new UpdateActiveBackgroundMediaMessage(activeBackgroundMedia.Name, BackgroundMediaChangeFlags.MEDIA_RECTANGLE_CHANGED));

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }
        

        /// <summary>
        /// Applies the named input setting to the selected config of the active device and moves
        /// each output's source origin to match. The name must match an InputSettings entry
        /// ignoring case; First throws InvalidOperationException otherwise, and this lookup runs
        /// before the device check.
        /// </summary>
        public void SelectInputSetting(string newInputSettingName)
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            
            var selectedInputSetting = InputSettings.First((i) => i.FriendlyName.Equals(newInputSettingName, StringComparison.InvariantCultureIgnoreCase));

            var device = dataService.GetActiveDevice();
            if (device == null)
            {
                // No device selected
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            var deviceConfig = device.GetSelectedDeviceConfig();
            // select input setting for selected device
            deviceConfig.InputSetting = selectedInputSetting;

            // We need to convert input source coordinates, based on media rectangle size in millimeters.
            var mediaRectangleInMillimeter = UnitMeasurementHelper.ConvertToMillimeter(
                dataService.GetActiveBackgroundMedia().MediaRect,
                dataService.GetActiveDesignUnitMeasurement());
            // convergence factors
            var wc = selectedInputSetting.RefInputWidth / mediaRectangleInMillimeter.Width;
            // wc and hc are input pixels per millimeter of media. Example: RefInputWidth 3840 over
            // a 1920 mm wide media gives wc 2, and RefInputHeight 2160 over 1080 mm gives hc 2.
            var hc = selectedInputSetting.RefInputHeight / mediaRectangleInMillimeter.Height;
            // Only Left and Top of each output's source rectangle are recomputed; width and height
            // keep their values. The origin is the monitor's wall position plus its left and top
            // bezels. Example: with wc 2, a monitor 500 mm from the left with a 10 mm left bezel
            // gets Left = 510 * 2 = 1020.
            foreach (var output in deviceConfig.OutputConfigList)
            {
                var monitorConfig = output.MonitorConfig;
                var xInMillimeter = monitorConfig.LeftPositionOnWallInMm + monitorConfig.MonitorInfo.LeftBezelInMm;
                var yInMillimeter = monitorConfig.TopPositionOnWallInMm + monitorConfig.MonitorInfo.TopBezelInMm;
                // convert to input setting resolution
                var sourceX = xInMillimeter * wc;
                var sourceY = yInMillimeter * hc;
                output.SourceRectangle.Left = sourceX;
                output.SourceRectangle.Top = sourceY;
            }

            // Writes the modified device back; INPUT_SETTINGS_CHANGED then lets UpdateActiveDevice
            // refresh SelectedInputSetting from the device config.
            dataService.UpdateDevice(device);

            // Send message in order to update view
            localMessenger.Send(new UpdateActiveDeviceMessage(device.Id, DeviceChangeFlags.INPUT_SETTINGS_CHANGED));

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }
        

        /// <summary>
        /// Sets the active device's copy protection flag; an unchanged value returns early with no
        /// service write and no message. The message is handled by the general path of
        /// UpdateActiveDevice, which copies the flag into CopyProtectionSupport when the device has
        /// a selected config.
        /// </summary>
        public void SetCopyProtectionSupport(bool isCopyProtectionEnabled)
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            
            var device = dataService.GetActiveDevice();
            if (device.CopyProtectionSupport == isCopyProtectionEnabled)
            {
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            device.CopyProtectionSupport = isCopyProtectionEnabled;
            dataService.UpdateDevice(device);

            // Send message in order to update view
            localMessenger.Send(new UpdateActiveDeviceMessage(device.Id, DeviceChangeFlags.DEVICE_COPY_PROTECTION_SUPPORT_CHANGED));

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }


        /// <summary>
        /// Edits the width of the setting held by the active device's selected config. Nothing
        /// changes unless that setting's FriendlyName is exactly Custom (case-sensitive) and the
        /// width differs; output source origins are not recomputed here, unlike in
        /// SelectInputSetting.
        /// </summary>
        public void SetCustomInputSettingWidth(int newWidth)
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            
            var device = dataService.GetActiveDevice();
            if (device == null)
            {
                // No device selected
                return;
            }

            var deviceConfig = device.GetSelectedDeviceConfig();
            if (deviceConfig == null)
            {
                // No configuration selected for the device
                return;
            }

            if (deviceConfig.InputSetting.FriendlyName != "Custom" ||
                deviceConfig.InputSetting.RefInputWidth == newWidth)
            {
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            deviceConfig.InputSetting.RefInputWidth = newWidth;
            dataService.UpdateDevice(device);

            // Send message in order to update view
            localMessenger.Send(new UpdateActiveDeviceMessage(device.Id, DeviceChangeFlags.INPUT_SETTINGS_CHANGED));

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }


        /// <summary>
        /// Same rules as the width setter, applied to RefInputHeight.
        /// </summary>
        public void SetCustomInputSettingHeight(int newHeight)
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            
            var device = dataService.GetActiveDevice();
            if (device == null)
            {
                // No device selected
                return;
            }

            var deviceConfig = device.GetSelectedDeviceConfig();
            if (deviceConfig == null)
            {
                // No configuration selected for the device
                return;
            }

            if (deviceConfig.InputSetting.FriendlyName != "Custom" ||
                deviceConfig.InputSetting.RefInputHeight == newHeight)
            {
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            deviceConfig.InputSetting.RefInputHeight = newHeight;
            dataService.UpdateDevice(device);

            // Send message in order to update view
            localMessenger.Send(new UpdateActiveDeviceMessage(device.Id, DeviceChangeFlags.INPUT_SETTINGS_CHANGED));

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }


        /// <summary>
        /// Same rules as the width setter, applied to RefInputRefresh_mHz.
        /// </summary>
        public void SetCustomInputSettingRefreshRate_mHz(int newRefreshRate_mHz)
        {
            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Entered"));
            
            var device = dataService.GetActiveDevice();
            if (device == null)
            {
                // No device selected
                return;
            }

            var deviceConfig = device.GetSelectedDeviceConfig();
            if (deviceConfig == null)
            {
                // No configuration selected for the device
                return;
            }

            if (deviceConfig.InputSetting.FriendlyName != "Custom" ||
                deviceConfig.InputSetting.RefInputRefresh_mHz == newRefreshRate_mHz)
            {
                this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
                return;
            }

            deviceConfig.InputSetting.RefInputRefresh_mHz = newRefreshRate_mHz;
            dataService.UpdateDevice(device);

            // Send message in order to update view
            localMessenger.Send(new UpdateActiveDeviceMessage(device.Id, DeviceChangeFlags.INPUT_SETTINGS_CHANGED)); 

            this.Log().Info(String.Format("{0} - {1}", Utils.GetCurrentMethodName(), "Exited"));
        }
        #endregion  // Public Methods


        #region Private Methods


        /// <summary>
        /// Any of the five listed design flags re-reads the design mode and rebuilds the whole
        /// context; every other flag is ignored by this view model.
        /// </summary>
        private void UpdateActiveDesign(UpdateActiveDesignMessage message)
        {
            // if no changes reload context
            if (message.DesignChangeFlags == DesignChangeFlags.NO_CHANGE ||
                message.DesignChangeFlags == DesignChangeFlags.DESIGN_DELETED ||
                message.DesignChangeFlags == DesignChangeFlags.DESIGN_SELECTION_CHANGED ||
                message.DesignChangeFlags == DesignChangeFlags.NEW_DESIGN_ADDED||
                message.DesignChangeFlags == DesignChangeFlags.SAVE_DESIGN_REQUIRED)
            {
                UpdateWallDesignMode();

                LoadContext();
                return;
            }
        }


        /// <summary>
        /// A message naming a media other than the cached activeBackgroundMediaName, or carrying a
        /// no-change, selection, add or delete flag, rebuilds everything through LoadContext;
        /// otherwise the flag picks one narrow refresh. Example: MEDIA_RECTANGLE_CHANGED for the
        /// current media only re-converts MediaRect into SourceMediaRectangle.
        /// </summary>
        private void UpdateActiveBackground(UpdateActiveBackgroundMediaMessage message)
        {
            if (message.BackgroundMediaName != activeBackgroundMediaName || // background media changed!
                message.ChangeFlags == BackgroundMediaChangeFlags.NO_CHANGE ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_SELECTION_CHANGED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_ADDED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_DELETED)
            {
                LoadContext();
                return;
            }
            else if (message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_PATH_CHANGED)
            {
                UpdateSelectedSourceMedia();
            }
            else if (message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_RENAMED)
            {
                // Refreshes the cached name so that later messages carrying the active media's
                // name count as referring to the current media.
                var activeBackgroundMedia = dataService.GetActiveBackgroundMedia();
                activeBackgroundMediaName = activeBackgroundMedia.Name;
            }
            else if (message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_VISIBILITY_CHANGED)
            {
                IsMediaImageVisible = dataService.GetActiveBackgroundMedia().IsVisible;
            }
            else if (message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_RECTANGLE_CHANGED)
            {
                var unitMeasurement = dataService.GetActiveDesignUnitMeasurement();
                var activeBackgroundMedia = dataService.GetActiveBackgroundMedia();
                SourceMediaRectangle = UnitMeasurementHelper.ConvertToUnitMeasurement(
                    activeBackgroundMedia.MediaRect, unitMeasurement, PhysicalViewUnitMeasurement);
            }
            else if (message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_ASPECT_RATIO_DISABLED)
            {
                var activeBackgroundMedia = dataService.GetActiveBackgroundMedia();
                // Only the aspect ratio info is re-read; disabling leaves the rectangle as it was.
                AspectRatioInfo.Copy(activeBackgroundMedia.AspectRatioInfo);
            }
            else if (message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_ASPECT_RATIO_ENABLED)
            {
                // Enabling can change the size, so both the rectangle and the aspect ratio info
                // are re-read.
                SourceMediaRectangle = UnitMeasurementHelper.ConvertToUnitMeasurement(
                    dataService.GetActiveBackgroundMedia().MediaRect, dataService.GetActiveDesignUnitMeasurement(), PhysicalViewUnitMeasurement);
                AspectRatioInfo.Copy(dataService.GetActiveBackgroundMedia().AspectRatioInfo);
            }
        }


        /// <summary>
        /// DEVICE_DOWNLOADED always rebuilds the whole context, and DEVICE_ADDED does so only in
        /// SingleView mode. Any other flag refreshes ActiveDeviceId, SelectedInputSetting and
        /// CopyProtectionSupport from the active device; with no active device ActiveDeviceId
        /// becomes null, and with no selected config only the id is updated.
        /// </summary>
        private void UpdateActiveDevice(UpdateActiveDeviceMessage message)
        {
            if (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_DOWNLOADED ||
                (message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_ADDED && WallDesignMode == DesignMode.SingleView))
            {
                LoadContext();
                return;
            }

            var device = dataService.GetActiveDevice();
            if (device == null)
            {
                // No device selected
                ActiveDeviceId = null;
                return;

            }

            ActiveDeviceId = device.Id;

            var activeDeviceConfig = device.GetSelectedDeviceConfig();
            if (activeDeviceConfig == null)
            {
                return;
            }
            

            var currentInputSettingName = activeDeviceConfig.InputSetting.FriendlyName;
            // Debug.WriteLine output appears only in builds with DEBUG defined and does not go to
            // the log file.
            System.Diagnostics.Debug.WriteLine(String.Format("Active device {0} is using configuration {1} with input settings {2})",
                device.Id, activeDeviceConfig.Name, currentInputSettingName));

            // A Custom setting is taken from the device config itself; any other name is looked up
            // in InputSettings with a case-sensitive match, which gives null when absent.
            if (activeDeviceConfig.InputSetting.FriendlyName == "Custom")
            {
                // Make sure the clone has all other values of the ActiveDeviceConfig
                SelectedInputSetting = activeDeviceConfig.InputSetting.Clone();
            }
            else
            {
                SelectedInputSetting = InputSettings.FirstOrDefault((inputSetting) => inputSetting.FriendlyName.Equals(activeDeviceConfig.InputSetting.FriendlyName));
            }

            CopyProtectionSupport = device.CopyProtectionSupport;
        }


        /// <summary>
        /// Only OUTPUT_STATE_CHANGED and OUTPUT_SELECTION_CHANGED are handled. Both refresh
        /// ActiveDeviceId and recompute AreAllOutputsDisabled from the service's active device
        /// config; when that config is null the flag keeps its previous value.
        /// </summary>
        private void UpdateSelectedOutput(UpdateSelectedOutputMessage message)
        {
            // If the state of the button (enabled/disabled) changes, then:
            //  call the service to set the state so that the value is saved for the session
            // Read the list of output buttons to see what the active selected source is
            // update context (selected output, copy protection, input source)

            if (message.OutputChangeFlags == OutputChangeFlags.OUTPUT_STATE_CHANGED ||
                message.OutputChangeFlags == OutputChangeFlags.OUTPUT_SELECTION_CHANGED)
            {
                // there are chances last active device became null, then available one by one.
                var device = dataService.GetActiveDevice();
                if (device == null)
                {
                    // No device selected
                    ActiveDeviceId = null;
                    return;
                }

                ActiveDeviceId = device.Id;

                var activeDeviceConfig = dataService.GetActiveDeviceConfig();
                if (activeDeviceConfig != null)
                {

                    var output = activeDeviceConfig.OutputConfigList.
                        FirstOrDefault((o) => o.Enabled == true);
                    // Example: outputs with Enabled false, false, true give a non-null output, so
                    // the flag is false; all false gives null and the flag is true.
                    AreAllOutputsDisabled = output == null ? true : false;
                }
            }
        }

        /// <summary>
        /// A changed preference can change PhysicalViewUnitMeasurement, so the unit is re-read
        /// first and LoadContext then re-converts SourceMediaRectangle into it.
        /// </summary>
        private void UpdatePreferencesSettings(UpdatePreferencesSetttingsMessage message)
        {
            UpdatePreferencesSettings();
            LoadContext();
        }
        
        /// <summary>
        /// Sends ShowHelpMessage with the InputTab key; this class displays nothing itself.
        /// </summary>
        private void SendHelpMessage()
        {
            localMessenger.Send(new ShowHelpMessage("InputTab"));
        }

        /// <summary>
        /// Rebuilds the bound state from the services: clear, then background media fields, then
        /// device fields, then output and input setting fields. With no active background media it
        /// stops after clearing, so no device information is loaded either. Needs an active design
        /// whenever a background media exists, because the design's PhysicalWall unit is read for
        /// the conversion.
        /// </summary>
        private void LoadContext()
        {
            // Call function to clear all values
            ClearContext();

            // update context for background media selection
            var activeBackgroundMedia = dataService.GetActiveBackgroundMedia();
            if (activeBackgroundMedia == null)
            {
                return;
            }

            activeBackgroundMediaName = activeBackgroundMedia.Name;
            IsMediaImageVisible = activeBackgroundMedia.IsVisible;
            SourceMediaRectangle = UnitMeasurementHelper.ConvertToUnitMeasurement(
                activeBackgroundMedia.MediaRect,
                dataService.GetActiveDesign().PhysicalWall.UnitMeasurement,
                PhysicalViewUnitMeasurement);
            AspectRatioInfo.Copy(activeBackgroundMedia.AspectRatioInfo);

            var device = dataService.GetActiveDevice();
            if (device != null)
            {
                ActiveDeviceId = device.Id;
                CopyProtectionSupport = device.CopyProtectionSupport;
            }
            
            var activeDeviceConfig = dataService.GetActiveDeviceConfig();
            if (activeDeviceConfig != null)
            {
                //Check all output buttons (based on streams); check if any of them are enabled
                //  if not enabled, then mask inputs are blocked....menu is enabled as usual= name, copy protection, active source set to always passthrough
                var output = activeDeviceConfig.OutputConfigList.
                    FirstOrDefault((o) => o.Enabled == true);
                // When no output is enabled, AreAllOutputsDisabled stays true from ClearContext.
                if (output != null)
                {
                    AreAllOutputsDisabled = false;
                }

                var currentInputSettingName = activeDeviceConfig.InputSetting.FriendlyName;
                // Custom is matched case-sensitively here, as in UpdateActiveDevice. With no
                // active config, SelectedInputSetting keeps its previous value.
                if (currentInputSettingName == "Custom")
                {
                    SelectedInputSetting = activeDeviceConfig.InputSetting.Clone();
                }
                else
                {
                    SelectedInputSetting = InputSettings.FirstOrDefault((inputSetting) => inputSetting.FriendlyName.Equals(activeDeviceConfig.InputSetting.FriendlyName));
                }
            }
        }

        /// <summary>
        /// Selects the SourcesMedia entry that Equals the active media's source, or null when none
        /// matches; with no active background media the property is left unchanged.
        /// </summary>
        private void UpdateSelectedSourceMedia()
        {
            var activeBackgroundMedia = dataService.GetActiveBackgroundMedia();
            if (activeBackgroundMedia == null)
            {
                return;
            }
            SelectedSourceMedia = SourcesMedia.FirstOrDefault((sourceMedia) =>
                sourceMedia.Equals(activeBackgroundMedia.SourceMedia));
        }

        /// <summary>
        /// Reads the view unit from the shared user preferences instance; touches no service, so it
        /// can run before the services are assigned.
        /// </summary>
        private void UpdatePreferencesSettings()
        {
            var prefs = UserPreferencesHelper.GetInstance();
            PhysicalViewUnitMeasurement = prefs.GetPhysicalViewUnitMeasurement();
        }

        /// <summary>
        /// Leaves WallDesignMode unchanged when there is no active design.
        /// </summary>
        private void UpdateWallDesignMode()
        {
            var activeDesign = dataService.GetActiveDesign();
            if (activeDesign == null)
            {
                return;
            }

            WallDesignMode = activeDesign.DesignMode;
        }

        /// <summary>
        /// Resets the view state before LoadContext fills it in. It first re-reads
        /// SelectedSourceMedia from the service rather than clearing it. SelectedInputSetting,
        /// CopyProtectionSupport and WallDesignMode are not touched here.
        /// </summary>
        private void ClearContext()
        {
            // update context for background media selection
            UpdateSelectedSourceMedia();
            activeBackgroundMediaName = String.Empty;
            IsMediaImageVisible = true;
            SourceMediaRectangle = null;
            AspectRatioInfo.ClearInfo();

            ActiveDeviceId = null;
            AreAllOutputsDisabled = true;
        }


        /// <summary>
        /// Rescales the output source rectangles of every device attached to the active background
        /// media after its rectangle changed from oldMediaRect. Both rectangles are converted to
        /// millimeters so the helper compares like units. Each recomputed rectangle is written to
        /// its output and also collected as (device id, config id, output id, rectangle). Devices
        /// without a selected config are skipped.
        /// </summary>
        private void UpdateOutputsRectangleOnBackgroundMediaResing(SimpleRectangle oldMediaRect)
        {
            var bm = dataService.GetActiveBackgroundMedia();
            var newSourceMediaRect = UnitMeasurementHelper.ConvertToMillimeter(bm.MediaRect, dataService.GetActiveDesignUnitMeasurement());
            var oldRef = UnitMeasurementHelper.ConvertToMillimeter(oldMediaRect, dataService.GetActiveDesignUnitMeasurement());
            var result = new List<Tuple<string, int, int, SimpleRectangle>>();
            foreach (var device in bm.Devices)
            {
                var deviceConfig = device.GetSelectedDeviceConfig();
                if (deviceConfig == null)
                {
                    continue;
                }
                foreach (var output in deviceConfig.OutputConfigList)
                {
                    double outputX, outputY;
                    // The output origin is the monitor's wall position plus its bezels: at 0 or
                    // 180 degrees the left and top bezels apply as they are, at any other rotation
                    // they are swapped. Example: rotation 90, left 1000 mm, top 200 mm, left bezel
                    // 8 mm, top bezel 12 mm gives outputX 1012 and outputY 208.
                    if (output.MonitorConfig.Rotation == 0 || output.MonitorConfig.Rotation == 180)
                    {
                        outputX = output.MonitorConfig.LeftPositionOnWallInMm + output.MonitorConfig.MonitorInfo.LeftBezelInMm;
                        outputY = output.MonitorConfig.TopPositionOnWallInMm + output.MonitorConfig.MonitorInfo.TopBezelInMm;
                    }
                    else
                    {
                        outputX = output.MonitorConfig.LeftPositionOnWallInMm + output.MonitorConfig.MonitorInfo.TopBezelInMm;
                        outputY = output.MonitorConfig.TopPositionOnWallInMm + output.MonitorConfig.MonitorInfo.LeftBezelInMm;
                    }

                    // The helper gets the current source rectangle, the output origin, the old and
                    // new media rectangles in millimeters and the config's input setting, and
                    // returns the output's new source rectangle.
                    output.SourceRectangle = DeviceConfigExtension.GetOutputRectangleOnBackgroundMediaResizing(
                        output.SourceRectangle,
                        outputX,
                        outputY,
                        oldRef,
                        newSourceMediaRect,
                        deviceConfig.InputSetting);

                    var newOutput = new Tuple<string, int, int, SimpleRectangle>(device.Id, deviceConfig.Id, output.Id, output.SourceRectangle);
                    result.Add(newOutput);
                }
            }
            // All collected rectangles go to the service in one call after both loops, including
            // the case of an empty list when no device has a selected config.
            dataService.SetListOfOutputRectangle(result);
        }
        #endregion  // Private Methods
    }
}
