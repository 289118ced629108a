/*
 * A WPF user control that shows one device entry with an inline rename box, a delete command, a
 * live-mode marker and two alternate borders for collapsed and expanded layouts. A double-click on
 * the name label or the rename menu item swaps the label for a text box. Losing focus, or the
 * mouse leaving the control while the box is shown, commits the edit through RenameDevice.
 * RenameDevice finds the view model on the nearest DeviceListPanel ancestor. Deletion is sent as a
 * DeleteDeviceMessage, and changes to the two dependency properties refresh the marker and the
 * borders.
 */
using GalaSoft.MvvmLight.Messaging;
using RaldaZa.Messages;
using RaldaZa.ViewModel;
using RaldaZa.Views.Components;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RaldaZa.Views.Controls
{
    public partial class DeviceControl : UserControl
    {
        #region Dependency properties
        /// <summary>
        /// Defaults to false, and only a change of value runs OnLiveModePropertyChanged, so the
        /// marker keeps its markup visibility until LiveMode is first set.
        /// </summary>
        public static readonly DependencyProperty LiveModeProperty = DependencyProperty.Register("LiveMode", typeof(bool), typeof(DeviceControl), new PropertyMetadata(false, new PropertyChangedCallback(OnLiveModePropertyChanged)));
        /// <summary>
        /// Defaults to true, so the collapsed border shows first, and each change reapplies both
        /// border visibilities.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(DeviceControl), new PropertyMetadata(true, new PropertyChangedCallback(OnIsCollapsedPropertyChanged)));
        #endregion

        #region Public Properties
        public bool LiveMode
        {
            get => (bool)GetValue(LiveModeProperty);
            set => SetValue(LiveModeProperty, value);
        }

        public bool IsCollapsed
        {
            get => (bool)GetValue(IsCollapsedProperty);
            set => SetValue(IsCollapsedProperty, value);
        }
        #endregion

        #region Constructor, Destructor

        public DeviceControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// When showing, the box is filled from the label only if it is empty, so text left from an
        /// earlier edit is kept, and keyboard focus goes to the box, which fires the select-all
        /// handler.
        /// </summary>
        public void ToggleNameTextField(bool show)
        {
            if (show)
            {
                if (string.IsNullOrEmpty(DeviceNameText.Text))
                {
                    DeviceNameText.Text = DeviceName.Text;
                }

                // Hidden rather than Collapsed keeps the label's layout space, so the row does not
                // resize while the box covers it.
                DeviceName.Visibility = Visibility.Hidden;
                DeviceName.Foreground = Brushes.Transparent;
                DeviceNameText.Visibility = Visibility.Visible;

                Keyboard.Focus(DeviceNameText);
            }
            else
            {
                DeviceName.Visibility = Visibility.Visible;
                DeviceName.Foreground = (SolidColorBrush)System.Windows.Application.Current.Resources["WhiteColorBrush"];
                // Collapsed removes the box from layout again, which is the state
                // MainControlGrid_MouseLeave checks before committing.
                DeviceNameText.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Hide the text box upon the lost of focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceNameText_LostFocus(object sender, RoutedEventArgs e)
        {
            // The box is hidden before the rename, and RenameDevice still compares the label text
            // with the box text to skip unchanged names.
            ToggleNameTextField(false);
            RenameDevice();
        }

        private void DeviceName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A single click does nothing here, and marking the double-click handled stops it from
            // routing further.
            if (e.ClickCount == 2)
            {
                ToggleNameTextField(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Confirm changes by hitting the `Enter` key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceNameText_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter only hides the box, and the commit itself is left to the LostFocus and
            // MouseLeave handlers.
            if (e.Key == Key.Return)
            {
                ToggleNameTextField(false);
            }
        }

        private void RenameDeviceContextMenu_Click(object sender, RoutedEventArgs e)
        {
            ToggleNameTextField(true);
        }

        private void DeleteDeviceContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // The deletion is not done here, because the bound item's Id is broadcast on the
            // default messenger to whichever recipient is registered for DeleteDeviceMessage.
            var item = DataContext as DeviceLookupItem;            
            Messenger.Default.Send(new DeleteDeviceMessage(item.Id));
        }

        private void DeviceNameText_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// For example, with isLive true and an item that is not selected, the marker is Hidden; if
        /// DataContext is not a DeviceLookupItem, the visibility is left unchanged.
        /// </summary>
        public void SetLiveMode(bool isLive)
        {
            var lookupItem = DataContext as DeviceLookupItem;
            if (lookupItem == null)
            {
                return;
            }

            if (isLive && lookupItem.IsSelected)
            {
                tbLiveModeCircle.Visibility = Visibility.Visible;
            }
            else
            {
                tbLiveModeCircle.Visibility = Visibility.Hidden;
            }
        }

        private static void OnLiveModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var deviceControl = d as DeviceControl;
            if (deviceControl != null)
            {
                var isLive = e.NewValue;
                deviceControl.SetLiveMode((bool)isLive);
            }
        }

        private static void OnIsCollapsedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var deviceControl = d as DeviceControl;
            if (deviceControl != null)
            {
                // The Loaded handlers are reused with null arguments because they read only
                // IsCollapsed.
                deviceControl.CollapsedBorder_Loaded(deviceControl, null);
                deviceControl.ExpandedBorder_Loaded(deviceControl, null);
            }
        }

        private void CollapsedBorder_Loaded(object sender, RoutedEventArgs e)
        {
            // For example, with IsCollapsed true, CollapsedBorder is Visible and ExpandedBorder is
            // Collapsed, so exactly one border shows.
            CollapsedBorder.Visibility = IsCollapsed ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ExpandedBorder_Loaded(object sender, RoutedEventArgs e)
        {
            ExpandedBorder.Visibility = IsCollapsed ? Visibility.Collapsed : Visibility.Visible;
        }

        private void MainControlGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // The mouse leaving commits only while the rename box is shown, and the box stays open
            // afterwards.
            if (DeviceNameText.Visibility != Visibility.Visible)
            {
                return;
            }

            RenameDevice();
        }

        private void RenameDevice()
        {
            // The name is sent only when the text box has no binding validation error, differs
            // from the label, and a DeviceListModel view model and a DeviceLookupItem are both
            // found; otherwise the edit is dropped without notice.
            if (!Validation.GetHasError(DeviceNameText))
            {
                var prevName = DeviceName.Text;
                var newName = DeviceNameText.Text;
                if (prevName == newName)
                {
                    return;
                }

                var parent = Utils.FindVisualParent<DeviceListPanel>(this);                
                if (parent == null)
                {
                    return;
                }

                var vm = parent.DataContext as DeviceListModel;
                var item = DataContext as DeviceLookupItem;
                if (vm == null || item == null)
                {
                    return;
                }

                vm.RenameDevice(item.Id, newName);
            }
        } 

        #endregion
    }
}
