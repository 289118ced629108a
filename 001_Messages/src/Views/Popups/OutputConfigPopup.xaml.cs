/*
 * Shows a modal choice of output timing with a message and an apply-to-all box, and leaves the
 * outcome in public properties for the caller to read after the window closes. The timing list and
 * message passed to the constructor are held until the controls load. At that point the combo box
 * gets the list run through the language converter, the label gets the message, and the window
 * preselects an entry. Selection changes feed SelectedOutputTiming, OK closes only once it is set,
 * and Cancel sets HasCanceled.
 */
using RaldaZa.Converters;
using RaldaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// Interaction logic for OutputConfigPopup.xaml
    /// </summary>
    public partial class OutputConfigPopup : Window
    {
        private List<string> outputDetailTimings;
        private LanguageResourceConverter languageResourceConverter;
        public string SelectedOutputTiming { get; set; }
        public bool IsApplicableForAll { get; set; } 
        public bool HasCanceled { get; set; } 
        private string dialogMessage { get; set; }

        public OutputConfigPopup(List<string> outputDetailTimings, string dialogMessage)
        {
            InitializeComponent();

            // Both flags start false, and closing the window any way other than Cancel leaves
            // HasCanceled false.
            this.IsApplicableForAll = false;
            this.HasCanceled = false;
            this.outputDetailTimings = outputDetailTimings;
            this.dialogMessage = dialogMessage;
            this.languageResourceConverter = new LanguageResourceConverter();
        }

        private void OutputTimingComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            OutputTimingComboBox.ItemsSource = (List<string>)languageResourceConverter.Convert(outputDetailTimings, null, null, null);
        }

        private void LabelOutputConfig_Loaded(object sender, RoutedEventArgs e)
        {
            txtOutputTiming.Text = dialogMessage;
        }

        private void OutputTimingComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            SelectedOutputTiming = comboBox.SelectedItem.ToString();
        }

        private void ApplyForAllCheckBoxChanged(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            // An indeterminate (null) check state counts as checked.
            IsApplicableForAll = checkBox.IsChecked ?? true;
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // When the converted value matches one of the items, setting SelectedItem raises
            // SelectionChanged, which fills SelectedOutputTiming, so OK works without the user
            // touching the list.
            OutputTimingComboBox.SelectedItem = (string)languageResourceConverter.ConvertBack(outputDetailTimings.First(), null, null, null);
        }

        private void ButtonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            HasCanceled = true;
            Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected OK does nothing and the window stays open.
            if (SelectedOutputTiming != null)
            {
                Close();
            }
        }
    }
}
