/*
 * Code-behind for a MahApps window where the user browses, adds, edits, clones, renames and
 * deletes monitor definitions held by the MonitorManagementModel set as DataContext. A grouped
 * default view of MonitorDB feeds the manufacturer list (name and monitor count). Selecting a
 * manufacturer re-runs the MonitorModelsCvs filter that fills the model list. Deletion marks live
 * in template checkboxes, mirrored by ManufacturerToBeDeletedList and SelectedModelCount, and are
 * turned into monitor ids for DeleteMonitorInfoList. One flyout serves add, edit and clone, and
 * its header text later tells the save handler which path to take; changes go through the model's
 * commands.
 */
namespace RaldaZa.Views.Popups
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;

    using GalaSoft.MvvmLight.Messaging;

    using Gu.Wpf.NumericInput;

    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;

    using RaldaZa.Messages.MonitorManagement;
    using RaldaZa.ViewModel;

    using SelraVio;

    /// <summary>
    /// Interaction logic for MonitorManagementPopup.xaml
    /// </summary>
    public partial class MonitorManagementPopup : MetroWindow
    {
        /// <summary>
        /// The is ctrl key down.
        /// </summary>
        private static bool isCtrlKeyDown = false;

        /// <summary>
        /// The is shift key down.
        /// </summary>
        private static bool isShiftKeyDown = false;

        /// <summary>
        /// The is alt key down.
        /// </summary>
        private static bool isAltKeyDown = false;

        /// <summary>
        /// Manufacturer DB dependency property
        /// </summary>
        public static readonly DependencyProperty ManufacturerDBProperty = DependencyProperty.Register(
                "ManufacturerDB",
                typeof(ObservableCollection<KeyValuePair<string, int>>),
                typeof(MonitorManagementPopup),
                new PropertyMetadata(new ObservableCollection<KeyValuePair<string, int>>()));

        /// <summary>
        /// Manufacturer to be deleted dependency
        /// </summary>
        public static readonly DependencyProperty ManufacturerToBeDeletedListProperty = DependencyProperty.Register(
            "ManufacturerToBeDeletedList",
            typeof(ObservableCollection<string>),
            typeof(MonitorManagementPopup),
            new PropertyMetadata(new ObservableCollection<string>()));

        /// <summary>
        /// The selected model count dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedModelCountProperty = DependencyProperty.Register(
            "SelectedModelCount",
            typeof(int),
            typeof(MonitorManagementPopup),
            new PropertyMetadata(0));

        /// <summary>
        /// Gets or sets the manufacturer DB.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, int>> ManufacturerDB
        {
            // Pairs of manufacturer name and the number of monitors in its group.
            // RefreshMonitorManufacturerDB and ManufacturerFilterTextBoxChanged replace the whole
            // collection rather than editing it in place, so bound controls pick up the new
            // instance through this property.
            get
            {
                return (ObservableCollection<KeyValuePair<string, int>>)this.GetValue(ManufacturerDBProperty);
            }

            set
            {
                this.SetValue(ManufacturerDBProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the list of manufacturer to be deleted.
        /// </summary>
        public ObservableCollection<string> ManufacturerToBeDeletedList
        {
            // Names of manufacturers whose delete checkbox the user has ticked.
            // DeleteManufacturerTrashButton_Click falls back to it for rows that have no generated
            // container, and it is emptied whenever the manufacturer list is rebuilt or filtered.
            get
            {
                return (ObservableCollection<string>)this.GetValue(ManufacturerToBeDeletedListProperty);
            }

            set
            {
                this.SetValue(ManufacturerToBeDeletedListProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected model count.
        /// </summary>
        public int SelectedModelCount
        {
            // Number of model checkboxes ticked for the selected manufacturer.
            // ModelCheckBox_Changed, SelectAllModels, UnselectAllModels and
            // RefreshMonitorModelList keep it in step, and DeleteModelTrashButton_Click does
            // nothing while it is zero.
            get
            {
                return (int)this.GetValue(SelectedModelCountProperty);
            }

            set
            {
                this.SetValue(SelectedModelCountProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorManagementPopup"/> class.
        /// </summary>
        public MonitorManagementPopup()
        {
            // After this call the DataContext must already be a MonitorManagementModel, because
            // the next line reads its MonitorDB.
            this.InitializeComponent();

            // Replaces the dependency-property default collections with fresh ones filled from the
            // current groups.
            this.RefreshMonitorManufacturerDB();

            // From here on, any UpdateUIMonitorInfoListMessage sent on the default messenger
            // rebuilds the lists and restores a selection, with this window registered as the
            // recipient.
            Messenger.Default.Register<UpdateUIMonitorInfoListMessage>(this, this.UpdateUIMonitorInfoList);
        }

        /// <summary>
        /// The refresh monitor manufacturer DB.
        /// </summary>
        private void RefreshMonitorManufacturerDB()
        {
            // Pending manufacturer deletion marks are dropped together with the list they refer
            // to.
            this.ManufacturerToBeDeletedList = new ObservableCollection<string>();
            this.ManufacturerDB = new ObservableCollection<KeyValuePair<string, int>>();
            // Relies on the default view of MonitorDB being grouped, and each group becomes one
            // entry; e.g. a group named "Abc" holding 3 monitors yields ("Abc", 3). The count
            // comes from the shared grouped view, not from the filtered model list.
            foreach (CollectionViewGroup group in CollectionViewSource.GetDefaultView((this.DataContext as MonitorManagementModel).MonitorDB).Groups)
            {
                this.ManufacturerDB.Add(new KeyValuePair<string, int>(group.Name.ToString(), group.ItemCount));
            }
        }

        /// <summary>
        /// Update UI monitor info list.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        private void UpdateUIMonitorInfoList(UpdateUIMonitorInfoListMessage message)
        {
            // The rebuild assigns a new ManufacturerDB, so the previous selection object is gone
            // and must be chosen again below.
            this.RefreshMonitorManufacturerDB();

            // A null manufacturer in the message means there is no specific target, so the first
            // manufacturer and the first model are selected instead.
            if (message.SelectedManufacturer != null)
            {
                // Setting SelectedItem raises ManufacturerListBox_SelectionChanged, which
                // refreshes the model view and selects its first row; the model selection below
                // then overrides that. If no name matches, FirstOrDefault yields a default pair
                // that is not in the list.
                this.ManufacturerListBox.SelectedItem = this.ManufacturerDB.FirstOrDefault(manufacturer => manufacturer.Key.Equals(message.SelectedManufacturer));

                if (message.SelectedModel != null)
                {
                    // The model is looked up across the whole MonitorDB by exact Model match, and
                    // the first hit is assigned as the selection of the filtered model list.
                    this.MonitorListBox.SelectedItem = (this.DataContext as MonitorManagementModel).MonitorDB.FirstOrDefault(monitorInfo => monitorInfo.Model.Equals(message.SelectedModel));
                }
                else
                {
                    // With a manufacturer but no model named, the first visible model is selected.
                    this.MonitorListBox.SelectedIndex = 0;
                }
            }
            else
            {
                this.ManufacturerListBox.SelectedIndex = 0;
                this.MonitorListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The CVS monitor DB model_ filter.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void CvsMonitorDBModel_Filter(object sender, FilterEventArgs e)
        {
            // Items start out rejected, so a non-MonitorInfo item, a missing manufacturer or an
            // empty manufacturer selection hides the row.
            e.Accepted = false;
            var monitorInfo = e.Item as MonitorInfo;
            if (monitorInfo != null && monitorInfo.Manufacturer != null)
            {
                if (this.ManufacturerListBox.SelectedItem != null)
                {
                    // Manufacturer names are compared ignoring case under the current culture, so
                    // "ABC" rows show while "abc" is selected.
                    if (monitorInfo.Manufacturer.Equals(((KeyValuePair<string, int>)this.ManufacturerListBox.SelectedItem).Key.ToString(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        // An empty model filter accepts every model of the selected manufacturer.
                        if (string.IsNullOrEmpty(this.MonitorModelFilterTextBox.Text)) 
                        {
                            e.Accepted = true;
                        }
                        else
                        {
                            // Otherwise the filter text must occur anywhere in the model name,
                            // ignoring case; e.g. text "27" accepts "Q27X" and rejects "Q24X".
                            if (monitorInfo.Model.IndexOf(this.MonitorModelFilterTextBox.Text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                            { 
                                e.Accepted = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Manufacturer list box selection changed event handler.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e event argument.
        /// </param>
        private void ManufacturerListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Re-runs CvsMonitorDBModel_Filter for the newly selected manufacturer and resets
            // SelectedModelCount to zero.
            this.RefreshMonitorModelList();

            // Forces the model list box to generate its item containers now, so SelectAllModels
            // and UnselectAllModels below can find the per-row checkboxes through
            // ItemContainerGenerator; rows without a container are skipped by those loops.
            this.MonitorListBox.UpdateLayout();

            var manufacturerCheckbox = this.GetManufacturerCheckbox(this.ManufacturerListBox.SelectedItem);
            // Without a generated manufacturer container (for example when nothing is selected),
            // the mark state cannot be read, so the model marks and the first-row selection are
            // left as they are.
            if (manufacturerCheckbox == null)
            {
                return;
            }

            // The cast assumes the selection is a (name, count) pair, which holds once a container
            // was found for it.
            var selectedManufacturerItem = (KeyValuePair<string, int>)this.ManufacturerListBox.SelectedItem;

            // If the selected manufacturer item is marked to be deleted, than select all model items
            if (manufacturerCheckbox.IsChecked.Value)
            {
                // Ticks every non-default model of a marked manufacturer, so its marks show again
                // when the user returns to it.
                this.SelectAllModels(selectedManufacturerItem.Key);
            }
            else
            {
                // Otherwise every model checkbox of this manufacturer is cleared and the count
                // stays zero.
                this.UnselectAllModels(selectedManufacturerItem.Key);
            }

            // Selects the first model only when the filter left at least one row.
            if (this.MonitorListBox.Items.Count > 0)
            {
                this.MonitorListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The select add monitor button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void AddMonitorInfoButton_Click(object sender, RoutedEventArgs e)
        {
            // Set Flyout Header title			
            this.ManageMonitorInfoFlyout.Header = Application.Current.Resources["RsAddMonitorHeader"] as string;

            // Clear to make display bindings really load initial values
            this.ManageMonitorInfoFlyout.DataContext = null;

            // Move the scrollbar to beginning, since flyout keeps this from previous time, when the flyout is opened the second time
            ScrollViewer monitorFlyoutScrollViewer = Views.Utils.FindVisualChild<ScrollViewer>(this.ManageMonitorInfoFlyout);

            // The header set above is what ManageMonitorSaveButton_Click later compares against
            // RsEditMonitorHeader, so a flyout opened here is saved through the add branch.
            if (monitorFlyoutScrollViewer != null)
            {
                monitorFlyoutScrollViewer.ScrollToVerticalOffset(0);
            }

            // The input controls live inside EditMonitorControl's template, so each one is looked
            // up by name with FindName against that control; the template must already be applied
            // for these casts to get the controls.
            var monitorInfoControlTemplate = this.EditMonitorControl.Template;

            // Clear out data
            var newManufacturerComboBox = (ComboBox)monitorInfoControlTemplate.FindName("NewManufacturerComboBox", this.EditMonitorControl);
            // Every field is emptied so that nothing from an earlier edit or clone carries over
            // into a new monitor.
            newManufacturerComboBox.SelectedItem = null;

            var editNewManufacturerCheckBox = (CheckBox)monitorInfoControlTemplate.FindName("EditNewManufacturerCheckBox", this.EditMonitorControl);
            editNewManufacturerCheckBox.IsChecked = false;

            var newModelTextBox = (TextBox)monitorInfoControlTemplate.FindName("NewModelTextBox", this.EditMonitorControl);
            newModelTextBox.Text = string.Empty;

            var newResolutionWidthIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewResolutionWidthIntBox", this.EditMonitorControl);
            newResolutionWidthIntBox.Clear();

            var newResolutionHeightIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewResolutionHeightIntBox", this.EditMonitorControl);
            newResolutionHeightIntBox.Clear();

            var newMonitorBezelLeftDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelLeftDoubleBox", this.EditMonitorControl);
            newMonitorBezelLeftDoubleBox.Clear();

            var newMonitorBezelTopDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelTopDoubleBox", this.EditMonitorControl);
            newMonitorBezelTopDoubleBox.Clear();

            var newMonitorBezelRightDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelRightDoubleBox", this.EditMonitorControl);
            newMonitorBezelRightDoubleBox.Clear();

            var newMonitorBezelBottomDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelBottomDoubleBox", this.EditMonitorControl);
            newMonitorBezelBottomDoubleBox.Clear();

            var newMonitorCaseWidthDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorCaseWidthDoubleBox", this.EditMonitorControl);
            newMonitorCaseWidthDoubleBox.Clear();

            var newMonitorCaseHeightDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorCaseHeightDoubleBox", this.EditMonitorControl);
            newMonitorCaseHeightDoubleBox.Clear();

            var newMonitorScreenWidthDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorScreenWidthDoubleBox", this.EditMonitorControl);
            newMonitorScreenWidthDoubleBox.Clear();

            var newMonitorScreenHeightDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorScreenHeightDoubleBox", this.EditMonitorControl);
            newMonitorScreenHeightDoubleBox.Clear();

            var newMonitorScreenDiagonalDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorScreenDiagonalDoubleBox", this.EditMonitorControl);
            newMonitorScreenDiagonalDoubleBox.Clear();

            var newMonitorRatioXIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorRatioXIntBox", this.EditMonitorControl);
            newMonitorRatioXIntBox.Clear();

            var newMonitorRatioYIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorRatioYIntBox", this.EditMonitorControl);
            newMonitorRatioYIntBox.Clear();

            var newMonitorPixelDensityIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorPixelDensityIntBox", this.EditMonitorControl);
            newMonitorPixelDensityIntBox.Clear();

            var newMonitorRefreshRateIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorRefreshRateIntBox", this.EditMonitorControl);
            newMonitorRefreshRateIntBox.Clear();

            // The flyout opens only after the fields are reset, and focus then moves to the
            // manufacturer combo box as the first input.
            this.ManageMonitorInfoFlyout.IsOpen = true;

            newManufacturerComboBox.Focus();
        }

        /// <summary>
        /// The edit or clone monitor button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void EditOrCloneMonitorButton_Click(object sender, RoutedEventArgs e)
        {
            // Shared by the edit and clone buttons, and reached from double-click and context-menu
            // handlers that raise their Click. Nothing happens without a selected monitor or a
            // Button sender.
            MonitorInfo currentMonitorInfoDB = this.MonitorListBox.SelectedItem as MonitorInfo;
            var buttonClicked = sender as Button;
            if (currentMonitorInfoDB == null || buttonClicked == null)
            {
                return;
            }

            // Cannot edit the default monitor
            if (currentMonitorInfoDB.Id.Equals(Constants.DEFAULT_MONITOR_ID, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            // Field values are read from a clone of the selected entry rather than from the list
            // item itself.
            MonitorInfo selectedMonitorInfo = currentMonitorInfoDB.Clone();

            // Move the scrollbar to beginning, since flyout keeps this from previous time, when the flyout is opened the second time
            ScrollViewer monitorFlyoutScrollViewer = Views.Utils.FindVisualChild<ScrollViewer>(this.ManageMonitorInfoFlyout);

            if (monitorFlyoutScrollViewer != null)
            {
                monitorFlyoutScrollViewer.ScrollToVerticalOffset(0);
            }

            // Set Flyout Header title		- whether it's edit or clone
            if (buttonClicked.Name.Equals(this.EditMonitorInfoButton.Name))
            {
                // The header text chosen here is the only thing ManageMonitorSaveButton_Click uses
                // to tell an edit, which replaces the selected id, from a clone, which is saved as
                // a new monitor.
                this.ManageMonitorInfoFlyout.Header = Application.Current.Resources["RsEditMonitorHeader"] as string;
            }
            else if (buttonClicked.Name.Equals(this.CloneMonitorInfoButton.Name))
            {
                this.ManageMonitorInfoFlyout.Header = Application.Current.Resources["RsCloneMonitorHeader"] as string;
            }
            else
            {
                // We should not come here
                return;
            }

            // Controls are found by name in EditMonitorControl's template, as in
            // AddMonitorInfoButton_Click.
            var monitorInfoControlTemplate = this.EditMonitorControl.Template;

            // Set data in the flyout
            var newManufacturerComboBox = (ComboBox)monitorInfoControlTemplate.FindName("NewManufacturerComboBox", this.EditMonitorControl);
            // The manufacturer is chosen by position, which relies on the combo box listing
            // manufacturers at the same indices as ManufacturerListBox.
            newManufacturerComboBox.SelectedIndex = this.ManufacturerListBox.SelectedIndex;

            var editNewManufacturerCheckBox = (CheckBox)monitorInfoControlTemplate.FindName("EditNewManufacturerCheckBox", this.EditMonitorControl);
            // The new-manufacturer checkbox starts unticked, as in the add path.
            editNewManufacturerCheckBox.IsChecked = false;

            var newModelTextBox = (TextBox)monitorInfoControlTemplate.FindName("NewModelTextBox", this.EditMonitorControl);
            newModelTextBox.Text = selectedMonitorInfo.Model;

            var newResolutionWidthIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewResolutionWidthIntBox", this.EditMonitorControl);
            newResolutionWidthIntBox.Value = selectedMonitorInfo.ResolutionWidth;

            var newResolutionHeightIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewResolutionHeightIntBox", this.EditMonitorControl);
            newResolutionHeightIntBox.Value = selectedMonitorInfo.ResolutionHeight;

            var newMonitorBezelLeftDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelLeftDoubleBox", this.EditMonitorControl);
            newMonitorBezelLeftDoubleBox.Value = selectedMonitorInfo.LeftBezelInMm;

            var newMonitorBezelTopDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelTopDoubleBox", this.EditMonitorControl);
            newMonitorBezelTopDoubleBox.Value = selectedMonitorInfo.TopBezelInMm;

            var newMonitorBezelRightDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelRightDoubleBox", this.EditMonitorControl);
            newMonitorBezelRightDoubleBox.Value = selectedMonitorInfo.RightBezelInMm;

            var newMonitorBezelBottomDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelBottomDoubleBox", this.EditMonitorControl);
            newMonitorBezelBottomDoubleBox.Value = selectedMonitorInfo.BottomBezelInMm;

            var newMonitorCaseWidthDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorCaseWidthDoubleBox", this.EditMonitorControl);
            newMonitorCaseWidthDoubleBox.Value = selectedMonitorInfo.CaseWidthInMm;

            var newMonitorCaseHeightDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorCaseHeightDoubleBox", this.EditMonitorControl);
            newMonitorCaseHeightDoubleBox.Value = selectedMonitorInfo.CaseHeightInMm;

            var newMonitorScreenWidthDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorScreenWidthDoubleBox", this.EditMonitorControl);
            newMonitorScreenWidthDoubleBox.Value = selectedMonitorInfo.ScreenWidthInMm;

            var newMonitorScreenHeightDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorScreenHeightDoubleBox", this.EditMonitorControl);
            newMonitorScreenHeightDoubleBox.Value = selectedMonitorInfo.ScreenHeightInMm;

            var newMonitorScreenDiagonalDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorScreenDiagonalDoubleBox", this.EditMonitorControl);
            newMonitorScreenDiagonalDoubleBox.Value = selectedMonitorInfo.ScreenDiagonalSizeInMm;

            var newMonitorRatioXIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorRatioXIntBox", this.EditMonitorControl);
            newMonitorRatioXIntBox.Value = selectedMonitorInfo.ScreenAspectRatioNumerator;

            var newMonitorRatioYIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorRatioYIntBox", this.EditMonitorControl);
            newMonitorRatioYIntBox.Value = selectedMonitorInfo.ScreenAspectRatioDenominator;

            var newMonitorPixelDensityIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorPixelDensityIntBox", this.EditMonitorControl);
            newMonitorPixelDensityIntBox.Value = selectedMonitorInfo.ScreenPixelDensity;

            var newMonitorRefreshRateIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorRefreshRateIntBox", this.EditMonitorControl);
            newMonitorRefreshRateIntBox.Value = selectedMonitorInfo.RefreshRateInHz;

            // Unlike the add path, the flyout's DataContext and the keyboard focus are left
            // unchanged.
            this.ManageMonitorInfoFlyout.IsOpen = true;
        }

        /// <summary>
        /// The edit monitor save button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private async void ManageMonitorSaveButton_Click(object sender, RoutedEventArgs e)
        {
            Views.Utils.ShowApplicationWaitCursorUntilIdle();

            var monitorManagementModel = this.DataContext as MonitorManagementModel;
            // This is a deferred query: the ids are read from MonitorDB when Contains runs below,
            // not at this line.
            var monitorIdsInDb = monitorManagementModel.MonitorDB.Select(monitors => monitors.Id);

            // Validate all bindings before getting any value
            bool hasValidationErrors = false;

            // Each binding is validated with ValidateWithoutUpdate, which runs its validation
            // rules against the current target value without writing to the source. The
            // non-short-circuit |= keeps going after the first error, so every invalid field is
            // marked in one pass.
            var monitorInfoControlTemplate = this.EditMonitorControl.Template;
            
            var newManufacturerComboBox = (ComboBox)monitorInfoControlTemplate.FindName("NewManufacturerComboBox", this.EditMonitorControl);
            var expNewManufacturerComboBox = BindingOperations.GetBindingExpression(newManufacturerComboBox, ComboBox.TextProperty);
            expNewManufacturerComboBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewManufacturerComboBox.HasError;

            var newModelTextBox = (TextBox)monitorInfoControlTemplate.FindName("NewModelTextBox", this.EditMonitorControl);
            var expNewModelTextBox = BindingOperations.GetBindingExpression(newModelTextBox, TextBox.TextProperty);
            expNewModelTextBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewModelTextBox.HasError;

            var newResolutionWidthIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewResolutionWidthIntBox", this.EditMonitorControl);
            var expNewResolutionWidthIntBox = BindingOperations.GetBindingExpression(newResolutionWidthIntBox, NumericBox<int>.ValueProperty);
            expNewResolutionWidthIntBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewResolutionWidthIntBox.HasError;

            var newResolutionHeightIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewResolutionHeightIntBox", this.EditMonitorControl);
            var expNewResolutionHeightIntBox = BindingOperations.GetBindingExpression(newResolutionHeightIntBox, NumericBox<int>.ValueProperty);
            expNewResolutionHeightIntBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewResolutionHeightIntBox.HasError;

            var newMonitorBezelLeftDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelLeftDoubleBox", this.EditMonitorControl);
            var expNewMonitorBezelLeftDoubleBox = BindingOperations.GetBindingExpression(newMonitorBezelLeftDoubleBox, NumericBox<double>.ValueProperty);
            expNewMonitorBezelLeftDoubleBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorBezelLeftDoubleBox.HasError;

            var newMonitorBezelTopDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelTopDoubleBox", this.EditMonitorControl);
            var expNewMonitorBezelTopDoubleBox = BindingOperations.GetBindingExpression(newMonitorBezelTopDoubleBox, NumericBox<double>.ValueProperty);
            expNewMonitorBezelTopDoubleBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorBezelTopDoubleBox.HasError;

            var newMonitorBezelRightDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelRightDoubleBox", this.EditMonitorControl);
            var expNewMonitorBezelRightDoubleBox = BindingOperations.GetBindingExpression(newMonitorBezelRightDoubleBox, NumericBox<double>.ValueProperty);
            expNewMonitorBezelRightDoubleBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorBezelRightDoubleBox.HasError;

            var newMonitorBezelBottomDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorBezelBottomDoubleBox", this.EditMonitorControl);
            var expNewMonitorBezelBottomDoubleBox = BindingOperations.GetBindingExpression(newMonitorBezelBottomDoubleBox, NumericBox<double>.ValueProperty);
            expNewMonitorBezelBottomDoubleBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorBezelBottomDoubleBox.HasError;

            var newMonitorCaseWidthDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorCaseWidthDoubleBox", this.EditMonitorControl);
            var expNewMonitorCaseWidthDoubleBox = BindingOperations.GetBindingExpression(newMonitorCaseWidthDoubleBox, NumericBox<double>.ValueProperty);
            expNewMonitorCaseWidthDoubleBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorCaseWidthDoubleBox.HasError;

            var newMonitorCaseHeightDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorCaseHeightDoubleBox", this.EditMonitorControl);
            var expNewMonitorCaseHeightDoubleBox = BindingOperations.GetBindingExpression(newMonitorCaseHeightDoubleBox, NumericBox<double>.ValueProperty);
            expNewMonitorCaseHeightDoubleBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorCaseHeightDoubleBox.HasError;

            var newMonitorScreenWidthDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorScreenWidthDoubleBox", this.EditMonitorControl);
            var expMonitorScreenWidthDoubleBox = BindingOperations.GetBindingExpression(newMonitorScreenWidthDoubleBox, NumericBox<double>.ValueProperty);
            expMonitorScreenWidthDoubleBox.ValidateWithoutUpdate();
            hasValidationErrors |= expMonitorScreenWidthDoubleBox.HasError;

            var newMonitorScreenHeightDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorScreenHeightDoubleBox", this.EditMonitorControl);
            var expNewMonitorScreenHeightDoubleBox = BindingOperations.GetBindingExpression(newMonitorScreenHeightDoubleBox, NumericBox<double>.ValueProperty);
            expNewMonitorScreenHeightDoubleBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorScreenHeightDoubleBox.HasError;

            var newMonitorScreenDiagonalDoubleBox = (DoubleBox)monitorInfoControlTemplate.FindName("NewMonitorScreenDiagonalDoubleBox", this.EditMonitorControl);
            var expNewMonitorScreenDiagonalDoubleBox = BindingOperations.GetBindingExpression(newMonitorScreenDiagonalDoubleBox, NumericBox<double>.ValueProperty);
            expNewMonitorScreenDiagonalDoubleBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorScreenDiagonalDoubleBox.HasError;

            var newMonitorRatioXIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorRatioXIntBox", this.EditMonitorControl);
            var expNewMonitorRatioXIntBox = BindingOperations.GetBindingExpression(newMonitorRatioXIntBox, NumericBox<int>.ValueProperty);
            expNewMonitorRatioXIntBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorRatioXIntBox.HasError;

            var newMonitorRatioYIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorRatioYIntBox", this.EditMonitorControl);
            var expNewMonitorRatioYIntBox = BindingOperations.GetBindingExpression(newMonitorRatioYIntBox, NumericBox<int>.ValueProperty);
            expNewMonitorRatioYIntBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorRatioYIntBox.HasError;

            var newMonitorPixelDensityIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorPixelDensityIntBox", this.EditMonitorControl);
            var expNewMonitorPixelDensityIntBox = BindingOperations.GetBindingExpression(newMonitorPixelDensityIntBox, NumericBox<int>.ValueProperty);
            expNewMonitorPixelDensityIntBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorPixelDensityIntBox.HasError;

            var newMonitorRefreshRateIntBox = (IntBox)monitorInfoControlTemplate.FindName("NewMonitorRefreshRateIntBox", this.EditMonitorControl);
            var expNewMonitorRefreshRateIntBox = BindingOperations.GetBindingExpression(newMonitorRefreshRateIntBox, NumericBox<int>.ValueProperty);
            expNewMonitorRefreshRateIntBox.ValidateWithoutUpdate();
            hasValidationErrors |= expNewMonitorRefreshRateIntBox.HasError;

            // Any invalid field stops the save and leaves the flyout open.
            if (hasValidationErrors) 
            {
                return;
            }

            // The object is built only after validation passed, and each .Value.Value assumes its
            // numeric box holds a value. The Id compared below is whatever MonitorInfo exposes for
            // this new object.
            var newMonitorInfo = new MonitorInfo();
            newMonitorInfo.Manufacturer = newManufacturerComboBox.Text.ToString();
            newMonitorInfo.Model = newModelTextBox.Text.ToString();
            newMonitorInfo.ResolutionWidth = newResolutionWidthIntBox.Value.Value;
            newMonitorInfo.ResolutionHeight = newResolutionHeightIntBox.Value.Value;
            newMonitorInfo.LeftBezelInMm = newMonitorBezelLeftDoubleBox.Value.Value;
            newMonitorInfo.TopBezelInMm = newMonitorBezelTopDoubleBox.Value.Value;
            newMonitorInfo.RightBezelInMm = newMonitorBezelRightDoubleBox.Value.Value;
            newMonitorInfo.BottomBezelInMm = newMonitorBezelBottomDoubleBox.Value.Value;
            newMonitorInfo.CaseWidthInMm = newMonitorCaseWidthDoubleBox.Value.Value;
            newMonitorInfo.CaseHeightInMm = newMonitorCaseHeightDoubleBox.Value.Value;
            newMonitorInfo.ScreenWidthInMm = newMonitorScreenWidthDoubleBox.Value.Value;
            newMonitorInfo.ScreenHeightInMm = newMonitorScreenHeightDoubleBox.Value.Value;
            newMonitorInfo.ScreenDiagonalSizeInMm = newMonitorScreenDiagonalDoubleBox.Value.Value;
            newMonitorInfo.ScreenAspectRatioNumerator = newMonitorRatioXIntBox.Value.Value;
            newMonitorInfo.ScreenAspectRatioDenominator = newMonitorRatioYIntBox.Value.Value;
            newMonitorInfo.ScreenPixelDensity = newMonitorPixelDensityIntBox.Value.Value;
            newMonitorInfo.RefreshRateInHz = newMonitorRefreshRateIntBox.Value.Value;

            // The header decides the branch: only the edit header replaces an existing entry,
            // while the add and clone headers both fall through to adding a new monitor.
            if (this.ManageMonitorInfoFlyout.Header.ToString() == Application.Current.Resources["RsEditMonitorHeader"] as string)
            {
                // Edit existing monitor info
                MonitorInfo selectedMonitorInfo = this.MonitorListBox.SelectedItem as MonitorInfo;

                // An edit may keep its own id; it is rejected only when the id changes and the new
                // one already belongs to another monitor.
                if (!selectedMonitorInfo.Id.Equals(newMonitorInfo.Id) && monitorIdsInDb.Contains(newMonitorInfo.Id))
                {
                    string errorTitle = Application.Current.Resources["RsErrorMessageTitle"] as string;
                    string errorMessage = string.Format(Application.Current.Resources["RsMonitorAlreadyExistsErrorMessage"] as string, newMonitorInfo.Id);
                    // The user must acknowledge the error, and the flyout stays open with the
                    // entered values.
                    await DialogManager.ShowMessageAsync(this, errorTitle, errorMessage, MessageDialogStyle.Affirmative);
                    return;
                }

                // The pair carries the old id as its key, so the model knows which entry the new
                // values replace.
                monitorManagementModel.EditMonitorInfoCommand.Execute(
                            new KeyValuePair<string, MonitorInfo>(selectedMonitorInfo.Id, newMonitorInfo));
            }
            else
            {
                // Add new monitor
                if (monitorIdsInDb.Contains(newMonitorInfo.Id))
                {
                    // Adding or cloning never overwrites an entry: an id already present in
                    // MonitorDB shows the same error and aborts.
                    string errorTitle = Application.Current.Resources["RsErrorMessageTitle"] as string;
                    string errorMessage = string.Format(Application.Current.Resources["RsMonitorAlreadyExistsErrorMessage"] as string, newMonitorInfo.Id);
                    await DialogManager.ShowMessageAsync(this, errorTitle, errorMessage, MessageDialogStyle.Affirmative);
                    return;
                }

                monitorManagementModel.AddMonitorInfoCommand.Execute(newMonitorInfo);
            }

            // Closed only after a command ran; every early return above leaves the flyout open.
            this.ManageMonitorInfoFlyout.IsOpen = false;
        }

        /// <summary>
        /// The add monitor cancel dialog button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ManageMonitorCancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without validating or saving, and the entered values stay in the controls
            // until the next add or edit sets them again.
            this.ManageMonitorInfoFlyout.IsOpen = false;
        }

        /// <summary>
        /// The delete manufacturer trash button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private async void DeleteManufacturerTrashButton_Click(object sender, RoutedEventArgs e)
        {
            Views.Utils.ShowApplicationWaitCursorUntilIdle();

            // With nothing marked for deletion, no dialog is shown.
            if (this.ManufacturerToBeDeletedList.Count == 0)
            {
                return;
            }

            // Prepare title and message text for showing dialog
            string messageTitle = Application.Current.Resources["RsConfirmationTitle"] as string;
            string messageText = Application.Current.Resources["RsDeleteMonitorManufacturerConfirmation"] as string;

            // Show confirmation dialog and do the removal if confirmed
            if (await DialogManager.ShowMessageAsync(this, messageTitle, messageText, MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings() { OwnerCanCloseWithDialog = true }) != MessageDialogResult.Affirmative)
            {
                return;
            }

            List<string> manufacturerToBeDeleted = new List<string>();
            // The full MonitorDB is used, not the filtered model list.
            ObservableCollection<MonitorInfo> monitorInfoList = (DataContext as MonitorManagementModel).MonitorDB;

            // Walks the visible manufacturer rows. A generated row's checkbox decides; for rows
            // without a container, the name list kept by the checkbox handlers decides.
            foreach (object item in this.ManufacturerListBox.Items)
            {
                var selectedManufacturerItem = (KeyValuePair<string, int>)item;
                var manufacturerCheckbox = this.GetManufacturerCheckbox(item);
                if (manufacturerCheckbox != null ? manufacturerCheckbox.IsChecked.Value : this.ManufacturerToBeDeletedList.Contains(selectedManufacturerItem.Key))
                {
                    manufacturerToBeDeleted.Add(selectedManufacturerItem.Key);
                }
            }

            List<string> monitorIdsToBeDeleted = new List<string>();

            // Selects every monitor in MonitorDB whose manufacturer name matches exactly and
            // case-sensitively, across all models and regardless of the model filter.
            foreach (var monitorInfo in monitorInfoList)
            {
                if (manufacturerToBeDeleted.Contains(monitorInfo.Manufacturer))
                {
                    monitorIdsToBeDeleted.Add(monitorInfo.Id);
                }
            }

            // The id list may be empty if no marked name matched any monitor.
            this.DeleteMonitorInfoList(monitorIdsToBeDeleted);
        }

        /// <summary>
        /// The delete model trash button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private async void DeleteModelTrashButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedModelCount only gates the dialog; the ids themselves are read from the
            // checkboxes below.
            if (this.SelectedModelCount == 0)
            {
                return;
            }

            // Prepare title and message text for showing dialog
            string messageTitle = Application.Current.Resources["RsConfirmationTitle"] as string;
            string messageText = Application.Current.Resources["RsDeleteMonitorModelsConfirmation"] as string;

            // Show confirmation dialog and do the removal if confirmed
            if (await DialogManager.ShowMessageAsync(this, messageTitle, messageText, MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings() { OwnerCanCloseWithDialog = true }) != MessageDialogResult.Affirmative)
            {
                return;
            }

            List<string> monitorIdsToBeDeleted = new List<string>();

            // Go through the Monitor list to check which one is marked to be deleted
            foreach (object item in this.MonitorListBox.Items)
            {
                // Only rows with a generated container are inspected, and the checkbox is found by
                // name in each row's data template.
                ContentPresenter monitorCp = Views.Utils.FindVisualChild<ContentPresenter>((ListBoxItem)this.MonitorListBox.ItemContainerGenerator.ContainerFromItem(item));

                if (monitorCp != null)
                {
                    CheckBox monitorCheckBox = (CheckBox)monitorCp.ContentTemplate.FindName("DeleteMonitorCheckBox", monitorCp);
                    if (monitorCheckBox != null)
                    {
                        if (monitorCheckBox.IsChecked.Value)
                        {
                            monitorIdsToBeDeleted.Add((item as MonitorInfo).Id);
                        }
                    }
                }
            }

            // Further confirmations about the default monitor and monitors used in design contexts
            // happen inside DeleteMonitorInfoList.
            this.DeleteMonitorInfoList(monitorIdsToBeDeleted);
        }

        /// <summary>
        /// Delete monitor info list.
        /// </summary>
        /// <param name="monitorIdsToBeDeleted">
        /// The monitor ids to be deleted.
        /// </param>
        private async void DeleteMonitorInfoList(List<string> monitorIdsToBeDeleted)
        {
            Views.Utils.ShowApplicationWaitCursorUntilIdle();

            var monitorManagementModel = this.DataContext as MonitorManagementModel;

            // Check if the Default monitor ID is included
            string oldDefaultMonitorId = string.Empty;

            // Deleting the current default needs its own warning; on consent, the monitor with
            // DEFAULT_MONITOR_ID becomes the default before anything is deleted.
            if (monitorIdsToBeDeleted.Contains(monitorManagementModel.DefaultMonitorInfo.Id))
            {
                string affirmativeMessageTitle = Application.Current.Resources["RsWarningMessageTitle"] as string;
                string affirmativeMessageText = string.Format(
                    Application.Current.Resources["RsDeleteDefaultMonitorConfirmation"] as string,
                    monitorManagementModel.DefaultMonitorInfo.Id,
                    Constants.DEFAULT_MONITOR_ID);

                // Show confirmation dialog and do the removal if confirmed
                if (await DialogManager.ShowMessageAsync(this, affirmativeMessageTitle, affirmativeMessageText, MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings() { OwnerCanCloseWithDialog = false }) != MessageDialogResult.Affirmative)
                {
                    // Declining here aborts the whole deletion, including the monitors that were
                    // not the default.
                    return;
                }

                // Remembered so that the design-context check below does not ask a second time
                // about the monitor just warned about.
                oldDefaultMonitorId = monitorManagementModel.DefaultMonitorInfo.Id;

                // Set default monitor
                var monitorToBeDefault = monitorManagementModel.MonitorDB.FirstOrDefault(
                    info => info.Id.Equals(Constants.DEFAULT_MONITOR_ID, StringComparison.InvariantCultureIgnoreCase));
                // The replacement default is found by matching DEFAULT_MONITOR_ID ignoring case.
                monitorManagementModel.SetDefaultMonitorInfoCommand.Execute(monitorToBeDefault);
            }

            // Read after the possible switch, so the messages below name the default that will be
            // in effect after deletion.
            string newDefaultId = monitorManagementModel.DefaultMonitorInfo.Id;

            // Check if any monitor is used by existing Design contexts.
            foreach (string deleteId in monitorIdsToBeDeleted)
            {
                // Each id to delete is checked separately; e.g. deleting three monitors where two
                // appear in design contexts shows up to two warnings in turn.
                List<MonitorInDesignContext> monitorInDesignContextList = monitorManagementModel.GetListOfMonitorInDesignContext(deleteId);

                // Check if we got some DesignContexts and are not deleting
                // the previous default monitor.
                if ((oldDefaultMonitorId != deleteId) && (monitorInDesignContextList.Count > 0))
                {
                    string warningMessageTitle = Application.Current.Resources["RsWarningMessageTitle"] as string;
                    string warningMessageText = string.Format(
                        Application.Current.Resources["RsDeleteUsedMonitorConfirmation"] as string,
                        (string)deleteId,
                        (string)newDefaultId);

                    // Show confirmation dialog and do the removal if confirmed
                    if (await DialogManager.ShowMessageAsync(this, warningMessageTitle, warningMessageText, MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings() { OwnerCanCloseWithDialog = true }) != MessageDialogResult.Affirmative)
                    {
                        // Declining any one of these warnings cancels the delete, and no id in the
                        // list is removed.
                        return;
                    }
                }
            }

            // Reached only after every dialog above was accepted.
            monitorManagementModel.DeleteMonitorInfoListCommand.Execute(monitorIdsToBeDeleted);
        }
        
        /// <summary>
        /// The filter_ text box_ changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ManufacturerFilterTextBoxChanged(object sender, TextChangedEventArgs e)
        {
            // Model marks of the currently selected manufacturer are cleared first, because the
            // list is about to be replaced.
            if (this.ManufacturerListBox.SelectedItem != null)
            {
                var selectedItem = (KeyValuePair<string, int>)this.ManufacturerListBox.SelectedItem;
                this.UnselectAllModels(selectedItem.Key);
            }
            
            // All pending manufacturer marks are dropped as well, since they refer to rows of the
            // old list.
            this.ManufacturerToBeDeletedList.Clear();

            var view = CollectionViewSource.GetDefaultView((this.DataContext as MonitorManagementModel).MonitorDB);

            var tempManufacturerDB = new ObservableCollection<KeyValuePair<string, int>>();
            // Groups are read fresh from the grouped default view each time, so the counts follow
            // the current MonitorDB.
            foreach (CollectionViewGroup group in view.Groups)
            {
                tempManufacturerDB.Add(new KeyValuePair<string, int>(group.Name.ToString(), group.ItemCount));
            }

            // Keeps manufacturers whose name contains the filter text, ordinal and
            // case-insensitive; e.g. "bc" keeps "Abc" and drops "Xyz". An empty filter keeps all
            // of them, because IndexOf of an empty string returns 0.
            var filteredManufacturerDB = tempManufacturerDB.Where(manuFacturerInfo => (manuFacturerInfo.Key.IndexOf(this.ManufacturerFilterTextBox.Text, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            // A new collection is assigned rather than the old one being edited, so the bound list
            // box reloads through the property.
            this.ManufacturerDB = new ObservableCollection<KeyValuePair<string, int>>(filteredManufacturerDB);
        }

        /// <summary>
        /// The model filter_ text box text change handler.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ModelFilterTextBoxChanged(object sender, TextChangedEventArgs e)
        {
            // Typing in the model filter re-runs the filter and resets the selected-model count.
            this.RefreshMonitorModelList();
        }

        /// <summary>
        /// Refresh monitor model list.
        /// </summary>
        private void RefreshMonitorModelList()
        {
            // The resource must be a CollectionViewSource named MonitorModelsCvs in this window's
            // resources.
            var monitorModelsCvs = this.Resources["MonitorModelsCvs"] as CollectionViewSource;

            // CollectionViewSource.View is null, if the dataContext of the parent DataGrid is null
            if (monitorModelsCvs.View == null)
            {
                return;
            }

            // Refresh runs CvsMonitorDBModel_Filter again for every monitor.
            monitorModelsCvs.View.Refresh();

            // The count restarts at zero because re-filtering can change which rows are shown;
            // ticks on the rows are not recounted here.
            this.SelectedModelCount = 0;
        }

        /// <summary>
        /// The manufacturer check box_ changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ManufacturerCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            // The IsKeyboardFocused test below lets only user clicks through. IsChecked changes
            // made in code, such as the one in ModelCheckBox_Changed, return at once, so the
            // deletion list is not updated twice.
            var checkbox = sender as CheckBox;

            // We should not come here, when the selection is changed in code
            if (!checkbox.IsKeyboardFocused)
            {
                // Updated the text fields. Otherwise we see a mismatch between Summary label and Deletable text field
                return;
            }

            // The checkbox's DataContext is the (name, count) pair of its own row, which need not
            // be the selected row.
            var manufacturer = (KeyValuePair<string, int>)checkbox.DataContext;

            // Select this item in the list box, so the checkboxes can be checked for the monitor items
            if (this.ManufacturerListBox.SelectedItem == null)
            {
                // A row is selected here only when none is. If another manufacturer is selected,
                // Select/UnselectAllModels below return early because the name differs, and only
                // the deletion list changes.
                this.ManufacturerListBox.SelectedItem = manufacturer;
            }

            if (checkbox.IsChecked.Value)
            {
                // E.g. ticking "Abc" while it is selected adds "Abc" to the list and ticks all its
                // non-default models, and SelectedModelCount becomes the number of generated rows
                // that were ticked.
                this.ManufacturerToBeDeletedList.Add(manufacturer.Key);
                this.SelectAllModels(manufacturer.Key);
            }
            else
            {
                // Unticking removes the name and clears every model tick of that manufacturer,
                // setting the count to zero.
                this.ManufacturerToBeDeletedList.Remove(manufacturer.Key);
                this.UnselectAllModels(manufacturer.Key);
            }
        }

        /// <summary>
        /// The model check box_ changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ModelCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            // This is the same user-only guard as in ManufacturerCheckBox_Changed. SelectAllModels
            // and UnselectAllModels set model checkboxes in code and keep SelectedModelCount
            // themselves.
            var checkbox = sender as CheckBox;

            // We should not come here, when the selection is changed in code
            if (!checkbox.IsKeyboardFocused)
            {
                // Updated the text fields. Otherwise we see a mismatch between Summary label and Deletable text field
                return;
            }

            if (checkbox.IsChecked.Value)
            {
                // Ticked models of the selected manufacturer are counted one tick at a time.
                this.SelectedModelCount = this.SelectedModelCount + 1;

                // The cast assumes a manufacturer is selected, since the filter shows no model
                // rows otherwise.
                var manufacturerItem = (KeyValuePair<string, int>)this.ManufacturerListBox.SelectedItem;

                // If alll models are checked, than also check the manufacturer
                if (manufacturerItem.Value == this.SelectedModelCount)
                {
                    // E.g. for a manufacturer with Value 4, the fourth ticked model makes the
                    // count 4 and also ticks the manufacturer, adding its name once. That tick is
                    // made in code, so the focus guard keeps it from re-entering
                    // ManufacturerCheckBox_Changed.
                    var manufacturerCheckbox = this.GetManufacturerCheckbox(this.ManufacturerListBox.SelectedItem);
                    if (manufacturerCheckbox != null)
                    {
                        if (manufacturerCheckbox.IsChecked.Value == false)
                        {
                            manufacturerCheckbox.IsChecked = true;
                            this.ManufacturerToBeDeletedList.Add(manufacturerItem.Key);
                        }
                    }
                }
            }
            else
            {
                // Unticking any model means the manufacturer is no longer fully marked.
                this.SelectedModelCount = this.SelectedModelCount - 1;

                var manufacturerItem = (KeyValuePair<string, int>)this.ManufacturerListBox.SelectedItem;

                var manufacturerCheckbox = this.GetManufacturerCheckbox(this.ManufacturerListBox.SelectedItem);
                if (manufacturerCheckbox != null)
                {
                    if (manufacturerCheckbox.IsChecked.Value)
                    {
                        // The manufacturer tick and its list entry are removed together, so the
                        // two stay consistent.
                        manufacturerCheckbox.IsChecked = false;
                        this.ManufacturerToBeDeletedList.Remove(manufacturerItem.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Method to select all the model in the model listbox
        /// </summary>
        /// <param name="manufacturerName">Manufacturer name</param>
        private void SelectAllModels(string manufacturerName)
        {
            // Acts only on the selected manufacturer, because the model list box shows only that
            // manufacturer's models.
            if (this.ManufacturerListBox.SelectedItem == null)
            {
                return;
            }

            if (((KeyValuePair<string, int>)this.ManufacturerListBox.SelectedItem).Key != manufacturerName)
            {
                return;
            }
            
            // Select all the monitor infos
            this.SelectedModelCount = 0;

            // The count is rebuilt from zero and ends as the number of rows ticked in this loop.
            foreach (var item in this.MonitorListBox.Items)
            {                
                // The default monitor (id matched ignoring case) is never ticked; e.g. a
                // manufacturer with 5 generated rows, one of them the default, ends with a count
                // of 4.
                if ((item as MonitorInfo).Id.Equals(Constants.DEFAULT_MONITOR_ID, StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }
                // Rows without a generated container are skipped and not counted.
                ContentPresenter monitorCp = Views.Utils.FindVisualChild<ContentPresenter>((ListBoxItem)this.MonitorListBox.ItemContainerGenerator.ContainerFromItem(item));

                if (monitorCp != null)
                {
                    CheckBox monitorCheckBox = (CheckBox)monitorCp.ContentTemplate.FindName("DeleteMonitorCheckBox", monitorCp);
                    if (monitorCheckBox != null)
                    {
                        // The tick is set in code, so the keyboard-focus guard in
                        // ModelCheckBox_Changed ignores the resulting change event and the count
                        // is kept here instead.
                        monitorCheckBox.IsChecked = true;
                        this.SelectedModelCount = this.SelectedModelCount + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Method to unselect all the model in the model listbox
        /// </summary>
        /// <param name="manufacturerName">Manufacturer name</param>
        private void UnselectAllModels(string manufacturerName)
        {
            // This is the same guard as in SelectAllModels: only the selected manufacturer's
            // models are shown and can be cleared.
            if (this.ManufacturerListBox.SelectedItem == null)
            {
                return;
            }

            if (((KeyValuePair<string, int>)this.ManufacturerListBox.SelectedItem).Key != manufacturerName)
            {
                return;
            }

            // Unlike SelectAllModels, this loop also reaches the default monitor's row.
            foreach (var item in this.MonitorListBox.Items)
            {
                ContentPresenter monitorCp = Views.Utils.FindVisualChild<ContentPresenter>((ListBoxItem)this.MonitorListBox.ItemContainerGenerator.ContainerFromItem(item));

                if (monitorCp != null)
                {
                    CheckBox monitorCheckBox = (CheckBox)monitorCp.ContentTemplate.FindName("DeleteMonitorCheckBox", monitorCp);
                    if (monitorCheckBox != null)
                    {
                        monitorCheckBox.IsChecked = false;
                    }
                }
            }

            // Unselect all the monitor infos
            this.SelectedModelCount = 0;
        }

        /// <summary>
        /// The get manufacturer check box.
        /// </summary>
        /// <param name="manufacturerItem">
        /// The manufacturer item.
        /// </param>
        /// <returns>
        /// The <see cref="CheckBox"/>.
        /// </returns>
        private CheckBox GetManufacturerCheckbox(object manufacturerItem)
        {
            // Returns null when the row has no generated container, when no ContentPresenter is
            // found inside it, or when the template has no element by that name.
            var lbi = (ListBoxItem)this.ManufacturerListBox.ItemContainerGenerator.ContainerFromItem(manufacturerItem);
            if (lbi == null)
            {
                return null;
            }

            ContentPresenter cp = Views.Utils.FindVisualChild<ContentPresenter>(lbi);
            if (cp == null)
            {
                return null;
            }

            // Uses the element name exactly as the data template declares it.
            CheckBox checkbox = (CheckBox)cp.ContentTemplate.FindName("DeleteManufacturerChexBox", cp);
            return checkbox;
        }

        /// <summary>
        /// The get manufacturer text box.
        /// </summary>
        /// <param name="manufacturerItem">
        /// The manufacturer item.
        /// </param>
        /// <returns>
        /// The <see cref="TextBox"/>.
        /// </returns>
        private TextBox GetManufacturerTextBox(object manufacturerItem)
        {
            // Finds the rename text box in the given row's template through
            // GetManufacturerContentPresenter.
            ContentPresenter cp = this.GetManufacturerContentPresenter(manufacturerItem);
            TextBox textbox = (TextBox)cp.ContentTemplate.FindName("ManufacturerTextBox", cp);
            return textbox;
        }

        /// <summary>
        /// The get manufacturer content presenter.
        /// </summary>
        /// <param name="manufacturerItem">
        /// The manufacturer item.
        /// </param>
        /// <returns>
        /// The <see cref="ContentPresenter"/>.
        /// </returns>
        private ContentPresenter GetManufacturerContentPresenter(object manufacturerItem)
        {
            // Null when the item has no generated container.
            var lbi = (ListBoxItem)this.ManufacturerListBox.ItemContainerGenerator.ContainerFromItem(manufacturerItem);
            if (lbi == null)
            {
                return null;
            }

            return Views.Utils.FindVisualChild<ContentPresenter>(lbi);
        }

        /// <summary>
        /// The manufacturer text block_ mouse down.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ManufacturerTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click enters rename mode, and marking the event handled stops it from
            // routing further up.
            if (e.ClickCount == 2)
            {
                this.ToggleManufacturerTextField(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The toggle manufacturer text field.
        /// </summary>
        /// <param name="showTextBox">
        /// The show text box.
        /// </param>
        private void ToggleManufacturerTextField(bool showTextBox)
        {
            // Always works on the selected manufacturer's row, whichever row raised the event.
            ContentPresenter cp = this.GetManufacturerContentPresenter(this.ManufacturerListBox.SelectedItem);

            if (cp == null)
            {
                return;
            }

            DataTemplate manufacturerDataTemplate = cp.ContentTemplate;
            var textblock = (TextBlock)manufacturerDataTemplate.FindName("ManufacturerTextBlock", cp);
            var textbox = (TextBox)manufacturerDataTemplate.FindName("ManufacturerTextBox", cp);
            // A template without both named elements leaves the row unchanged.
            if (textblock == null || textbox == null)
            {
                return;
            }

            if (showTextBox)
            {
                // Hidden rather than Collapsed keeps the row's layout size while the two elements
                // swap.
                textblock.Visibility = Visibility.Hidden;
                // Giving the box keyboard focus next raises ManufacturerTextBox_GotFocus, which
                // loads the current name and selects it.
                textbox.Visibility = Visibility.Visible;

                // Lost focus events occurs before Manufacturer Index is set. So post new value, when focus is gotten first time.
                Keyboard.Focus(textbox);
            }
            else
            {
                // Switching back only swaps visibility and does not save the text.
                textblock.Visibility = Visibility.Visible;
                textbox.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The manufacturer text box_ lost focus.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ManufacturerTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus is the commit point: the text block returns first, then the typed name
            // is applied.
            this.ToggleManufacturerTextField(false);
            this.RenameManufacturer();
        }

        /// <summary>
        /// The manufacturer text box_ key down.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ManufacturerTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return only switches back to the text block; RenameManufacturer is not called from
            // this handler.
            if (e.Key == Key.Return)
            {
                this.ToggleManufacturerTextField(false);
            }
        }

        /// <summary>
        /// The rename manufacturer.
        /// </summary>
        private async void RenameManufacturer()
        {
            var manufacturerTextBox = this.GetManufacturerTextBox(this.ManufacturerListBox.SelectedItem);
            // A text box with validation errors is not renamed, and the old name stays.
            if (manufacturerTextBox == null || Validation.GetHasError(manufacturerTextBox))
            {
                return;
            }
            
            string oldManufacturerName = ((KeyValuePair<string, int>)this.ManufacturerListBox.SelectedItem).Key;
            string newManufacturerName = manufacturerTextBox.Text;

            // An unchanged name, compared with exact case, does nothing.
            if (oldManufacturerName.Equals(newManufacturerName))
            {
                return;
            }

            var model = this.DataContext as MonitorManagementModel;

            // A change in letter case only, e.g. "abc" to "ABC", skips the duplicate check and is
            // renamed directly.
            if (oldManufacturerName.Equals(newManufacturerName, StringComparison.InvariantCultureIgnoreCase))
            {
                // Only the case has been changed
                model.RenameMonitorManufacturerCommand.Execute(
                    new KeyValuePair<string, string>(oldManufacturerName, newManufacturerName));

                return;
            }

            // MonitorManufacturerDB is copied to a list and searched with exact, case-sensitive
            // comparison; a match shows an error and keeps the old name.
            if (model.MonitorManufacturerDB.ToList().Contains(newManufacturerName))
            {
                // If trying to rename to an existing manufacturer name, give error message, and reject new manufacturer name.
                string errorTitle = Application.Current.Resources["RsErrorMessageTitle"] as string;
                string errorMessage = string.Format(Application.Current.Resources["RsManufaturerAlreadyExistsErrorMessage"] as string, newManufacturerName);
                await DialogManager.ShowMessageAsync(this, errorTitle, errorMessage, MessageDialogStyle.Affirmative);
                return;
            }

            Views.Utils.ShowApplicationWaitCursorUntilIdle();

            // The old and new names are passed as a pair to the model's rename command.
            model.RenameMonitorManufacturerCommand.Execute(
                            new KeyValuePair<string, string>(oldManufacturerName, newManufacturerName));
        }
        
        /// <summary>
        /// The manufacturer text box_ got focus.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ManufacturerTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The cast assumes a manufacturer is selected, since the edit box is only shown for
            // the selected row.
            var selectedItem = (KeyValuePair<string, int>)this.ManufacturerListBox.SelectedItem;

            ContentPresenter cp = this.GetManufacturerContentPresenter(this.ManufacturerListBox.SelectedItem);
            if (cp == null)
            {
                return;
            }

            DataTemplate manufacturerDataTemplate = cp.ContentTemplate;
            var textblock = (TextBlock)manufacturerDataTemplate.FindName("ManufacturerTextBlock", cp);
            var textbox = (TextBox)manufacturerDataTemplate.FindName("ManufacturerTextBox", cp);
            if (textblock == null || textbox == null)
            {
                return;
            }

            // Resets the box to the stored name, so text left from an earlier edit is replaced
            // before editing starts; all the text is then selected so typing overwrites it.
            if (!textbox.Text.Equals(selectedItem.Key))
            {
                textbox.Text = selectedItem.Key;
            }

            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// The manufacturer rename context menu_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void RenameManufacturerContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // This is the same way into rename mode as a double click on the name.
            this.ToggleManufacturerTextField(true);
        }

        /// <summary>
        /// The manufacturer delete context menu_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private async void DeleteManufacturerContextMenu_Click(object sender, RoutedEventArgs e)
        {
            if (this.ManufacturerListBox.SelectedItem == null)
            {
                return;
            }

            // Prepare title and message text for showing dialog
            string messageTitle = Application.Current.Resources["RsConfirmationTitle"] as string;
            string messageText = Application.Current.Resources["RsDeleteMonitorManufacturerConfirmation"] as string;

            // Show confirmation dialog and do the removal if confirmed
            if (await DialogManager.ShowMessageAsync(this, messageTitle, messageText, MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings() { OwnerCanCloseWithDialog = true }) != MessageDialogResult.Affirmative)
            {
                return;
            }

            List<string> monitorIdsToBeDeleted = new List<string>();

            // Collects every monitor in the model list box, which holds only the selected
            // manufacturer's monitors that pass the model filter text.
            foreach (var item in this.MonitorListBox.Items)
            {
                var monitorItem = item as MonitorInfo;
                monitorIdsToBeDeleted.Add(monitorItem.Id);
            }

            // DeleteMonitorInfoList then asks about the default monitor and about monitors used in
            // design contexts.
            this.DeleteMonitorInfoList(monitorIdsToBeDeleted);
        }

        /// <summary>
        /// Numeric box preview key down event handler.
        /// </summary>
        /// <param name="sender">
        /// Sending object.
        /// </param>
        /// <param name="e">
        /// Event argument.
        /// </param>
        private void NumericBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shared by the IntBox and DoubleBox inputs; any other sender is ignored. The modifier
            // flags are static fields, so every instance of this window shares them.
            if ((!(sender is IntBox)) && (!(sender is DoubleBox)))
            {
                return;
            }

            // Ctrl and Shift are re-read from the current keyboard state on each key, while Alt is
            // only set and cleared by the Alt key events.
            isCtrlKeyDown = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            isShiftKeyDown = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

            // For the modifier keys themselves, Ctrl and Shift pass through to the box and Alt is
            // swallowed.
            if ((e.Key == Key.LeftCtrl) || (e.Key == Key.RightCtrl))
            {
                isCtrlKeyDown = true;
                e.Handled = false;
                return;
            }

            if ((e.Key == Key.LeftAlt) || (e.Key == Key.RightAlt))
            {
                isAltKeyDown = true;
                e.Handled = true;
                return;
            }

            if ((e.Key == Key.LeftShift) || (e.Key == Key.RightShift))
            {
                isShiftKeyDown = true;
                e.Handled = false;
                return;
            }

            // With Ctrl held, only select all, copy, paste and cut pass, and pasted text is then
            // checked by NumericBox_Pasting. Other Ctrl combinations fall through to the checks
            // below.
            if (isCtrlKeyDown)
            {
                if ((e.Key == Key.A) || (e.Key == Key.C) || (e.Key == Key.V) || (e.Key == Key.X))
                {
                    e.Handled = false;
                    return;
                }
            }

            // With Alt or Shift held, only Shift with Left, Right, Home or End passes; everything
            // else is blocked, e.g. Shift+5 never reaches the box.
            if (isAltKeyDown || isShiftKeyDown)
            {
                if (isShiftKeyDown)
                {
                    if ((e.Key == Key.Left) || (e.Key == Key.Right) || (e.Key == Key.Home) || (e.Key == Key.End))
                    {
                        e.Handled = false;
                        return;
                    }
                }

                e.Handled = true;
                return;
            }

            // Plain keys are left to the shared helpers, chosen by box type.
            if (sender is IntBox)
            {
                EventHandlerHelper.GenericIntBox_PreviewKeyDown(sender, e);
            }
            else if (sender is DoubleBox)
            {
                EventHandlerHelper.GenericDoubleBox_PreviewKeyDown(sender, e);
            }
        }

        /// <summary>
        /// Numeric box preview key up event handler.
        /// </summary>
        /// <param name="sender">
        /// Sending object.
        /// </param>
        /// <param name="e">
        /// Event argument.
        /// </param>
        private void NumericBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Releasing a modifier clears its flag, so the next key press is judged without it.
            if ((e.Key == Key.LeftCtrl) || (e.Key == Key.RightCtrl) || (e.Key == Key.RightAlt))
            {
                isCtrlKeyDown = false;
            }

            if ((e.Key == Key.LeftAlt) || (e.Key == Key.RightAlt))
            {
                isAltKeyDown = false;
            }

            if ((e.Key == Key.LeftShift) || (e.Key == Key.RightShift))
            {
                isShiftKeyDown = false;
            }
        }

        /// <summary>
        /// Numeric box pasting event handler.
        /// </summary>
        /// <param name="sender">
        /// Sending object.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void NumericBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data can be pasted, and the helper checks it against
            // StringFormat.NineCharsFloatString; any other data format cancels the paste.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                EventHandlerHelper.GenericNumberBox_Pasting(sender, e, StringFormat.NineCharsFloatString);
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// The monitor text block_ mouse down.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void MonitorTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking a model name takes the same path as pressing the edit button, so the
            // default-monitor check in EditOrCloneMonitorButton_Click applies.
            if (e.ClickCount == 2)
            {
                this.EditMonitorInfoButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }

        /// <summary>
        /// The edit monitor context menu_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void EditMonitorContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // Raising Click on the edit button reuses EditOrCloneMonitorButton_Click, which
            // compares the button's name to pick the edit header.
            this.EditMonitorInfoButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        /// <summary>
        /// The clone monitor context menu_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void CloneMonitorContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // Raising Click on the clone button reuses EditOrCloneMonitorButton_Click, which picks
            // the clone header, so saving adds a new monitor.
            this.CloneMonitorInfoButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        /// <summary>
        /// The delete monitor context menu_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private async void DeleteMonitorContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // Deletes only the selected model, regardless of the ticked checkboxes and
            // SelectedModelCount.
            var selectedModel = this.MonitorListBox.SelectedItem as MonitorInfo;
            if (selectedModel == null)
            {
                return;
            }

            // Prepare title and message text for showing dialog
            string messageTitle = Application.Current.Resources["RsConfirmationTitle"] as string;
            string messageText = Application.Current.Resources["RsDeleteMonitorModelsConfirmation"] as string;

            // Show confirmation dialog and do the removal if confirmed
            if (await DialogManager.ShowMessageAsync(this, messageTitle, messageText, MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings() { OwnerCanCloseWithDialog = true }) != MessageDialogResult.Affirmative)
            {
                return;
            }

            var monitorIdsToBeDeleted = new List<string>();
            monitorIdsToBeDeleted.Add(selectedModel.Id);
            this.DeleteMonitorInfoList(monitorIdsToBeDeleted);
        }

        /// <summary>
        /// Preview mouse wheel event handler.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event scrolls one line whatever the delta size; e.g. deltas of 120 and
            // 360 both move one line up.
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (e.Delta > 0)
            {
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
            }

            // Marking the event handled stops the ScrollViewer's own wheel handling, so the move
            // happens only once.
            e.Handled = true;
        }
    }
}
