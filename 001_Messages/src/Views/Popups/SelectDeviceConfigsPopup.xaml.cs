/*
 * Shows a modal list of device configuration names for multi-selection, with a message, a
 * select-all box and no system menu in the title bar. The names and message from the constructor
 * are bound or shown when the controls load. Each selection change copies the selected names into
 * SelectedDeviceConfigsNames and sets IsDeviceConfigSelected to whether any are selected. OK just
 * closes the window, and the caller reads the selection afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// Interaction logic for SelectDeviceConfigsPopup.xaml
    /// </summary>
    public partial class SelectDeviceConfigsPopup : Window
    {
        /// <summary>
        /// Stays null until the list's selection first changes.
        /// </summary>
        public List<string> SelectedDeviceConfigsNames;
        /// <summary>
        /// These are the Win32 index of the window style and the system-menu style bit; clearing
        /// the bit removes the caption's system menu and close button.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000; 

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public static readonly DependencyProperty isDeviceConfigSelectedProperty = DependencyProperty.Register(
            nameof(IsDeviceConfigSelected),
            typeof(bool),
            typeof(SelectDeviceConfigsPopup),
            new PropertyMetadata(false)
        );

        public static readonly DependencyProperty DeviceConfigsProperty = DependencyProperty.Register(
        nameof(DeviceConfigsNames),
        typeof(List<string>),
           typeof(SelectDeviceConfigsPopup),
        new PropertyMetadata(new List<string>())
);
        public List<string> DeviceConfigsNames
        {
            get => (List<string>)GetValue(DeviceConfigsProperty);
            set => SetValue(DeviceConfigsProperty, value);
        }

        private bool areAllDeviceConfigsSelected
        {
            get;
            set;
        }

        private string dialogMessage { get; set; }
        public bool IsDeviceConfigSelected
        {
            get => (bool)GetValue(isDeviceConfigSelectedProperty);
            set => SetValue(isDeviceConfigSelectedProperty, value);
        }

        public SelectDeviceConfigsPopup(List<string> DeviceConfigsNames, string dialogMessage)
        {
            InitializeComponent();
            this.Loaded += ToolWindow_Loaded;
            this.areAllDeviceConfigsSelected = false;
            // Overrides the false default from the property metadata until the first selection
            // change recomputes it.
            IsDeviceConfigSelected = true;
            this.DeviceConfigsNames = DeviceConfigsNames;
            this.dialogMessage = dialogMessage;
        }

        private void ToolWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window handle exists only once the window is shown, so the style change waits
            // for Loaded.
            var hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }
        private void LabelSelectDeviceConfigs_Loaded(object sender, RoutedEventArgs e)
        {
            txtSelectedDeviceConfigs.Text = dialogMessage;
        }

        /// <summary>
        /// Check event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAllCheckBoxChanged(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            // A null check state counts as checked; SelectAll and UnselectAll raise
            // SelectionChanged, which refreshes the selected names and the flag.
            this.areAllDeviceConfigsSelected = checkBox.IsChecked ?? true;

            if (this.areAllDeviceConfigsSelected)
            {
                DeviceConfigsListBox.SelectAll();
            }
            else
            {
                DeviceConfigsListBox.UnselectAll();
            }

        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DeviceConfigsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the whole list from the current selection on each change rather than
            // tracking added and removed items.
            this.SelectedDeviceConfigsNames = DeviceConfigsListBox.SelectedItems.Cast<string>().ToList();
            this.IsDeviceConfigSelected = this.SelectedDeviceConfigsNames.Count > 0;
        }

        private void SaveChoice_Checked(object sender, RoutedEventArgs e)
        {
        }
    }
}
