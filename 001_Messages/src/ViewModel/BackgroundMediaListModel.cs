/*
 * Keeps a bindable list of lookup items that mirrors the background media of the active design
 * held by the wall design service, and turns user commands into service calls. Add, open, rename,
 * delete and visibility changes first change the service, then send an
 * UpdateActiveBackgroundMediaMessage on the shared messenger. This instance also registers for
 * that message, so its own sends come back to UpdateActiveBackgroundMedia, which refreshes the
 * list. ActiveBackgroundMediaName is the shared state that steers this: a message naming the
 * current active media gets a small in-place update, and any other name causes a full reload from
 * the service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using QH2GOLogger;
using RaldaZa.Messages;
using RaldaZa.Model;
using RaldaZa.Messages.BackgroundMediaList;
using RaldaZa.ViewModel.Messages.BackgroundMediaList;
using SelraVio;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// The view model behind the background media list; every change to the list is rebuilt from or
    /// checked against dataService.
    /// </summary>
    public class BackgroundMediaListModel : ViewModelBase, IBackgroundMediaListModel
    {
        /// <summary>
        /// Holds the designs and their background media; the lookup list is always refilled from
        /// it, never the other way round.
        /// </summary>
        private readonly IWallDesignService dataService;
        private readonly IInternalDialogService dialogService;
        /// <summary>
        /// Created at declaration so LoadBackgroundMedias can clear and refill it before anything
        /// assigns the property.
        /// </summary>
        private ObservableCollection<BackgroundMediaLookupItem> observableBackgroundMediaLookupItems =
            new ObservableCollection<BackgroundMediaLookupItem>();
        private string activeDesignName;
        private DesignMode wallDesignMode;
        /// <summary>
        /// Name the list treats as selected; message handlers compare incoming names with it to
        /// choose between an in-place update and a full reload.
        /// </summary>
        private string activeBackgroundMediaName;
        /// <summary>
        /// Written only by UpdateBezelMode; while true, AddBackgroundMedia and OpenBackgroundMedia
        /// do nothing.
        /// </summary>
        private bool isBezelSettingInLiveMode;
        private ObservableCollection<SourceMediaBase> sourcesMedia;
        /// <summary>
        /// The same messenger is used to send messages and to receive them, so what this class
        /// sends also reaches its own handlers.
        /// </summary>
        private IMessenger localMessenger;

        /// <summary>
        /// Set from ViewModelBase raises PropertyChanged only when the value actually changes, as
        /// it does for every property below.
        /// </summary>
        public bool IsBezelSettingInLiveMode
        {
            get => isBezelSettingInLiveMode;
            set => Set(ref isBezelSettingInLiveMode, value);
        }

        public ObservableCollection<SourceMediaBase> SourcesMedia
        {
            get => sourcesMedia;
            set => Set(ref sourcesMedia, value);
        }

        /// <summary>
        /// Gets or sets the name of the active design.
        /// </summary>
        public string ActiveDesignName
        {
            get => activeDesignName;
            set => Set(ref activeDesignName, value);
        }

        /// <summary>
        /// Gets or sets the name of the active background media.
        /// </summary>
        /// <value>
        /// The name of the active background media.
        /// </value>
        public string ActiveBackgroundMediaName
        {
            get => activeBackgroundMediaName;
            set => Set(ref activeBackgroundMediaName, value);
        }

        public DesignMode WallDesignMode
        {
            get => wallDesignMode;
            set => Set(ref wallDesignMode, value);
        }

        /// <summary>
        /// Handlers change this collection in place with Clear, Add and Remove, so views bound to
        /// it see item-level changes rather than a new instance.
        /// </summary>
        public ObservableCollection<BackgroundMediaLookupItem> ObservableBackgroundMediaLookupItems
        {
            get => observableBackgroundMediaLookupItems;
            set => Set(ref observableBackgroundMediaLookupItems, value);
        }

        /// <summary>
        ///     Gets the AddBackgroundMediaCommand.
        /// </summary>
        /// <value>
        ///     The AddBackgroundMediaCommand.
        /// </value>
        public RelayCommand<BackgroundMedia> AddBackgroundMediaCommand { get; private set; }

        /// <summary>
        ///     Gets the OpenBackgroundMediaCommand.
        /// </summary>
        /// <value>
        ///     The OpenBackgroundMediaCommand.
        /// </value>
        public RelayCommand<string> OpenBackgroundMediaCommand { get; private set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="BackgroundMediaListModel" /> class.
        /// </summary>
        public BackgroundMediaListModel(IWallDesignService dataService, IInternalDialogService dialogService,
            ISettingsService settingsService, IMessenger msgr)
        {
            this.Log().Debug($"{Utils.GetCurrentMethodName()} - Entered");

            this.dataService = dataService;

            this.dialogService = dialogService;
            // Copies the source media list once at construction; later changes in the settings
            // service are not picked up here.
            SourcesMedia =
                new ObservableCollection<SourceMediaBase>(settingsService.GetSourcesMedia());

            // Fills the design name, active media name, mode and lookup list before any message
            // handler is registered.
            GetActiveDesign();

            AddBackgroundMediaCommand = new RelayCommand<BackgroundMedia>(AddBackgroundMedia);
            OpenBackgroundMediaCommand = new RelayCommand<string>(OpenBackgroundMedia);

            localMessenger = msgr;
            // Each registration uses this instance as recipient, so these handlers run for
            // matching messages sent by any holder of the messenger, this class included.
            localMessenger.Register<UpdateActiveDesignMessage>(this, UpdateActiveDesign);
            localMessenger.Register<DeleteBackgroundMediaMessage>(this, DeleteBackgroundMedia);
            localMessenger.Register<UpdateActiveDeviceMessage>(this, UpdateActiveDevice);
            localMessenger.Register<UpdateBezelModeMessage>(this, UpdateBezelMode);
            localMessenger.Register<UpdateActiveBackgroundMediaMessage>(this, UpdateActiveBackgroundMedia);
            localMessenger.Register<UpdateBackgroundMediaVisibilityMessage>(this, UpdateBackgroundMediaVisibility);
            localMessenger.Register<UpdateSelectedOutputMessage>(this, UpdateSelectedOutput);

            this.Log().Debug($"{Utils.GetCurrentMethodName()} - Exited");
        }

        /// <summary>
        ///     Adds the background media.
        /// </summary>
        public void AddBackgroundMedia(BackgroundMedia backgroundMedia)
        {
            // Guards run in order: no active design shows an alert, a null media returns silently,
            // live bezel mode shows an alert; only after all three pass is the service changed.
            this.Log().Info($"{Utils.GetCurrentMethodName()} - Entered");

            // no active design, so there is nothing we could add a background media to
            if (ActiveDesignName == null)
            {
                // Without a running WPF application there are no resources to read the alert text
                // from, so the alert is skipped and only the early return happens.
                if (Application.Current != null)
                {
                    var errorText = (string) Application.Current.Resources["RsErrorNoActiveDesign"];
                    localMessenger.Send(new ShowAlertMessage(Alert.AlertTypes.Error, errorText, 5));
                }
                this.Log().Info($"{Utils.GetCurrentMethodName()} - Exited");
                return;
            }

            if (backgroundMedia == null)
            {
                this.Log().Info($"{Utils.GetCurrentMethodName()} - Exited");
                return;
            }

            // don't do anything while the design is moved
            if (IsBezelSettingInLiveMode)
            {
                if (Application.Current != null)
                {
                    var errorText = (string) Application.Current.Resources["RsErrorCurrentlyInLiveMode"];
                    localMessenger.Send(new ShowAlertMessage(Alert.AlertTypes.Error, errorText, 5));
                }
                this.Log().Info($"{Utils.GetCurrentMethodName()} - Exited");
                return;
            }

            RaldaZa.Views.Utils.ShowApplicationWaitCursorUntilIdle();

            // The media is added and then selected, so the service already reports it as the
            // active media when the messages below are handled.
            dataService.AddBackgroundMedia(backgroundMedia.Name,
                backgroundMedia.MediaRect, backgroundMedia.SourceMedia, backgroundMedia.AspectRatioInfo);
            dataService.SelectBackgroundMedia(backgroundMedia.Name);

            localMessenger.Send(new CollapseBackgroundMediaListPanelMessage());
            // The message carries the new name while ActiveBackgroundMediaName still holds the old
            // one, so the handler takes the full reload path; for example, with "A" active and "B"
            // added, "B" differs from "A" and GetActiveBackgroundMedia rebuilds the list with "B"
            // as active.
            localMessenger.Send(
                new UpdateActiveBackgroundMediaMessage(backgroundMedia.Name, BackgroundMediaChangeFlags.MEDIA_ADDED));
            localMessenger.Send(new NewBackgroundMediaAddedMessage(backgroundMedia.Name));

            // if we are in simulation mode, display the AddDevice pop up
            if (this.WallDesignMode == DesignMode.SingleView)
            {
                var bw = new BackgroundWorker();
                bw.DoWork += WorkerShowNewDevicePopup;
                bw.RunWorkerAsync();
            }

            this.Log().Info($"{Utils.GetCurrentMethodName()} - Exited");
        }

        /// <summary>
        ///     Opens the background media.
        /// </summary>
        /// <param name="mediaName">The media name.</param>
        public void OpenBackgroundMedia(string mediaName)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - Entered");

            // don't do anything while the design is moved
            if (string.IsNullOrEmpty(mediaName) || IsBezelSettingInLiveMode)
            {
                this.Log().Info($"{Utils.GetCurrentMethodName()} - Exited");
                return;
            }

            // Opening the media that is already active does nothing, not even the wait cursor.
            if (mediaName != string.Empty && !mediaName.Equals(ActiveBackgroundMediaName))
            {
                RaldaZa.Views.Utils.ShowApplicationWaitCursorUntilIdle();

                dataService.SelectBackgroundMedia(mediaName);

                // The message deliberately carries the old active name, which equals the stored
                // one, so the handler takes the in-place path; with "A" active and "B" opened,
                // OnMediaSelectionChangedMessage reads "B" from the service, clears IsSelected on
                // "A", sets it on "B" and stores "B".
                localMessenger.Send(new UpdateActiveBackgroundMediaMessage(ActiveBackgroundMediaName,
                    BackgroundMediaChangeFlags.MEDIA_SELECTION_CHANGED));

                var activeDevice = dataService.GetActiveDeviceConfig();
                if (activeDevice != null)
                {
                    // This instance also receives the UpdateSelectedOutputMessage it sends here;
                    // by then ActiveBackgroundMediaName already matches the service, so that
                    // second selection pass changes nothing.
                    var firstOutput = activeDevice.GetFirstEnabledOutputId();
                    localMessenger.Send<UpdateSelectedOutputMessage>(new UpdateSelectedOutputMessage(firstOutput,
                        OutputChangeFlags.OUTPUT_SELECTION_CHANGED));
                }
            }

            this.Log().Info($"{Utils.GetCurrentMethodName()} - Exited");
        }

        public void RenameBackgroundMedia(string oldName, string newName)
        {
            this.Log().Debug($"{Utils.GetCurrentMethodName()} - Entered");

            // With no active design the method returns before logging its exit.
            if (dataService.GetActiveDesign() == null)
                return;

            //no change, so there is nothing to do
            if (oldName.Equals(newName))
            {
                this.Log().Debug($"{Utils.GetCurrentMethodName()} - Exited");
                return;
            }

            //check if background media name already exists
            if (!ObservableBackgroundMediaLookupItems.ToList().Exists(m => m.Name.Equals(oldName)))
                throw new Exception();
            // Looks for the new name among all items without regard to case, which also matches
            // the item being renamed when only the case differs.
            var isInLookupItemNameExists =
                ObservableBackgroundMediaLookupItems.ToList()
                    .Exists(m => m.Name.Equals(newName, StringComparison.InvariantCultureIgnoreCase));
            // True when the names differ beyond case; for "Logo" to "logo" the lookup above finds
            // "Logo" itself, but this is false, so the case-only rename is allowed.
            var isInWpfToolkitListItemNameExists =
                !oldName.Equals(newName,
                    StringComparison.InvariantCultureIgnoreCase);
            //new name has changed remaining, so lookup if it's unique
            if (isInLookupItemNameExists && isInWpfToolkitListItemNameExists)
            {
                var message = (string) Application.Current.Resources["RsBackgroundMediaNameAlreadyExistsError"];
                var caption = (string) Application.Current.Resources["RsRenameBackgroundMediaErrorTitle"];
                dialogService.ShowMessage(message, caption);

                this.Log().Debug($"{Utils.GetCurrentMethodName()} - Exited");
                return;
            }

            RaldaZa.Views.Utils.ShowApplicationWaitCursorUntilIdle();

            dataService.RenameBackgroundMedia(oldName, newName);

            // notify the other components, that the background media list has changed
            localMessenger.Send(new UpdateActiveBackgroundMediaMessage(ActiveBackgroundMediaName,
                BackgroundMediaChangeFlags.MEDIA_RENAMED));

            this.Log().Debug($"{Utils.GetCurrentMethodName()} - Exited");
        }

        public void DeleteBackgroundMedia(string mediaName)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - Entered");

            // no active design, so there is no background media we could delete
            if (ActiveDesignName == null)
            {
                this.Log().Info($"{Utils.GetCurrentMethodName()} - Exited");
                return;
            }

            // The deletion runs in the callback, only when the user confirms; the method's own
            // exit log does not wait for it.
            dialogService.ShowMessage(
                (string) Application.Current.Resources["RsDeleteBackgroundMedia"],
                (string) Application.Current.Resources["RsConfirmationTitle"],
                (string) Application.Current.Resources["RsConfirmationYes"],
                (string) Application.Current.Resources["RsConfirmationNo"], confirmed =>
                {
                    if (confirmed)
                    {
                        RaldaZa.Views.Utils.ShowApplicationWaitCursorUntilIdle();

                        //we delete the selected background media
                        var oldBackgroundMediaName = mediaName;

                        var activeDesign = dataService.GetActiveDesign();
                        // Selection is moved off the media before it is deleted: with [A, B, C],
                        // deleting A selects B and deleting C selects A; if A is the only media,
                        // it is deleted with nothing else to select.
                        if (activeDesign.BackgroundMedias[0].Name.Equals(oldBackgroundMediaName))
                        {
                            if (activeDesign.BackgroundMedias.Count > 1)
                                dataService.SelectBackgroundMedia(activeDesign.BackgroundMedias[1].Name);
                            dataService.DeleteBackgroundMedia(oldBackgroundMediaName);
                        }
                        else
                        {
                            dataService.SelectBackgroundMedia(activeDesign.BackgroundMedias[0].Name);
                            dataService.DeleteBackgroundMedia(oldBackgroundMediaName);
                        }

                        // The message names the deleted media; if it was the active one the names
                        // match and OnMediaDeletedMessage removes it in place, otherwise the names
                        // differ and the list is fully reloaded.
                        localMessenger.Send(new UpdateActiveBackgroundMediaMessage(oldBackgroundMediaName,
                            BackgroundMediaChangeFlags.MEDIA_DELETED));
                    }
                });

            this.Log().Info($"{Utils.GetCurrentMethodName()} - Exited");
        }

        public void UpdateBackgroundMediaVisibility(string mediaName, bool isVisible)
        {
            // The name is matched exactly against the active design's media; an unknown name
            // returns without changing anything or sending a message.
            var backgroundMedia = dataService.GetActiveDesign().BackgroundMedias.Find(
                media => media.Name.Equals(mediaName));

            if (backgroundMedia == null) return;

            dataService.SetBackgroundMediaVisibility(backgroundMedia.Name, isVisible);

            // Sent with the active name, so the handler updates only the selected list item's
            // IsVisible from the active media in the service.
            localMessenger.Send(new UpdateActiveBackgroundMediaMessage(ActiveBackgroundMediaName,
                BackgroundMediaChangeFlags.MEDIA_VISIBILITY_CHANGED));
        }

        public UnitMeasurement GetDesignUnitMeasurement()
        {
            // Reads the unit straight from the active design's physical wall with no null check on
            // the design.
            return dataService.GetActiveDesign().PhysicalWall.UnitMeasurement;
        }

        /// <summary>
        /// Updates the active design.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateActiveDesign(UpdateActiveDesignMessage message)
        {
            // if we don't have an active background media name, update the active design 
            // and build the background media list
            // or if the message names no design or another design, update the active design 
            // and build the background media list
            // or the message contains UNDEFINED or DESIGN_SELECTION_CHANGED, update the active design 
            // and build the background media list
            if (ActiveBackgroundMediaName == null || message.DesignName == null ||
                !message.DesignName.Equals(ActiveDesignName) ||
                message.DesignChangeFlags.Equals(DesignChangeFlags.UNDEFINED) ||
                message.DesignChangeFlags.HasFlag(DesignChangeFlags.DESIGN_SELECTION_CHANGED))
            {
                GetActiveDesign();
                return;
            }

            // if the message contains DESIGN_RENAMED, update the active design name
            if (message.DesignChangeFlags.HasFlag(DesignChangeFlags.DESIGN_RENAMED))
            {
                // A rename only refreshes the stored name from the service; the lookup list is
                // kept as it is.
                ActiveDesignName = dataService.GetActiveDesign().DesignName;
            }

            if (message.DesignChangeFlags.HasFlag(DesignChangeFlags.DESIGN_DELETED) ||
                message.DesignChangeFlags.HasFlag(DesignChangeFlags.NEW_DESIGN_ADDED))
            {
                // After a design is deleted or added, the list is rebuilt only if the service now
                // reports a different active design than the stored one.
                if (!this.ActiveDesignName.Equals(dataService.GetActiveDesign().DesignName))
                {
                    GetActiveDesign();
                }
            }
        }

        private void UpdateActiveBackgroundMedia(UpdateActiveBackgroundMediaMessage message)
        {
            // if message contains no background media name or undefined flags update the 
            // active design, build the background media list and select a background media
            // or the message doesn't contains the currently active background media name, update the
            // active design, build the background media list and select a background media
            if (message.BackgroundMediaName == null || message.ChangeFlags.Equals(BackgroundMediaChangeFlags.UNDEFINED)
                || !message.BackgroundMediaName.Equals(ActiveBackgroundMediaName))
            {
                GetActiveBackgroundMedia();
                return;
            }

            // if one message of the list contains MEDIA_ADDED, we update the observable
            // background media list with a new background media item.
            if (message.ChangeFlags.HasFlag(BackgroundMediaChangeFlags.MEDIA_ADDED))
            {
                OnNewMediaAdded();
            }

            // if one message of the list contains MEDIA_DELETED, update the observable 
            // background media list
            if (message.ChangeFlags.HasFlag(BackgroundMediaChangeFlags.MEDIA_DELETED))
            {
                OnMediaDeletedMessage();
            }

            // if one message of the list contains MEDIA_SELECTION_CHANGED, we update 
            // the background media list
            if (message.ChangeFlags.HasFlag(BackgroundMediaChangeFlags.MEDIA_SELECTION_CHANGED))
            {
                OnMediaSelectionChangedMessage();
            }

            // if one message of the list contains MEDIA_RENAMED, we update 
            // the name of the item in the background media list
            if (message.ChangeFlags.HasFlag(BackgroundMediaChangeFlags.MEDIA_RENAMED))
            {
                OnMediaRenamedMessage();
            }

            // if one message of the list contains MEDIA_PATH_CHANGED, update the 
            // observable media path item
            if (message.ChangeFlags.HasFlag(BackgroundMediaChangeFlags.MEDIA_PATH_CHANGED))
            {
                OnMediaPathChangedMessage();
            }

            // if one message of the list contains MEDIA_VISIBILITY_CHANGED, update the
            // observable isVisible item
            if (message.ChangeFlags.HasFlag(BackgroundMediaChangeFlags.MEDIA_VISIBILITY_CHANGED))
            {
                OnMediaVisibilityChangedMessage();
            }
        }

        private void UpdateSelectedOutput(UpdateSelectedOutputMessage message)
        {
            // Uses exact equality rather than HasFlag, so a message with OUTPUT_SELECTION_CHANGED
            // combined with other flags is ignored here.
            if (message.OutputChangeFlags == OutputChangeFlags.OUTPUT_SELECTION_CHANGED)
            {
                OnMediaSelectionChangedMessage();
            }
        }

        private void UpdateActiveDevice(UpdateActiveDeviceMessage message)
        {
            // Also exact equality, so only a message carrying just OUTPUT_SELECTION_CHANGED
            // refreshes the selection.
            if (message.DeviceChangeFlags == DeviceChangeFlags.OUTPUT_SELECTION_CHANGED)
            {
                OnMediaSelectionChangedMessage();
            }
        }

        private void UpdateBackgroundMediaVisibility(UpdateBackgroundMediaVisibilityMessage message)
        {
            UpdateBackgroundMediaVisibility(message.MediaName, message.IsVisible);
        }

        /// <summary>
        /// Gets the active design.
        /// </summary>
        private void GetActiveDesign()
        {
            // Reading the active design and reading its active media are the same step here, so
            // this only delegates.
            GetActiveBackgroundMedia();
        }

        /// <summary>
        /// Gets the active background media.
        /// </summary>
        private void GetActiveBackgroundMedia()
        {
            var design = dataService.GetActiveDesign();
            // Both values come from the service on every call; this class keeps only their names.
            var background = dataService.GetActiveBackgroundMedia();

            ActiveDesignName = design?.DesignName;
            ActiveBackgroundMediaName = background?.Name;
            // With no active design both names become null and the mode falls back to SingleView.
            WallDesignMode = design == null ? DesignMode.SingleView : design.DesignMode;

            // Reloads the list after the names are stored, so handlers running after this reload
            // compare against the fresh names.
            LoadBackgroundMedias();
        }

        /// <summary>
        /// Loads the background medias.
        /// </summary>
        private void LoadBackgroundMedias()
        {
            // Clears first, so a null design or an empty design both leave an empty list.
            ObservableBackgroundMediaLookupItems.Clear();
            var design = dataService.GetActiveDesign();

            if (design == null || design.BackgroundMedias.Count == 0)
                return;

            // Adds one lookup item per background media, in the order the design holds them.
            foreach (var backgorundMedia in design.BackgroundMedias)
            {
                var backgroundMediaLookupItem = new BackgroundMediaLookupItem(backgorundMedia);
                ObservableBackgroundMediaLookupItems.Add(backgroundMediaLookupItem);
            }
        }

        /// <summary>
        /// Auto show the newly added device when a new background media is added
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WorkerShowNewDevicePopup(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Invoke blocks the worker thread until the UI thread has run the delegate, which
                // creates a new ViewModelLocator and runs its add-device command with no argument.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    var viewModel = new ViewModelLocator();
                    viewModel.DeviceListPanel.AddDeviceCommand.Execute(null);
                });
            }
            catch (Exception)
            {
            }
        }

        private void DeleteBackgroundMedia(DeleteBackgroundMediaMessage message)
        {
            // An empty name is skipped; any other value, null included, goes on to the public
            // DeleteBackgroundMedia.
            if (message.MediaName != string.Empty)
            {
                DeleteBackgroundMedia(message.MediaName);
            }
        }

        /// <summary>
        ///     Handles the UpdateBezelMode message
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateBezelMode(UpdateBezelModeMessage message)
        {
            IsBezelSettingInLiveMode = message.IsBezelInLiveMode;
        }

        private void OnMediaDeletedMessage()
        {
            var dbMediaList = dataService.GetActiveDesign().BackgroundMedias;

            // Names are collected first and removed in a second loop, because removing from the
            // ObservableCollection while enumerating it would throw an InvalidOperationException.
            var deleteMedia = new List<string>();
            foreach (var item in ObservableBackgroundMediaLookupItems)
            {
                // An item is kept only if a media with the same name still exists in the service.
                if (dbMediaList.FirstOrDefault(media => media.Name == item.Name) == null)
                {
                    deleteMedia.Add(item.Name);
                }
            }

            foreach (var item in deleteMedia)
            {
                var remove = ObservableBackgroundMediaLookupItems.FirstOrDefault(media => media.Name == item);
                ObservableBackgroundMediaLookupItems.Remove(remove);
            }

            // The service moved the selection before deleting, so the selection is updated right
            // after the removal.
            OnMediaSelectionChangedMessage();
        }

        private void OnMediaSelectionChangedMessage()
        {
            var newSelectedMedia = dataService.GetActiveBackgroundMedia();
            // With no active media in the service, the list is rebuilt from scratch instead of
            // changing the selection flags.
            if (newSelectedMedia == null)
            {
                LoadBackgroundMedias();
                return;
            }
            var newSelectedMediaName = newSelectedMedia.Name;

            //is the selection really changed by comparing old selected media item with new one?
            if (!string.Equals(ActiveBackgroundMediaName, newSelectedMediaName))
            {
                var oldSelectedMediaItem = ObservableBackgroundMediaLookupItems.FirstOrDefault(
                    media => media.Name.Equals(ActiveBackgroundMediaName));
                var newSelectedMediaItem = ObservableBackgroundMediaLookupItems.FirstOrDefault(
                    media => media.Name.Equals(newSelectedMediaName));

                if (oldSelectedMediaItem != null)
                {
                    oldSelectedMediaItem.IsSelected = false;
                    // The stored name is cleared with the old item and set again only if the new
                    // media has an item; if it has none, the name stays null and the next message
                    // naming a media triggers a full reload.
                    ActiveBackgroundMediaName = null;
                }

                if (newSelectedMediaItem != null)
                {
                    newSelectedMediaItem.IsSelected = true;
                    ActiveBackgroundMediaName = newSelectedMediaName;
                }
            }
        }

        private void OnMediaRenamedMessage()
        {
            var oldName = ActiveBackgroundMediaName;
            // Reads the new name from the service's active media, so only a rename of the active
            // media is reflected here.
            var newName = dataService.GetActiveBackgroundMedia().Name;
            if (!oldName.Equals(newName))
            {
                ActiveBackgroundMediaName = newName;
                // The existing item is renamed in place rather than replaced, so its selection and
                // visibility flags stay as they were.
                var remove = ObservableBackgroundMediaLookupItems.FirstOrDefault(media => media.Name.Equals(oldName));
                if (remove != null)
                {
                    remove.Name = newName;
                }
            }
        }

        private void OnMediaPathChangedMessage()
        {
            var selectedMedia = dataService.GetActiveBackgroundMedia();
            // Finds the target by IsSelected, so this depends on OnMediaSelectionChangedMessage
            // having set the flag on the active media's item.
            var selectedMediaLookupItem =
                ObservableBackgroundMediaLookupItems.FirstOrDefault(media => media.IsSelected);

            if (selectedMedia != null && selectedMediaLookupItem != null)
            {
                // Copies the path of the active media's source into the selected item.
                selectedMediaLookupItem.MediaPath = selectedMedia.SourceMedia.Path;
            }
        }

        private void OnMediaVisibilityChangedMessage()
        {
            var selectedMedia = dataService.GetActiveBackgroundMedia();
            // As with the path, the selected item is the target and the service's active media
            // supplies the value.
            var selectedMediaLookupItem =
                ObservableBackgroundMediaLookupItems.FirstOrDefault(media => media.IsSelected);

            if (selectedMedia != null && selectedMediaLookupItem != null)
            {
                selectedMediaLookupItem.IsVisible = selectedMedia.IsVisible;
            }
        }

        private void OnNewMediaAdded()
        {
            var dbMediaList = dataService.GetActiveDesign().BackgroundMedias;

            // Appends each media whose name is not yet in the list, at the end of the list;
            // existing items are neither reordered nor removed, so a call with nothing new changes
            // nothing.
            foreach (var media in dbMediaList)
            {
                var containedMediaItem =
                    ObservableBackgroundMediaLookupItems.FirstOrDefault(
                        mediaItem => mediaItem.Name.Equals(media.Name));

                if (containedMediaItem == null)
                {
                    ObservableBackgroundMediaLookupItems.Add(new BackgroundMediaLookupItem(media));
                }
            }
        }
    }
}
