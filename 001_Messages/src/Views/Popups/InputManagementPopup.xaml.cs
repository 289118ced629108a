/*
 * Code-behind for a Metro window that lists input settings and lets the user add, edit, clone,
 * rename and delete them through commands on an InputManagementModel taken from DataContext. The
 * window keeps its own copy of the model's settings in the InputSettings property. That copy is
 * rebuilt whenever an UpdateUIInputInfoListMessage arrives on the MVVM Light messenger, and the
 * list selection is then restored. Add, edit and clone share one flyout form: its header text
 * records which mode opened it, and the save handler reads that header to choose a command.
 * Deletion collects checked rows in InputSettingToBeDeletedList, and inline renaming swaps a row's
 * text block for a text box. Static modifier-key flags let the numeric boxes' key handlers block
 * or allow keystrokes across PreviewKeyDown and PreviewKeyUp.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using RaldaZa.Messages.InputManagement;
using RaldaZa.ViewModel;
using SelraVio;
using System.Linq;
using Gu.Wpf.NumericInput;

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// Interaction logic for InputManagementPopup.xaml
    /// </summary>
    public partial class InputManagementPopup : MetroWindow
    {

        /// <summary>
        /// These modifier flags are static, so every instance of this window shares them. They are
        /// set in NumericBox_PreviewKeyDown and cleared in NumericBox_PreviewKeyUp.
        /// </summary>
        private static bool isCtrlKeyDown = false;
        private static bool isShiftKeyDown = false;
        private static bool isAltKeyDown = false;

        /// <summary>
        /// The field name differs from the registered name "InputSettings". The default collection
        /// in the metadata is a single instance shared as the default by every window; the
        /// constructor replaces it through RefreshInputInputSettingDB.
        /// </summary>
        public static readonly DependencyProperty InputSettingDBProperty = DependencyProperty.Register(
            "InputSettings",
            typeof (ObservableCollection<InputSetting>),
            typeof (InputManagementPopup),
            new PropertyMetadata(new ObservableCollection<InputSetting>()));

        /// <summary>
        /// This property is never reassigned, so every window uses the shared default collection
        /// from the metadata. The constructor and DeleteInputSettingsAsync empty it with Clear().
        /// </summary>
        public static readonly DependencyProperty InputSettingToBeDeletedListProperty =
            DependencyProperty.Register(
                "InputSettingToBeDeletedList",
                typeof (ObservableCollection<InputSetting>),
                typeof (InputManagementPopup),
                new PropertyMetadata(new ObservableCollection<InputSetting>()));

        /// <summary>
        /// RefreshInputModelList resets this count to 0 each time the model filter view is
        /// refreshed.
        /// </summary>
        public static readonly DependencyProperty SelectedModelCountProperty =
            DependencyProperty.Register(
                "SelectedModelCount", typeof(int), typeof(InputManagementPopup), new PropertyMetadata(0));

        public ObservableCollection<InputSetting> InputSettings
        {
            get { return (ObservableCollection<InputSetting>) GetValue(InputSettingDBProperty); }
            set { SetValue(InputSettingDBProperty, value); }
        }

        public ObservableCollection<InputSetting> InputSettingToBeDeletedList
        {
            get { return (ObservableCollection<InputSetting>) GetValue(InputSettingToBeDeletedListProperty); }
            set { SetValue(InputSettingToBeDeletedListProperty, value); }
        }

        public int SelectedModelCount
        {
            get { return (int)GetValue(SelectedModelCountProperty); }
            set { SetValue(SelectedModelCountProperty, value); }
        }

        /// <summary>
        /// InitializeComponent must run first because RefreshInputInputSettingDB casts DataContext
        /// to InputManagementModel and reads from it. That requires the markup to have set
        /// DataContext by this point. Clearing the delete list drops any rows left checked in the
        /// shared default collection.
        /// </summary>
        public InputManagementPopup()
        {
            InitializeComponent();

            RefreshInputInputSettingDB();
            InputSettingToBeDeletedList.Clear();
            Messenger.Default.Register<UpdateUIInputInfoListMessage>(this,
                UpdateUIInputInfoList, false);
        }

        /// <summary>
        /// Takes a snapshot in the order of the model collection's default view, so any sort or
        /// filter on that view carries into the copy. Assigning a new collection, instead of
        /// clearing the old one, raises a property change that makes bindings switch to the new
        /// list.
        /// </summary>
        private void RefreshInputInputSettingDB()
        {
            var view = CollectionViewSource.GetDefaultView(
                ((InputManagementModel)DataContext).InputSettings);

            InputSettings = new ObservableCollection<InputSetting>();

            foreach (InputSetting item in view)
            {
                this.InputSettings.Add(item);
            }
        }

        /// <summary>
        /// The list is rebuilt before anything else, so the selection set below points at items in
        /// the new snapshot. A failure status shows a dialog that is not awaited and leaves the
        /// selection alone. A named setting is matched with case-sensitive Equals, and no match
        /// gives null, which clears the selection. Otherwise the first row is selected.
        /// </summary>
        private void UpdateUIInputInfoList(UpdateUIInputInfoListMessage message)
        {
            this.RefreshInputInputSettingDB();

            if (message.PWStatus != PowerWallStatus.Success)
            {
                var errorTitle = (string)Application.Current.Resources["RsErrorMessageTitle"];
                var errorMessage = ErrorMessageConverter.ConvertInputSettingErrorMessage(message.PWStatus);
                DialogManager.ShowMessageAsync(this, errorTitle, errorMessage);
            }

            else if (message.SelectInputSetting != null)
            {
                this.InputListBox.SelectedItem = InputSettings.FirstOrDefault(
                    (inputSetting) => inputSetting.FriendlyName.Equals(message.SelectInputSetting));
            }
            else
            {
                this.InputListBox.SelectedIndex = 0;
            }
        }


        private void CvsInputDBModel_Filter(object sender, FilterEventArgs e)
        {

        }

        private void InputSettingListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// The header set here is what ManageInputSaveButton_Click compares against later, so any
        /// header other than the edit one means add or clone. The FindName casts need the control
        /// template to be applied already.
        /// </summary>
        private void AddInputInfoButton_Click(object sender, RoutedEventArgs e)
        {
            this.ManageInputInfoFlyout.Header = (string)Application.Current.Resources["RsAddInputHeader"];
            this.ManageInputInfoFlyout.DataContext = null;
            var scrollViewer = Utils.FindVisualChild<ScrollViewer>(this.ManageInputInfoFlyout);
            if (scrollViewer != null)
                scrollViewer.ScrollToVerticalOffset(0);

            var controlTemplate = this.EditInputControl.Template;
            var inputSettingFriendlyNameTextBox =  (TextBox)controlTemplate.FindName("NewInputSettingNameTextBox", EditInputControl);
            var resolutionWidthIntBox =  (IntBox)controlTemplate.FindName("NewResolutionWidthIntBox", EditInputControl);
            var resolutionHeightIntBox =  (IntBox)controlTemplate.FindName("NewResolutionHeightIntBox", EditInputControl);
            var refreshRateIntBox =  (IntBox)controlTemplate.FindName("NewInputRefreshRateIntBox", EditInputControl);
            var audioCheckBox =  (CheckBox)controlTemplate.FindName("NewInputAudioCheckBox", EditInputControl);

            inputSettingFriendlyNameTextBox.Text = String.Empty;
            resolutionWidthIntBox.Clear();
            resolutionHeightIntBox.Clear();
            refreshRateIntBox.Clear();
            audioCheckBox.IsChecked = false;

            this.ManageInputInfoFlyout.IsOpen = true;
        }

        /// <summary>
        /// Edit and clone both fill the form from a Clone() of the selected setting, so typing in
        /// the form never changes the listed object. A default setting can be cloned but not
        /// edited; edit is detected by the literal button name here and by the button field's name
        /// below.
        /// </summary>
        private void EditOrCloneInputButton_Click(object sender, RoutedEventArgs e)
        {
            var currentInputSetting = this.InputListBox.SelectedItem as InputSetting;
            var button = sender as Button;

            if (currentInputSetting == null || button == null)
            {
                return;
            }

            else if (currentInputSetting.IsDefault && button.Name.Equals("EditInputInfoButton"))
            {
                return;
            }

            var selectedInputSetting = currentInputSetting.Clone();

            var scrollViewer = Utils.FindVisualChild<ScrollViewer>(this.ManageInputInfoFlyout);
            if (scrollViewer != null)
                scrollViewer.ScrollToVerticalOffset(0);

            if (button.Name.Equals(this.EditInputInfoButton.Name))
            {
                ManageInputInfoFlyout.Header =
                            (string) Application.Current.Resources["RsEditInputHeader"];
            }
            else if (button.Name.Equals(this.CloneInputInfoButton.Name))
            {
                ManageInputInfoFlyout.Header =
                            (string) Application.Current.Resources["RsCloneInputHeader"];
            }
            else
            {
                return;
            }

            var controlTemplate = this.EditInputControl.Template;
            var inputSettingFriendlyNameTextBox = (TextBox)controlTemplate.FindName("NewInputSettingNameTextBox", EditInputControl);
            var resolutionWidthIntBox = (IntBox)controlTemplate.FindName("NewResolutionWidthIntBox", EditInputControl);
            var resolutionHeightIntBox = (IntBox)controlTemplate.FindName("NewResolutionHeightIntBox", EditInputControl);
            var refreshRateIntBox = (IntBox)controlTemplate.FindName("NewInputRefreshRateIntBox", EditInputControl);
            var audioCheckBox = (CheckBox)controlTemplate.FindName("NewInputAudioCheckBox", EditInputControl);

            inputSettingFriendlyNameTextBox.Text = selectedInputSetting.FriendlyName;
            resolutionWidthIntBox.Value = (int) selectedInputSetting.RefInputWidth;
            resolutionHeightIntBox.Value = (int) selectedInputSetting.RefInputHeight;
            // The model stores refresh in millihertz and the box shows whole hertz, rounded up.
            // For example, 59940 mHz becomes 59.94 and is shown as 60.
            refreshRateIntBox.Value = (int) Math.Ceiling(selectedInputSetting.RefInputRefresh_mHz / 1000d);
            audioCheckBox.IsChecked = selectedInputSetting.IsAudioEnabled;

            this.ManageInputInfoFlyout.IsOpen = true;
        }

        /// <summary>
        /// ValidateWithoutUpdate runs each binding's validation rules on the value currently in the
        /// control without writing it to the source. If any field has an error, the method returns
        /// and the flyout stays open.
        /// </summary>
        private async void ManageInputSaveButton_Click(object sender, RoutedEventArgs e)
        {
            Utils.ShowApplicationWaitCursorUntilIdle();

            var view = this.DataContext as InputManagementModel;
            // This query is deferred, so it reads the model's current names when Contains runs,
            // not when it is declared.
            var inputNames = from inputs in view.InputSettings
                select inputs.FriendlyName;

            // Validate the controls
            var controlTemplate = this.EditInputControl.Template;
            var friendlyNameControl = (TextBox)controlTemplate.FindName("NewInputSettingNameTextBox", EditInputControl);
            var friendlyNameEmptyErrorEx = BindingOperations.GetBindingExpression(
                                            friendlyNameControl, TextBox.TextProperty);
            friendlyNameEmptyErrorEx.ValidateWithoutUpdate();

            var resolutionWidthControl =  (IntBox)controlTemplate.FindName("NewResolutionWidthIntBox", EditInputControl);
            var resolutionWidthEmptyErrorEx = BindingOperations.GetBindingExpression(
                                            resolutionWidthControl, IntBox.ValueProperty);
            resolutionWidthEmptyErrorEx.ValidateWithoutUpdate();

            var resolutionHeightControl =  (IntBox)controlTemplate.FindName("NewResolutionHeightIntBox", EditInputControl);
            var resolutionHeightEmptyErrorEx = BindingOperations.GetBindingExpression(
                                            resolutionHeightControl, IntBox.ValueProperty);
            resolutionHeightEmptyErrorEx.ValidateWithoutUpdate();

            var refreshRateCntrl = (IntBox)controlTemplate.FindName("NewInputRefreshRateIntBox", EditInputControl);
            var refreshRateEmptyErrorEx = BindingOperations.GetBindingExpression(
                                            refreshRateCntrl, IntBox.ValueProperty);
            refreshRateEmptyErrorEx.ValidateWithoutUpdate();
            
            var audioCheckBox = (CheckBox)controlTemplate.FindName("NewInputAudioCheckBox", EditInputControl);
            if (friendlyNameEmptyErrorEx.HasError || resolutionWidthEmptyErrorEx.HasError ||
                resolutionHeightEmptyErrorEx.HasError || refreshRateEmptyErrorEx.HasError)
            {
                return;
            }
            else
            {
                InputSetting newInputSetting = new InputSetting();
                newInputSetting.FriendlyName = friendlyNameControl.Text.ToString();
                // Value.Value throws if a box is empty, so this code depends on the checks above
                // having flagged empty boxes. The refresh rate is converted back to millihertz.
                // For example, an edited 59940 mHz setting shows as 60 and is saved as 60000.
                newInputSetting.RefInputWidth = resolutionWidthControl.Value.Value;
                newInputSetting.RefInputHeight = resolutionHeightControl.Value.Value;
                newInputSetting.RefInputRefresh_mHz = refreshRateCntrl.Value.Value * 1000;
                newInputSetting.IsAudioEnabled = audioCheckBox.IsChecked.Value;

                // Edit Input Setting
                if (this.ManageInputInfoFlyout.Header.ToString() ==
                    (string) Application.Current.Resources["RsEditInputHeader"])
                {
                    // Edit mode is chosen by comparing header text. The case-sensitive duplicate
                    // check is skipped when the name is unchanged, so a setting can keep its own
                    // name. The command receives the old name as the key, so the model can find
                    // the original setting.
                    var selectedInputSetting = this.InputListBox.SelectedItem as InputSetting;
                    if (!selectedInputSetting.FriendlyName.Equals(newInputSetting.FriendlyName) && 
                                    inputNames.Contains(newInputSetting.FriendlyName))
                    {
                        var title = (string)Application.Current.Resources["RsErrorMessageTitle"];
                        var message = string.Format((string)Application.Current.Resources["RsInputAlreadyExistsErrorMessage"],
                                    newInputSetting.FriendlyName);

                        await DialogManager.ShowMessageAsync(this, title, message);

                        return;
                    }
                    else
                    {
                        view.EditInputSettingInfoCommand.Execute(new KeyValuePair<string, InputSetting>(
                                                                 selectedInputSetting.FriendlyName, newInputSetting));
                    }
                }
                else // add new Input Setting and Clone an InputSetting 
                {
                    // Add and clone reject any name already present, using case-sensitive string
                    // equality. The error message resource differs from the one used on the edit
                    // path.
                    if (inputNames.Contains(newInputSetting.FriendlyName))
                    {
                        var title = (string)Application.Current.Resources["RsErrorMessageTitle"];
                        var message = string.Format((string)Application.Current.Resources["RsInputSettingAlreadyExistsErrorMessage"],
                                    newInputSetting.FriendlyName);

                        await DialogManager.ShowMessageAsync(this, title, message);

                        return;
                    }
                    else
                    {
                        //Add new InputSetting
                        view.AddInputSettingCommand.Execute(newInputSetting);
                    }
                }

                // Reached only after a command has run; both duplicate paths return earlier and
                // keep the form open for correction.
                ManageInputInfoFlyout.IsOpen = false;
            }
        }

        private void ManageInputCancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.ManageInputInfoFlyout.IsOpen = false;
        }
        
        /// <summary>
        /// Does nothing when no rows are checked. The checked items are copied into a plain List,
        /// so the command gets its own collection; DeleteInputSettingsAsync clears the observable
        /// list right after executing the command.
        /// </summary>
        private async void DeleteInputSettingTrashButton_Click(object sender, RoutedEventArgs e)
        {
            Utils.ShowApplicationWaitCursorUntilIdle();

            if (InputSettingToBeDeletedList.Count == 0)
            {
                return;
            }

            var title = (string)Application.Current.Resources["RsConfirmationTitle"];
            var message = (string)Application.Current.Resources["RsDeleteInputSettingConfirmation"];

            var result = await DialogManager.ShowMessageAsync(this, title, message,
                    MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings { OwnerCanCloseWithDialog = true });

            if (result != MessageDialogResult.Affirmative)
            {
                return;
            }

            List<InputSetting> inputSettingsToBeDeleted = new List<InputSetting>();

            foreach (InputSetting inputSetting in InputSettingToBeDeletedList)
            {
                inputSettingsToBeDeleted.Add(inputSetting);
            }

            DeleteInputSettingsAsync(inputSettingsToBeDeleted);          
        }

        /// <summary>
        /// Deletes only the selected item, whatever is checked. DeleteInputSettingsAsync still
        /// empties InputSettingToBeDeletedList afterward, so any checked rows are dropped from it.
        /// </summary>
        private async void DeleteInputSettingContextMenu_Click(object sender, RoutedEventArgs e)
        {
            var selectedInputSetting = InputListBox.SelectedItem as InputSetting;
            if (selectedInputSetting == null)
            {
                return;
            }

            var title = (string)Application.Current.Resources["RsConfirmationTitle"];
            var message = (string)Application.Current.Resources["RsDeleteInputSettingConfirmation"];

            var result = await DialogManager.ShowMessageAsync(this, title, message,
                    MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings { OwnerCanCloseWithDialog = true });

            if (result != MessageDialogResult.Affirmative)
            {
                return;
            }
            List<InputSetting> inputSettingsToBeDeleted = new List<InputSetting>();
            inputSettingsToBeDeleted.Add(selectedInputSetting);

            DeleteInputSettingsAsync(inputSettingsToBeDeleted);
        }

        /// <summary>
        /// Nothing in this method is awaited, so it runs synchronously to the end. The delete list
        /// is cleared after the command executes.
        /// </summary>
        private async void DeleteInputSettingsAsync(List<InputSetting> inputSettingsToBeDeleted)
        {
            Utils.ShowApplicationWaitCursorUntilIdle();

            var view = this.DataContext as InputManagementModel;

            view.DeleteInputSettingCommand.Execute(inputSettingsToBeDeleted);
            this.InputSettingToBeDeletedList.Clear();
        }
        
        private void InputSettingFilterTextBoxChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void ModelFilterTextBoxChanged(object sender, TextChangedEventArgs e)
        {
            this.RefreshInputModelList();
        }
        
        /// <summary>
        /// Refresh re-runs the filter on the "InputModelsCvs" view from this window's resources. It
        /// returns early when the view has not been created yet, and in that case the count is not
        /// reset.
        /// </summary>
        private void RefreshInputModelList()
        {
            CollectionViewSource cvs = this.Resources["InputModelsCvs"] as CollectionViewSource;
            if (cvs.View == null)
            {
                return;
            }
            cvs.View.Refresh();
            this.SelectedModelCount = 0;
        }

        /// <summary>
        /// Only a checkbox that has keyboard focus is processed, so a check state changed by a
        /// binding or by code, rather than by the user, does not add to or remove from the delete
        /// list. If nothing is selected, the checked row becomes the selection. Adding skips
        /// duplicates; removing an absent item has no effect.
        /// </summary>
        private void InputSettingCheckBox_Changed(Object sender, RoutedEventArgs e)
        {
            var deleteCheckbox = sender as CheckBox;
            if (!deleteCheckbox.IsKeyboardFocused)
            {
                return;
            }

            var checkobxFriendlyName = (InputSetting)deleteCheckbox.DataContext;
            if (InputListBox.SelectedItem == null)
            {
                InputListBox.SelectedItem = checkobxFriendlyName;
            }

            if (deleteCheckbox.IsChecked.Value)
            {
                if (!this.InputSettingToBeDeletedList.Contains(checkobxFriendlyName))
                    this.InputSettingToBeDeletedList.Add(checkobxFriendlyName);
            }
            else
            {
                this.InputSettingToBeDeletedList.Remove(checkobxFriendlyName);
            }
        }

        /// <summary>
        /// Returns null when the row has no generated container, for example a virtualized row that
        /// is scrolled out of view, or when no ContentPresenter is found in it.
        /// </summary>
        private CheckBox GetInputSettingCheckbox(Object inputSettingItem)
        {
            var item = (ListBoxItem)(InputListBox.ItemContainerGenerator.ContainerFromItem(inputSettingItem));

            if (item == null)
            {
                return null;
            }

            var contentPresenter = Utils.FindVisualChild<ContentPresenter>(item);
            if (contentPresenter == null)
            {
                return null;
            }

            return ((CheckBox)contentPresenter.ContentTemplate.FindName("DeleteInputSettingChexBox", contentPresenter));
        }

        /// <summary>
        /// Unlike GetInputSettingCheckbox, this does not check the presenter for null, so the item
        /// must already have a generated container.
        /// </summary>
        private TextBox GetInputSettingTextBox(Object inputSettingItem)
        {
            ContentPresenter contentPresenter = GetInputSettingContentPresenter(inputSettingItem);

            
            return ((TextBox)contentPresenter.ContentTemplate.FindName("InputSettingTextBox", contentPresenter));
        }

        private ContentPresenter GetInputSettingContentPresenter(Object inputSettingItem)
        {
            var item = (ListBoxItem)(InputListBox.ItemContainerGenerator.ContainerFromItem(inputSettingItem));

            if (item == null)
            {
                return null;
            }

            return Utils.FindVisualChild<ContentPresenter>(item);
        }

        /// <summary>
        /// A double-click starts an inline rename of the selected item, which is not necessarily
        /// the row clicked. Marking the event handled stops it from being processed further.
        /// </summary>
        private void InputSettingTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                ToggleInputSettingTextField(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hidden, rather than Collapsed, keeps the row's layout size steady while the two elements
        /// swap. Focusing the text box fires InputSettingTextBox_GotFocus, which reloads the
        /// current name and selects it all.
        /// </summary>
        private void ToggleInputSettingTextField(bool showTextBox)
        {
            var contentPresenter = GetInputSettingContentPresenter(this.InputListBox.SelectedItem);
            if (contentPresenter == null)
            {
                return;
            }

            var dataTemplate = contentPresenter.ContentTemplate;

            var textBlock = (TextBlock)dataTemplate.FindName("InputSettingTextBlock", contentPresenter);
            var textBox = (TextBox)dataTemplate.FindName("InputSettingTextBox", contentPresenter);


            if (textBlock == null || textBox == null)
            {
                return;
            }

            if (showTextBox)
            {
                textBlock.Visibility = Visibility.Hidden;
                textBox.Visibility = Visibility.Visible;

                Keyboard.Focus(textBox);
            }
            else
            {
                textBlock.Visibility = Visibility.Visible;
                textBox.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Leaving the text box is where the rename is committed. Return in
        /// InputSettingTextBox_KeyDown only hides the box.
        /// </summary>
        private void InputSettingTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ToggleInputSettingTextField(false);
            RenameInputSetting();
        }
        
        private void InputSettingTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ToggleInputSettingTextField(false);
            }
        }

        

        /// <summary>
        /// Returns without renaming when the text box is missing, fails validation, or holds the
        /// same name (compared case-sensitively).
        /// </summary>
        private async void RenameInputSetting()
        {
            var inputSettingTextBox = GetInputSettingTextBox(this.InputListBox.SelectedItem);
            if (inputSettingTextBox == null || Validation.GetHasError(inputSettingTextBox))
            {
                return;
            }

            var currentInputSettingName = ((InputSetting)(InputListBox.SelectedItem)).FriendlyName;
            var newInputSettingName = inputSettingTextBox.Text;

            if (currentInputSettingName.Equals(newInputSettingName))
            {
                return;
            }

            var inputManagementModel = this.DataContext as InputManagementModel;
            
            // Read before the rename command runs, so it still holds the old name and can be
            // compared with the name being replaced.
            var selectedInputInputSettingFriendlyName = inputManagementModel.SelectedInputSetting.FriendlyName;

            //exception -- changing the case of the FriendlyName,
            //exception case (a-one -- A-ONE)
            if (currentInputSettingName.Equals(newInputSettingName, StringComparison.InvariantCultureIgnoreCase))
            {
                inputManagementModel.RenameInputSettingCommand.Execute(
                    new KeyValuePair<string, string>(currentInputSettingName, newInputSettingName));
            }
            else
            {
                // Other new names are checked case-insensitively, so renaming to "A-TWO" is
                // rejected when "a-two" already exists.
                if (inputManagementModel.InputSettings.ToList().Any(
                    (inputSetting) => inputSetting.FriendlyName.Equals(newInputSettingName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    var title = (string)Application.Current.Resources["RsErrorMessageTitle"];
                    var message = string.Format((string)Application.Current.Resources["RsInputSettingAlreadyExistsErrorMessage"],
                                    newInputSettingName);

                    await DialogManager.ShowMessageAsync(this, title, message);

                    return;
                }
                else
                {
                    Utils.ShowApplicationWaitCursorUntilIdle();

                    inputManagementModel.RenameInputSettingCommand.Execute(
                    new KeyValuePair<string, string>(currentInputSettingName, newInputSettingName));

                    // If the renamed setting was the model's SelectedInputSetting, the selection
                    // is set to the renamed instance. First() throws unless the list holds the new
                    // name after Execute returns.
                    if (selectedInputInputSettingFriendlyName.Equals(currentInputSettingName))
                    {
                        var renamedInputSetting = inputManagementModel.InputSettings.ToList().Where(
                                (inputSetting) => inputSetting.FriendlyName.Equals(newInputSettingName, StringComparison.InvariantCultureIgnoreCase)).First<InputSetting>();
                        inputManagementModel.SelectedInputSetting = renamedInputSetting;
                    }
                }
            }                          
        }

        /// <summary>
        /// Resets the text to the item's current name, discarding text left from an earlier edit
        /// that was abandoned, then selects it all so typing replaces it.
        /// </summary>
        private void InputSettingTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var item = (InputSetting)this.InputListBox.SelectedItem;

            var contentPresenter = GetInputSettingContentPresenter(this.InputListBox.SelectedItem);

            if (contentPresenter == null)
            {
                return;
            }

            var dataTemplate = contentPresenter.ContentTemplate;

            var textBlock = (TextBlock)dataTemplate.FindName("InputSettingTextBlock", contentPresenter);
            var textBox = (TextBox)dataTemplate.FindName("InputSettingTextBox", contentPresenter);

            if (textBlock == null || textBox == null)
            {
                return;
            }

            if (!textBox.Text.Equals(item.FriendlyName))
            {
                textBox.Text = item.FriendlyName;
            }

            ((TextBox)sender).SelectAll();
        }

        private void RenameInputSettingContextMenu_Click(object sender, RoutedEventArgs e)
        {
            ToggleInputSettingTextField(true);
        }

        #region InputInfoControl

        /// <summary>
        /// Ctrl and Shift are read again from Keyboard.Modifiers on each key press. Alt is tracked
        /// only by its own key events. Ctrl with A, C, V or X passes through. While Shift is held,
        /// only Left, Right, Home and End are allowed, so Shift+5 is blocked. While Alt is held,
        /// every key is blocked. Any other key goes to the shared helper for the box type.
        /// </summary>
        private void NumericBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is IntBox) && !(sender is DoubleBox))
            {
                return;
            }

            isCtrlKeyDown = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            isShiftKeyDown = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                isCtrlKeyDown = true;
                e.Handled = false;
                return;
            }

            if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                isAltKeyDown = true;
                e.Handled = true;
                return;
            }

            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                isShiftKeyDown = true;
                e.Handled = false;
                return;
            }

            if (isCtrlKeyDown)
            {
                if (e.Key == Key.A || e.Key == Key.C || e.Key == Key.V || e.Key == Key.X)
                {
                    e.Handled = false;
                    return;
                }
            }

            if (isAltKeyDown || isShiftKeyDown)
            {
                if (isShiftKeyDown)
                {
                    if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End)
                    {
                        e.Handled = false;
                        return;
                    }
                }
                e.Handled = true;
                return;
            }

            if (sender is IntBox)
                EventHandlerHelper.GenericIntBox_PreviewKeyDown(sender, e);

            else if (sender is DoubleBox)
                EventHandlerHelper.GenericDoubleBox_PreviewKeyDown(sender, e);
        }

        /// <summary>
        /// Releasing Right Alt clears both the Ctrl flag and the Alt flag.
        /// </summary>
        private void NumericBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.RightAlt)
            {
                isCtrlKeyDown = false;
            }

            if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                isAltKeyDown = false;
            }

            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                isShiftKeyDown = false;
            }
        }

        /// <summary>
        /// Only string data is passed to the shared paste helper, with the six-character integer
        /// format; any other pasted data cancels the paste.
        /// </summary>
        private void NumericBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                EventHandlerHelper.GenericNumberBox_Pasting(sender, e, StringFormat.SixCharsIntegerString);
            }
            else
            {
                e.CancelCommand();
            }

        }

        #endregion
        #region InputListItemControl

        /// <summary>
        /// Raising Click on the edit button routes the double-click through
        /// EditOrCloneInputButton_Click with that button as sender. It therefore gets the same
        /// selection check and the same block on editing default settings.
        /// </summary>
        private void InputTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                this.EditInputInfoButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }

        private void EditInputContextMenu_Click(object sender, RoutedEventArgs e)
        {
            this.EditInputInfoButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        private void CloneInputContextMenu_Click(object sender, RoutedEventArgs e)
        {
            this.CloneInputInfoButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }
        #endregion

        /// <summary>
        /// Scrolls one line per wheel event, whatever the Delta size. Marking the event handled
        /// stops the default scroll amount from also being applied. The sender must be a
        /// ScrollViewer.
        /// </summary>
        private void PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (e.Delta > 0)
                scrollViewer.LineUp();
            else
                scrollViewer.LineDown();

            e.Handled = true;
        }
    }
}
