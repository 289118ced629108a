/*
 * Code-behind that turns the panel's selection events into commands on the OutputSettingsModel
 * held in DataContext, and carries one scroll position across output config controls as they load
 * and unload.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using RaldaZa.ViewModel;

namespace RaldaZa.Views.Components.DeviceConfigComponents
{
    /// <summary>
    /// Interaction logic for OutputSettingsPanel.xaml
    /// </summary>
    public partial class OutputSettingsPanel : UserControl
    {
        public OutputSettingsPanel()
        {
            InitializeComponent();
        }



        private void LayoutTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = this.LayoutTypeComboBox;

            // Changes made while the drop-down is closed, such as ones set from code, are ignored,
            // so only user picks reach the command.
            if (!comboBox.IsDropDownOpen)
            { return; }

            if (!(this.DataContext is OutputSettingsModel model))
            { return; }

            SelraVio.OutputLayout layout;
            // If the tag is missing or not a layout name, layout keeps the enum's default value,
            // and that value still goes to CanExecute.
            Enum.TryParse((comboBox.SelectedItem as ComboBoxItem).Tag as string, out layout);

            if (model.SelectMonitorArrangementCommand.CanExecute(layout))
            {
                model.SelectMonitorArrangementCommand.Execute(layout);
            }
        }

        private void OutputsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The lists inside the tabs raise SelectionChanged too
            if (e.OriginalSource != sender || !(this.DataContext is OutputSettingsModel model))
            { return; }

            int selectedIndex = ((TabControl)sender).SelectedIndex;
            // Skips the output the model already has selected; the index goes as text, so the
            // second tab sends "1".
            if (selectedIndex >= 0 && selectedIndex != model.SelectedOutput)
            {
                model.OutputTabChangedCommand.Execute(selectedIndex.ToString());
            }
        }

        /// <summary>
        /// Unloaded saves the leaving control's offset and Loaded applies it, so the next control
        /// opens at that position.
        /// </summary>
        private double sharedOutputConfigsScrollViewerVerticalOffset = 0.0;
        private void OutputConfigControl_Loaded(object sender, RoutedEventArgs e)
        {
            Controls.OutputConfigControl outputConfigControl = sender as Controls.OutputConfigControl;

            if (outputConfigControl == null)
            { return; }

            outputConfigControl.MainScrollViewer.ScrollToVerticalOffset(this.sharedOutputConfigsScrollViewerVerticalOffset);
        }

        private void OutputConfigControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Controls.OutputConfigControl outputConfigControl = sender as Controls.OutputConfigControl;

            if (outputConfigControl == null)
            { return; }

            this.sharedOutputConfigsScrollViewerVerticalOffset = outputConfigControl.MainScrollViewer.VerticalOffset;
        }
    }
}
