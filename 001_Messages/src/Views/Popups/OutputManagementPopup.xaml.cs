/*
 * Lets the user list, add, edit, clone, rename and delete output timing settings held by an
 * OutputSettingsModel view model. The window keeps its own OutputSettings copy of the view model's
 * OutputDetailTimings, leaving out entries named "Inactive", and rebuilds that copy each time an
 * UpdateUIOutputInfoListMessage arrives through the MvvmLight messenger. One flyout with a
 * templated edit control serves add, edit and clone, and at save time its header text decides
 * whether an edit or an add command is sent. Changes go to the view model as commands, and
 * outcomes come back as messages that either re-select an item or show an error dialog. Numeric
 * boxes in the flyout filter keystrokes and pastes, using modifier-key flags kept in static
 * fields.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using RaldaZa.Messages.OutputManagement;
using RaldaZa.ViewModel;
using SelraVio;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using GalaSoft.MvvmLight.Messaging;
using Gu.Wpf.NumericInput;
using System.Collections.Generic;


namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// OutputManagementPopup.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OutputManagementPopup : MetroWindow
    {
        public OutputManagementPopup()
        {
            // The refresh below casts DataContext to OutputSettingsModel, so the DataContext must
            // already be in place when InitializeComponent returns.
            InitializeComponent();
            RefreshOutputOutputSettingDB();
            // The default value of this dependency property is one collection object shared by
            // every instance, so clearing it here drops checks left over from an earlier window.
            OutputSettingToBeDeletedList.Clear();
            // From now on every UpdateUIOutputInfoListMessage broadcast reaches this window, which
            // then rebuilds its list and picks a selection.
            Messenger.Default.Register<UpdateUIOutputInfoListMessage>(this, UpdateUIOutputInfoList);
        }

        /// <summary>
        /// Rebuilds OutputSettings from the default collection view of the view model's
        /// OutputDetailTimings, so the view's current sort and filter decide the order. A new
        /// collection replaces the old one instead of being cleared, so bindings to OutputSettings
        /// see a property change.
        /// </summary>
        private void RefreshOutputOutputSettingDB()
        {
            ICollectionView outputDetailTimingsView = CollectionViewSource.GetDefaultView((DataContext as OutputSettingsModel).OutputDetailTimings);

            OutputSettings = new ObservableCollection<OutputSetting>();

            foreach (OutputSetting outputSetting in outputDetailTimingsView)
            {
                // Names matching "Inactive" in any casing, such as "INACTIVE", are left out of the
                // list shown to the user.
                if (!outputSetting.FriendlyName.Equals("Inactive", StringComparison.InvariantCultureIgnoreCase))
                    OutputSettings.Add(outputSetting);
            }
        }

        /// <summary>
        /// Handles the view model's reply to a command. The list is always rebuilt first, so a
        /// failed command still leaves the window showing current data.
        /// </summary>
        void UpdateUIOutputInfoList(UpdateUIOutputInfoListMessage message)
        {
            RefreshOutputOutputSettingDB();

            if (message.PwStatus != PowerWallStatus.Success)
            {
                string title = Application.Current.Resources["RsErrorMessageTitle"] as string;
                string message1 = ErrorMessageConverter.ConvertOutputSettingErrorMessage(message.PwStatus);

                // The error dialog is not awaited, so the handler returns while the dialog is
                // still open.
                DialogManager.ShowMessageAsync(this, title, message1);
            }
            else
            {
                // The match on FriendlyName is case-sensitive, and FirstOrDefault yields null when
                // no name matches, which clears the selection. Without a name, the first row is
                // selected.
                if (message.SelectOutputSetting != null)
                    OutputListBox.SelectedItem = OutputSettings.FirstOrDefault(
                        outputSetting => outputSetting.FriendlyName.Equals(message.SelectOutputSetting));
                else
                    OutputListBox.SelectedIndex = 0;
            }

        }

        /// <summary>
        /// Prepares the shared flyout for a new entry. The header set here is the one
        /// ManageOutputSaveButton_Click reads to take its add path.
        /// </summary>
        private void AddOutputInfoButton_Click(object sender, RoutedEventArgs e)
        {
            ManageOutputInfoFlyout.Header = Application.Current.Resources["RsAddOutputHeader"] as string;
            ManageOutputInfoFlyout.DataContext = null;

            var mySV = Utils.FindVisualChild<ScrollViewer>(ManageOutputInfoFlyout);
            // Scrolls the flyout to the top, because it may still be scrolled from an earlier use.
            mySV?.ScrollToVerticalOffset(0);

            // FindName on the control template needs EditOutputControl as the templated parent and
            // works only after that template has been applied.
            var template = EditOutputControl.Template;

            ((TextBox)template.FindName("NewOutputSettingNameTextBox", EditOutputControl)).Text = string.Empty;

            ((TextBox)((IntBox)template.FindName("NewResolutionWidthIntBox", EditOutputControl))).Clear();
            ((TextBox)((IntBox)template.FindName("NewResolutionHeightIntBox", EditOutputControl))).Clear();
            ((TextBox)((IntBox)template.FindName("NewOutputRefreshRateIntBox", EditOutputControl))).Clear();

            ManageOutputInfoFlyout.IsOpen = true;
        }

        /// <summary>
        /// Shared Click handler for the Edit and Clone buttons, told apart by the button's Name.
        /// Default entries can be cloned but not edited.
        /// </summary>
        private void EditOrCloneOutputButton_Click(object sender, RoutedEventArgs e)
        {
            OutputSetting selectedOutputSetting = OutputListBox.SelectedItem as OutputSetting;
            Button button = sender as Button;
            if (selectedOutputSetting == null || button == null)
                return;

            if (selectedOutputSetting.IsDefault && button.Name.Equals("EditOutputInfoButton"))
                return;

            // The fields are filled from a copy, so the entry shown in the list is never touched
            // by the flyout.
            OutputSetting selectedOutputSetting1 = selectedOutputSetting.Clone();

            var mySV = Utils.FindVisualChild<ScrollViewer>(ManageOutputInfoFlyout);
            mySV?.ScrollToVerticalOffset(0);

            if (button.Name.Equals(this.EditOutputInfoButton.Name))
            {
                ManageOutputInfoFlyout.Header = Application.Current.Resources["RsEditOutputHeader"] as string;
            }
            else if (button.Name.Equals(this.CloneOutputInfoButton.Name))
            {
                // The clone header differs from the edit header, so at save time a clone takes the
                // add path and is checked as a new name.
                ManageOutputInfoFlyout.Header = Application.Current.Resources["RsCloneOutputHeader"] as string;
            }
            else
                return;

            // Converts the stored millihertz value to hertz for the box, for example 60000 becomes
            // 60.
            var template = EditOutputControl.Template;

            ((TextBox)template.FindName("NewOutputSettingNameTextBox", EditOutputControl)).Text = selectedOutputSetting1.FriendlyName;

            ((IntBox)template.FindName("NewResolutionWidthIntBox", EditOutputControl)).Value = (int)selectedOutputSetting1.OutputWidth;
            ((IntBox)template.FindName("NewResolutionHeightIntBox", EditOutputControl)).Value = (int)selectedOutputSetting1.OutputHeight;
            ((IntBox)template.FindName("NewOutputRefreshRateIntBox", EditOutputControl)).Value = (int)Math.Ceiling((selectedOutputSetting1.OutputRefresh_mHz / 1000));

            ManageOutputInfoFlyout.IsOpen = true;
        }

        /// <summary>
        /// Validates the four flyout fields, builds a new OutputSetting from them and sends it as
        /// an edit or as an add. When a field is invalid or the name is already taken, the flyout
        /// stays open.
        /// </summary>
        private async void ManageOutputSaveButton_Click(object sender, RoutedEventArgs e)
        {
            Utils.ShowApplicationWaitCursorUntilIdle();

            var viewModel = (DataContext as OutputSettingsModel);

            // This query runs lazily when Contains is called. It reads the unfiltered
            // OutputDetailTimings, so "Inactive" entries also count as taken names.
            var outputDetailTimingNames = viewModel.OutputDetailTimings.Select(outputs => outputs.FriendlyName);

            bool hasError = false;

            var template = EditOutputControl.Template;
            var newOutputSettingNameTextBox = ((TextBox)template.FindName("NewOutputSettingNameTextBox", EditOutputControl));
            var resolutionWidthIntBox = (IntBox)template.FindName("NewResolutionWidthIntBox", EditOutputControl);
            var resolutionHeightIntBox = (IntBox)template.FindName("NewResolutionHeightIntBox", EditOutputControl);
            var outputRefreshRateIntBox = (IntBox)template.FindName("NewOutputRefreshRateIntBox", EditOutputControl);

            // ValidateWithoutUpdate runs the binding's validation rules on the current text
            // without writing to the source. Because the results are combined with |=, all four
            // fields are checked and each one shows its own error, not just the first.
            BindingExpression be = BindingOperations.GetBindingExpression(newOutputSettingNameTextBox, TextBox.TextProperty); be.ValidateWithoutUpdate(); hasError |= be.HasError;
            be = BindingOperations.GetBindingExpression(resolutionWidthIntBox, IntBox.ValueProperty); be.ValidateWithoutUpdate(); hasError |= be.HasError;
            be = BindingOperations.GetBindingExpression(resolutionHeightIntBox, IntBox.ValueProperty); be.ValidateWithoutUpdate(); hasError |= be.HasError;
            be = BindingOperations.GetBindingExpression(outputRefreshRateIntBox, IntBox.ValueProperty); be.ValidateWithoutUpdate(); hasError |= be.HasError;

            // On a validation error nothing else is reported here; the boxes show their own
            // validation state.
            if (hasError)
                return;

            OutputSetting outputSetting = new OutputSetting();

            outputSetting.FriendlyName = newOutputSettingNameTextBox.Text.ToString(); // OutputSettingName
            outputSetting.OutputWidth = resolutionWidthIntBox.Value.Value; // Width
            outputSetting.OutputHeight = resolutionHeightIntBox.Value.Value;  // Height
            // Hertz go back to millihertz, for example 60 becomes 60000.
            outputSetting.OutputRefresh_mHz = outputRefreshRateIntBox.Value.Value * 1000;  // Refresh

            // Only the edit header leads to an edit; the add and clone headers both fall through
            // to the add path.
            if (ManageOutputInfoFlyout.Header.ToString() == Application.Current.Resources[
                    "RsEditOutputHeader"] as string)
            {
                //Edit
                var selectedOutputSetting = OutputListBox.SelectedItem as OutputSetting;

                // When editing, keeping the entry's own name is allowed, but switching to any
                // other name already in use is rejected.
                if (!selectedOutputSetting.FriendlyName.Equals(outputSetting.FriendlyName) &&
                    outputDetailTimingNames.Contains(outputSetting.FriendlyName))
                {
                    string title = Application.Current.Resources["RsErrorMessageTitle"] as string;
                    string message = Application.Current.Resources["RsOutputNameAlreadyExistsError"] as string;

                    await DialogManager.ShowMessageAsync(this, title, message);
                    return;
                }
                else
                {
                    // The key is the old name and the value is the new data, so the view model
                    // finds the entry by the name it had before the edit.
                    viewModel.EditOutputSettingInfoCommand.Execute(
                        new KeyValuePair<string, OutputSetting>(selectedOutputSetting.FriendlyName, outputSetting));
                }
            }
            else
            {
                //Add
                if (outputDetailTimingNames.Contains(outputSetting.FriendlyName))
                {
                    string title = Application.Current.Resources["RsErrorMessageTitle"] as string;
                    string message = Application.Current.Resources["RsOutputAlreadyExistsError"] as string;

                    await DialogManager.ShowMessageAsync(this, title, message);
                    return;
                }

                else
                {
                    viewModel.AddOutputSettingCommand.Execute(outputSetting);
                }
            }

            // The flyout closes only after a command has been sent. The error paths above return
            // and leave it open with the user's input.
            ManageOutputInfoFlyout.IsOpen = false;
        }

        private void ManageOutputCancelButton_Click(object sender, RoutedEventArgs e)
        {
            ManageOutputInfoFlyout.IsOpen = false;
        }

        /// <summary>
        /// Deletes every checked entry after the user confirms. When nothing is checked, it returns
        /// without a dialog.
        /// </summary>
        private async void DeleteOutputSettingTrashButton_Click(object sender, RoutedEventArgs e)
        {
            Utils.ShowApplicationWaitCursorUntilIdle();

            if (OutputSettingToBeDeletedList.Count == 0)
                return;

            string title = Application.Current.Resources["RsConfirmationTitle"] as string;
            string message = Application.Current.Resources["RsDeleteOutputConfirmation"] as string;

            var delResult = await DialogManager.ShowMessageAsync(this, title, message, MessageDialogStyle.AffirmativeAndNegative,
                new MetroDialogSettings { OwnerCanCloseWithDialog = true });

            if (delResult != MessageDialogResult.Affirmative)
                return;

            // Copying the checked items into a new list gives the view model a separate list,
            // because DeleteOutputSettingsAsync then clears OutputSettingToBeDeletedList.
            List<OutputSetting> outputSettingsToBeDeleted = new List<OutputSetting>();

            foreach (var outputSetting in OutputSettingToBeDeletedList)
            {
                outputSettingsToBeDeleted.Add(outputSetting);
            }

            DeleteOutputSettingsAsync(outputSettingsToBeDeleted);
        }

        /// <summary>
        /// Deletes only the selected entry and ignores check boxes. The checked list is still
        /// cleared afterwards by DeleteOutputSettingsAsync.
        /// </summary>
        private async void DeleteOutputSettingContextMenu_Click(object sender, RoutedEventArgs e)
        {
            var selectedOutputSetting = OutputListBox.SelectedItem as OutputSetting;
            if (selectedOutputSetting == null)
                return;

            string title = Application.Current.Resources["RsConfirmationTitle"] as string;
            string message = Application.Current.Resources["RsDeleteOutputConfirmation"] as string;

            var delResult = await DialogManager.ShowMessageAsync(this, title, message, MessageDialogStyle.AffirmativeAndNegative,
                new MetroDialogSettings { OwnerCanCloseWithDialog = true });

            if (delResult != MessageDialogResult.Affirmative)
                return;

            List<OutputSetting> outputSettingsToBeDeleted = new List<OutputSetting>();

            outputSettingsToBeDeleted.Add(selectedOutputSetting);

            DeleteOutputSettingsAsync(outputSettingsToBeDeleted);
        }

        /// <summary>
        /// Common end of both delete paths. It sends the delete command and then clears the checked
        /// list, so checks never point at entries already sent for deletion.
        /// </summary>
        private async void DeleteOutputSettingsAsync(List<OutputSetting> outputSettingsToBeDeleted)
        {
            Utils.ShowApplicationWaitCursorUntilIdle();

            var viewModel = DataContext as OutputSettingsModel;

            viewModel.DeleteOutputSettingCommand.Execute(outputSettingsToBeDeleted);
            OutputSettingToBeDeletedList.Clear();
        }


        /// <summary>
        /// The list changes only while the check box has keyboard focus, so Checked or Unchecked
        /// raised without focus, such as by a binding update, leave it alone.
        /// </summary>
        private void OutputSettingCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;

            if (checkBox.IsKeyboardFocused)
            {
                var outputSettings = (OutputSetting)checkBox.DataContext;

                // When nothing is selected yet, the checked row becomes the selection, which gives
                // the rename and edit actions a target.
                if (OutputListBox.SelectedItem == null)
                {
                    OutputListBox.SelectedItem = outputSettings;
                }

                if (checkBox.IsChecked.Value)
                {
                    // The Contains test keeps each entry in the list at most once.
                    if (!OutputSettingToBeDeletedList.Contains(outputSettings))
                        OutputSettingToBeDeletedList.Add(outputSettings);
                }
                else
                {
                    OutputSettingToBeDeletedList.Remove(outputSettings);
                }
            }
        }

        /// <summary>
        /// Goes from a data item to its generated ListBoxItem, then to the ContentPresenter, then
        /// to the named check box in the data template. It returns null when the item has no
        /// container.
        /// </summary>
        private CheckBox GetOutputSettingCheckbox(object outputSettingItem)
        {
            ListBoxItem listBoxItem = (ListBoxItem)this.OutputListBox.ItemContainerGenerator.ContainerFromItem(outputSettingItem);
            if (listBoxItem == null)
                return null;

            ContentPresenter myContentPresenter = Utils.FindVisualChild<ContentPresenter>(listBoxItem);
            if (myContentPresenter == null)
                return null;

            DataTemplate myDataTemplate = myContentPresenter.ContentTemplate;
            return (CheckBox)myDataTemplate.FindName("DeleteOutputSettingChexBox", myContentPresenter);
        }

        private TextBox GetOutputSettingTextBox(object outputSettingItem)
        {
            // Returns null when the item has no generated container or presenter, so callers must
            // check for it.
            var myContentPresenter = GetOutputSettingContentPresenter(outputSettingItem);
            if (myContentPresenter == null)
                return null;

            DataTemplate myDataTemplate = myContentPresenter.ContentTemplate;

            return (TextBox)myDataTemplate.FindName("OutputSettingTextBox", myContentPresenter);
        }

        /// <summary>
        /// ContainerFromItem returns null for an item without a realized container, and this method
        /// passes that null on.
        /// </summary>
        private ContentPresenter GetOutputSettingContentPresenter(object outputSettingItem)
        {
            ListBoxItem listBoxItem = (ListBoxItem)this.OutputListBox.ItemContainerGenerator.ContainerFromItem(outputSettingItem);
            if (listBoxItem == null)
                return null;

            return Utils.FindVisualChild<ContentPresenter>(listBoxItem);
        }

        private void OutputSettingTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click switches the selected row into rename mode, and Handled stops the
            // click from being processed further.
            if (e.ClickCount == 2)
            {
                ToggleOutputSettingTextField(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Swaps the name label and the edit box in the selected row's template. Hidden, not
        /// Collapsed, keeps the row's layout size unchanged.
        /// </summary>
        private void ToggleOutputSettingTextField(bool showTextBox)
        {
            var myContentPresenter = GetOutputSettingContentPresenter(OutputListBox.SelectedItem);

            if (myContentPresenter == null)
                return;

            DataTemplate myDataTemplate = myContentPresenter.ContentTemplate;

            var instanceNameTextBlock = (TextBlock)myDataTemplate.FindName("OutputSettingTextBlock", myContentPresenter);
            var instanceNameTextBox = (TextBox)myDataTemplate.FindName("OutputSettingTextBox", myContentPresenter);

            if (instanceNameTextBlock == null || instanceNameTextBox == null)
                return;

            if (showTextBox)
            {
                instanceNameTextBlock.Visibility = Visibility.Hidden;
                instanceNameTextBox.Visibility = Visibility.Visible;
                // Giving the box focus raises OutputSettingTextBox_GotFocus, which resets the text
                // and selects all of it.
                Keyboard.Focus(instanceNameTextBox);
            }
            else
            {
                instanceNameTextBlock.Visibility = Visibility.Visible;
                instanceNameTextBox.Visibility = Visibility.Hidden;
            }
        }

        private void OutputSettingTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The label is shown again before the rename starts, so the row leaves edit mode even
            // when the rename is rejected.
            ToggleOutputSettingTextField(false);
            RenameOutputSetting();
        }

        private void OutputSettingTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter only switches the view back; the rename itself is started only from the
                // LostFocus handler.
                ToggleOutputSettingTextField(false);
            }
        }

        /// <summary>
        /// Renames the selected entry with the text from its inline box. Nothing happens when the
        /// box has a validation error or the name is unchanged.
        /// </summary>
        private async void RenameOutputSetting()
        {
            var instanceNameTextBox = GetOutputSettingTextBox(OutputListBox.SelectedItem);
            if (instanceNameTextBox == null || Validation.GetHasError(instanceNameTextBox))
                return;

            string originalFriendlyName = (OutputListBox.SelectedItem as OutputSetting).FriendlyName;
            string newFriendlyName = instanceNameTextBox.Text;

            if (originalFriendlyName.Equals(newFriendlyName))
                return;

            var viewModel = DataContext as OutputSettingsModel;


            // A change in casing alone, such as "Hdmi" to "HDMI", is sent at once without the
            // duplicate check.
            if (originalFriendlyName.Equals(newFriendlyName, StringComparison.InvariantCultureIgnoreCase))
            {
                viewModel.RenameOutputSettingCommand.Execute(new KeyValuePair<string, string>(originalFriendlyName, newFriendlyName));
                return;
            }

            // Names are compared exactly with the view model's list of all timing names, and a
            // match only shows an error dialog.
            var outputDetailTimingNames = viewModel.OutputDetailTimingsNames.ToList();

            if (!originalFriendlyName.Equals(newFriendlyName) && outputDetailTimingNames.Contains(newFriendlyName))
            {
                string title = Application.Current.Resources["RsErrorMessageTitle"] as string;
                string message = Application.Current.Resources["RsOutputNameAlreadyExistsError"] as string;

                await DialogManager.ShowMessageAsync(this, title, message);
            }
            else
            {
                Utils.ShowApplicationWaitCursorUntilIdle();
                viewModel.RenameOutputSettingCommand.Execute(new KeyValuePair<string, string>(originalFriendlyName, newFriendlyName));
            }
        }

        private void OutputSettingTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Resets the inline box to the current name so edits from an abandoned session are not
            // shown, then selects all text so typing replaces it.
            var myOutputSetting = (OutputSetting)OutputListBox.SelectedItem;

            var myContentPresenter = GetOutputSettingContentPresenter(OutputListBox.SelectedItem);
            if (myContentPresenter == null)
                return;

            DataTemplate myDataTemplate = myContentPresenter.ContentTemplate;

            var outputSettingNameTextBlock = (TextBlock)myDataTemplate.FindName("OutputSettingTextBlock", myContentPresenter);
            var outputSettingNameTextBox = (TextBox)myDataTemplate.FindName("OutputSettingTextBox", myContentPresenter);

            if (outputSettingNameTextBlock == null || outputSettingNameTextBox == null)
                return;

            if (!outputSettingNameTextBox.Text.Equals(myOutputSetting.FriendlyName))
                outputSettingNameTextBox.Text = myOutputSetting.FriendlyName;

            ((TextBox)sender).SelectAll();
        }

        private void RenameOutputSettingContextMenu_Click(object sender, RoutedEventArgs e)
        {
            ToggleOutputSettingTextField(true);
        }

        /// <summary>
        /// These flags are static, so every instance of the window shares them. Key-down sets them
        /// and key-up clears them.
        /// </summary>
        private static bool isCtrlKeyDown = false;
        private static bool isShiftKeyDown = false;
        private static bool isAltKeyDown = false;

        /// <summary>
        /// Filters keys for IntBox and DoubleBox fields. Ctrl and Shift pass through, Alt is
        /// swallowed, and Ctrl+A, C, V and X pass. Shift with an arrow, Home or End passes for
        /// selecting text. Any other key pressed while Alt or Shift is held is blocked; Shift+5,
        /// for example, is dropped. Everything else goes to the helper for that box type.
        /// </summary>
        private void NumericBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!((sender is IntBox) || (sender is DoubleBox)))
                return;

            // The Ctrl and Shift flags are refreshed from Keyboard.Modifiers on every key-down, so
            // a missed key-up cannot leave them stuck; the Alt flag is cleared only on key-up.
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
            {
                EventHandlerHelper.GenericIntBox_PreviewKeyDown(sender, e);
                return;
            }
            if (sender is DoubleBox)
            {
                EventHandlerHelper.GenericDoubleBox_PreviewKeyDown(sender, e);
                return;
            }
        }

        private void NumericBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Releasing RightAlt clears both the Ctrl flag and the Alt flag.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.RightAlt)
                isCtrlKeyDown = false;

            if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
                isAltKeyDown = false;

            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                isShiftKeyDown = false;
        }

        /// <summary>
        /// Only string data goes on to the helper, which checks it against the six-character
        /// integer format; pastes in any other format are cancelled.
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

        private void OutputTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // Raising Click on the Edit button reuses its handler along with its checks, so
                // double-clicking a default entry does nothing.
                EditOutputInfoButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }


        private void EditOutputContextMenu_Click(object sender, RoutedEventArgs e)
        {
            EditOutputInfoButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void CloneOutputContextMenu_Click(object sender, RoutedEventArgs e)
        {
            CloneOutputInfoButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Registered under the name "OutputSettings", which matches the CLR property that XAML
        /// bindings use. The shared default collection is replaced in the constructor by the
        /// refresh.
        /// </summary>
        public static readonly DependencyProperty OutputSettingDBProperty =
        DependencyProperty.Register(
            "OutputSettings",
            typeof(ObservableCollection<OutputSetting>),
            typeof(OutputManagementPopup),
            new PropertyMetadata(new ObservableCollection<OutputSetting>()));

        public ObservableCollection<OutputSetting> OutputSettings
        {
            get { return (ObservableCollection<OutputSetting>)GetValue(OutputSettingDBProperty); }
            set { SetValue(OutputSettingDBProperty, value); }
        }

        /// <summary>
        /// The default collection is shared by all instances, and the constructor only clears it,
        /// so every window of this type works on the same list object.
        /// </summary>
        public static readonly DependencyProperty OutputSettingToBeDeletedListProperty =
        DependencyProperty.Register(
            "OutputSettingToBeDeletedList",
            typeof(ObservableCollection<OutputSetting>),
            typeof(OutputManagementPopup),
            new PropertyMetadata(new ObservableCollection<OutputSetting>()));

        public ObservableCollection<OutputSetting> OutputSettingToBeDeletedList
        {
            get { return (ObservableCollection<OutputSetting>)GetValue(OutputSettingToBeDeletedListProperty); }
            set { SetValue(OutputSettingToBeDeletedListProperty, value); }
        }

        //** Point 1 : Create PreMouseWeel Event handler in SCROLLVIEWER
        private void PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Moves one line per wheel event whatever the size of Delta, and a Delta of zero
            // counts as downward. Handled stops outer elements from scrolling too.
            var scrollviewer = sender as ScrollViewer;

            if (e.Delta > 0)
            {
                scrollviewer.LineUp();
            }
            else
            {
                scrollviewer.LineDown();
            }
            e.Handled = true;
        }
    }
}
