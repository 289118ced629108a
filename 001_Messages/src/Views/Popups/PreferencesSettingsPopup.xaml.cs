/*
 * Code-behind of the preferences window, working on the MainViewModel found in its DataContext.
 * While the user edits, selection and text changes run the view model's Preview commands. Ok runs
 * the Set commands in turn and closes the window; Cancel reloads the saved preferences through
 * GetLatestPreferenceSettings and closes it. When the DataContext is not a MainViewModel, every
 * handler skips the view model, and only Ok and Cancel still close the window.
 */
using System.Windows;
using System.Windows.Controls;
using RaldaZa.ViewModel;

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// The user's preferences: the MainViewModel previews them while they are edited and sets them on Ok.
    /// </summary>
    public partial class PreferencesSettingsPopup : Window
    {
        public PreferencesSettingsPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the DataContext is missing or of another type; the ?. calls below then do
        /// nothing.
        /// </summary>
        private MainViewModel ViewModel => this.DataContext as MainViewModel;

        private void UnitComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ViewModel?.PreviewPhysicalViewUnitMeasurementCommand.Execute(null);
        }

        private void MonitorManufacturerComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the user's choice: the binding also selects the manufacturer of the previewed model
            if (!((ComboBox)sender).IsDropDownOpen)
            {
                return;
            }

            // The event args go to the command as its parameter, unlike the unit preview, which
            // passes null.
            this.ViewModel?.PreviewDefaultMonitorManufacturerCommand.Execute(e);
        }

        private void MonitorModelComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ViewModel?.PreviewDefaultMonitorModelCommand.Execute(e);
        }

        private void DesignNamePrefixTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ViewModel?.PreviewDefaultDesignNamePrefixCommand.Execute(e);
        }

        private void DeviceNamePrefixTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ViewModel?.PreviewDefaultDeviceNamePrefixCommand.Execute(e);
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.ViewModel;
            if (vm != null)
            {
                // Every Set command gets null as its parameter.
                vm.SetPhysicalViewUnitMeasurementCommand.Execute(null);
                vm.SetDefaultPhysicalViewWidthCommand.Execute(null);
                vm.SetDefaultPhysicalViewHeightCommand.Execute(null);
                vm.SetDefaultMonitorInfoCommand.Execute(null);
                vm.SetDefaultDesignNamePrefixCommand.Execute(null);
                vm.SetDefaultDeviceNamePrefixCommand.Execute(null);
                vm.SetDefaultExpanderStateCommand.Execute(null);
                vm.SetDefaultViewPerspectiveCommand.Execute(null);
                vm.SetSnappingOnWallElementsEnabledCommand.Execute(null);
                vm.SetLeftPanelOverCanvasValueCommand.Execute(null);
            }

            // Close runs whether or not a view model was found.
            this.Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Back to the saved preferences
            this.ViewModel?.GetLatestPreferenceSettings();
            this.Close();
        }
    }
}
