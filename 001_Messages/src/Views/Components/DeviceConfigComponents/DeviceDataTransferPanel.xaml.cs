/*
 * Code-behind for a WPF panel that lists devices, hands selection and context-menu actions to a
 * DeviceDataTransferModel taken from DataContext, and keeps a virtual-to-physical device
 * association view in step. Three messenger subscriptions made in the constructor refresh list
 * scrolling, upload/download button enablement and the selection-count dependency properties. A
 * selection change recomputes those counts first, then passes a single selected device's serial
 * number to the view model. The association rows are read back from their generated TextBlocks and
 * ComboBoxes into an Id-to-name map, which is sent to the view model after a combo box change or
 * an up/down move.
 */
#pragma warning disable SA1310

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using RaldaZa.ViewModel;
using RaldaZa.ViewModel.Messages.DeviceDataTransfer;
using SelraVio;

namespace RaldaZa.Views.Components.DeviceConfigComponents
{
    /// <summary>
    /// Interaction logic for DeviceDataTransferPanel.xaml.
    /// </summary>
    public partial class DeviceDataTransferPanel : UserControl
    {
        /// <summary>
        /// Holds the number of devices in the view model's ObservableDevicesInfo and is written
        /// only by UpdatePhysicalDeviceSelectionInfo; the three properties start at 0, 0 and false.
        /// </summary>
        public static readonly DependencyProperty PhysicalDeviceCountProperty = DependencyProperty.Register("PhysicalDeviceCount", typeof(int), typeof(DeviceDataTransferPanel), new PropertyMetadata(0));
        public static readonly DependencyProperty SelectedPhysicalDeviceCountProperty = DependencyProperty.Register("SelectedPhysicalDeviceCount", typeof(int), typeof(DeviceDataTransferPanel), new PropertyMetadata(0));
        public static readonly DependencyProperty IsMultipleDevicesSelectionProperty = DependencyProperty.Register("IsMultipleDevicesSelection", typeof(bool), typeof(DeviceDataTransferPanel), new PropertyMetadata(false));

        public int PhysicalDeviceCount
        {
            get { return (int)GetValue(PhysicalDeviceCountProperty); }
            set { SetValue(PhysicalDeviceCountProperty, value); }
        }

        public int SelectedPhysicalDeviceCount
        {
            get { return (int)GetValue(SelectedPhysicalDeviceCountProperty); }
            set { SetValue(SelectedPhysicalDeviceCountProperty, value); }
        }

        public bool IsMultipleDevicesSelection
        {
            get { return (bool)GetValue(IsMultipleDevicesSelectionProperty); }
            set { SetValue(IsMultipleDevicesSelectionProperty, value); }
        }

        public DeviceDataTransferPanel()
        {
            this.InitializeComponent();
            // Messenger.Default delivers these by message type to this instance; only the
            // reachable-state handler marshals onto the UI thread, while the other two touch
            // controls directly.
            Messenger.Default.Register<SelectedDeviceInfoUpdatingMessage>(this, this.SelectedDeviceInfoUpdating);
            Messenger.Default.Register<UpdateDeviceReachableStateMessage>(this, this.UpdateUploadDownloadButtonsState);
            Messenger.Default.Register<UpdatePhysicalDeviceCountsMessage>(this, this.UpdatePhysicalDeviceSelectionInfo);
        }

        /// <summary>
        /// The message content is ignored; the list is simply scrolled so its current selection is
        /// visible.
        /// </summary>
        private void SelectedDeviceInfoUpdating(SelectedDeviceInfoUpdatingMessage message)
        {
            this.DevicesInfoListBox.ScrollIntoView(this.DevicesInfoListBox.SelectedItem);
        }

        private void UpdateUploadDownloadButtonsState(UpdateDeviceReachableStateMessage message)
        {
            // Invoke runs the update synchronously on the UI thread at Loaded priority, so the
            // message may arrive from another thread, and the call returns only after the buttons
            // are set.
            this.Dispatcher.Invoke(
                () =>
                {
                    DeviceDataTransferModel viewModel = this.DataContext as DeviceDataTransferModel;
                    if (viewModel == null)
                    {
                        return;
                    }

                    // In MultiViews mode only UploadButton follows reachability; in any other mode
                    // both single-view upload and download buttons do, and each is written only
                    // when its state differs.
                    if (viewModel.DesignMode == DesignMode.MultiViews)
                    {
                        if (this.UploadButton.IsEnabled != message.IsDeviceReachable)
                        {
                            this.UploadButton.IsEnabled = message.IsDeviceReachable;
                        }
                    }
                    else
                    {
                        if (this.SingleViewUploadButton.IsEnabled != message.IsDeviceReachable)
                        {
                            this.SingleViewUploadButton.IsEnabled = message.IsDeviceReachable;
                        }

                        if (this.SingleViewDownloadButton.IsEnabled != message.IsDeviceReachable)
                        {
                            this.SingleViewDownloadButton.IsEnabled = message.IsDeviceReachable;
                        }
                    }
                }, 
                System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// The message is not read, which lets SelectedDeviceInfo_Changed call this with null.
        /// Example: 3 of 5 devices selected gives SelectedPhysicalDeviceCount 3,
        /// PhysicalDeviceCount 5 and IsMultipleDevicesSelection true.
        /// </summary>
        private void UpdatePhysicalDeviceSelectionInfo(UpdatePhysicalDeviceCountsMessage message)
        {
            DeviceDataTransferModel viewModel = this.DataContext as DeviceDataTransferModel;
            this.SelectedPhysicalDeviceCount = this.DevicesInfoListBox.SelectedItems.Count;
            this.PhysicalDeviceCount = viewModel.ObservableDevicesInfo.Count;
            this.IsMultipleDevicesSelection = this.DevicesInfoListBox.SelectedItems.Count > 1;
        }

        private void SelectedDeviceInfo_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Counts are refreshed before the early returns below, so the bound properties follow
            // every selection event, including ones with no added or removed items.
            this.UpdatePhysicalDeviceSelectionInfo(null);

            if (e.AddedItems == null || ((e.AddedItems.Count <= 0) && (e.RemovedItems.Count <= 0)))
            {
                return;
            }

            DeviceDataTransferModel viewModel = this.DataContext as DeviceDataTransferModel;
            if (viewModel == null)
            {
                return;
            }

            // Only a single selection is pushed to the view model, by serial number; with several
            // or none selected, no device is selected through this command.
            if (this.DevicesInfoListBox.SelectedItems.Count == 1)
            {
                this.DevicesInfoListBox.Focus();
                this.DevicesInfoListBox.ScrollIntoView(this.DevicesInfoListBox.SelectedItems[0]);
                viewModel.SelectDeviceInfoCommand.Execute((this.DevicesInfoListBox.SelectedItems[0] as DeviceInfo).SerialNumber);
            }

            // Runs for any selection count in SingleView mode, after the single-device update
            // above when there is one.
            if (viewModel.DesignMode == DesignMode.SingleView)
            {
                viewModel.UpdateSingleViewMultipleDeviceSelectionCommand.Execute(null);
            }
        }

        private void SelectedDeviceInfo_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            DeviceDataTransferModel viewModel = this.DataContext as DeviceDataTransferModel;
            ListBox listBox = sender as ListBox;

            // Setting Handled suppresses the menu, so it is never shown while more than one list
            // item is selected.
            if (listBox == null || listBox.SelectedItems.Count > 1)
            {
                e.Handled = true;
                return;
            }

            listBox.ContextMenu.Visibility = Visibility.Visible;

            // Deferred LINQ query: every ElementAt below re-runs the Where, so it reads
            // IsLocateStarted and AreButtonsLocked after the status commands have run. The menu
            // also needs the view model's IsSelected flags, not only the list box, to mark exactly
            // one device.
            IEnumerable<DeviceInfo> selectedDevicesInfo = viewModel.ObservableDevicesInfo.Where((DeviceInfo deviceInfo) => deviceInfo.IsSelected);
            if (selectedDevicesInfo == null || selectedDevicesInfo.Count() != 1)
            {
                e.Handled = true;
                return;
            }

            try
            {
                viewModel.GetSelectedDeviceLocateStatusCommand.Execute(null);

                // Three states: null (status unknown) shows Start but disabled, true shows Stop,
                // false shows Start enabled.
                if (!selectedDevicesInfo.ElementAt(0).IsLocateStarted.HasValue)
                {
                    this.StartLocateDeviceMenuItem.Visibility = Visibility.Visible;
                    this.StartLocateDeviceMenuItem.IsEnabled = false;
                    this.StopLocateDeviceMenuItem.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (selectedDevicesInfo.ElementAt(0).IsLocateStarted.Value == true)
                    {
                        this.StartLocateDeviceMenuItem.Visibility = Visibility.Collapsed;
                        this.StartLocateDeviceMenuItem.IsEnabled = true;
                        this.StopLocateDeviceMenuItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.StartLocateDeviceMenuItem.Visibility = Visibility.Visible;
                        this.StartLocateDeviceMenuItem.IsEnabled = true;
                        this.StopLocateDeviceMenuItem.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception)
            {
                // A failing locate status query suppresses the whole menu and skips the lock
                // status query below.
                e.Handled = true;
                return;
            }

            try
            {
                viewModel.GetSelectedDeviceButtonsLockStatusCommand.Execute(null);

                // Same three-state mapping for the button lock: null shows Lock disabled, true
                // shows Unlock, false shows Lock enabled.
                if (!selectedDevicesInfo.ElementAt(0).AreButtonsLocked.HasValue)
                {
                    this.LockDeviceButtonsMenuItem.Visibility = Visibility.Visible;
                    this.LockDeviceButtonsMenuItem.IsEnabled = false;
                    this.UnlockDeviceButtonsMenuItem.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (selectedDevicesInfo.ElementAt(0).AreButtonsLocked.Value == true)
                    {
                        this.LockDeviceButtonsMenuItem.Visibility = Visibility.Collapsed;
                        this.LockDeviceButtonsMenuItem.IsEnabled = true;
                        this.UnlockDeviceButtonsMenuItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.LockDeviceButtonsMenuItem.Visibility = Visibility.Visible;
                        this.LockDeviceButtonsMenuItem.IsEnabled = true;
                        this.UnlockDeviceButtonsMenuItem.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception)
            {
                // The locate items set above keep their state while the menu is suppressed for
                // this opening.
                e.Handled = true;
            }
        }

        /// <summary>
        /// The four menu handlers pass no argument; which device is affected is left to the view
        /// model.
        /// </summary>
        private void StartLocateSelectedDeviceMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeviceDataTransferModel viewModel = this.DataContext as DeviceDataTransferModel;
            viewModel.StartLocateSelectedDeviceCommand.Execute(null);
        }

        private void StopLocateSelectedDeviceMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeviceDataTransferModel viewModel = this.DataContext as DeviceDataTransferModel;
            viewModel.StopLocateSelectedDeviceCommand.Execute(null);
        }

        private void LockSelectedDeviceButtonsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeviceDataTransferModel viewModel = this.DataContext as DeviceDataTransferModel;
            viewModel.LockSelectedDeviceButtonsCommand.Execute(null);
        }

        private void UnlockSelectedDeviceButtonsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeviceDataTransferModel viewModel = this.DataContext as DeviceDataTransferModel;
            viewModel.UnlockSelectedDeviceButtonsCommand.Execute(null);
        }

        /// <summary>
        /// DeviceAssociationIdListbox and VirtualPhysicalDeviceAssociationList scroll together:
        /// each handler copies its vertical offset to the other's inner ScrollViewer. Once both
        /// offsets match, setting it again changes nothing, so the two handlers stop calling each
        /// other.
        /// </summary>
        private void DeviceAssociationIdList_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = Utils.FindVisualChild<ScrollViewer>(this.VirtualPhysicalDeviceAssociationList);

            // When no ScrollViewer is found in the other list's visual tree, the copy is skipped.
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
            }
        }

        private void VirtualPhysicalDeviceAssociationList_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = Utils.FindVisualChild<ScrollViewer>(this.DeviceAssociationIdListbox);

            if (scrollViewer != null)
            {
                scrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
            }
        }

        private void AssociatedPhysicalDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only selections made while the combo box holds mouse capture, as it does with its
            // drop-down open, rebuild the map; other selection changes return here.
            if ((sender as ComboBox).IsMouseCaptured == false)
            {
                return;
            }

            this.UpdateVirtualPhysicalDeviceAssociation(sender);
        }

        /// <summary>
        /// Rebuilds the whole virtual-device-Id to physical-device-name map from the generated rows
        /// and hands it to UpdateDeviceAssociationCommand. sender is the combo box that just
        /// changed, or null after an up/down move, in which case every row is read through its
        /// Text.
        /// </summary>
        private void UpdateVirtualPhysicalDeviceAssociation(object sender)
        {
            DeviceDataTransferModel viewModel = this.DataContext as DeviceDataTransferModel;
            if (viewModel == null)
            {
                return;
            }

            Dictionary<string, string> newDeviceIdAndNameAssociation = new Dictionary<string, string>();

            int i = 0, j = 0;
            // FindChildren is re-run on each test and read, walking the visual tree anew. i
            // advances twice per pass (here and inside ElementAt) and j once, so TextBlocks 0, 2,
            // 4 pair with ComboBoxes 0, 1, 2; the pairing lines up when each row yields two
            // TextBlocks per ComboBox.
            for (; i < Utils.FindChildren<TextBlock>(this.VirtualPhysicalDeviceAssociationList).Count(); i++)
            {
                VirtualDeviceIdAndName virtualPhysicalDevice = (VirtualDeviceIdAndName)Utils.FindChildren<TextBlock>(this.VirtualPhysicalDeviceAssociationList).ElementAt(i++).DataContext;

                ComboBox comboBox = Utils.FindChildren<ComboBox>(this.VirtualPhysicalDeviceAssociationList).ElementAt(j++);
                try
                {
                    // The changed combo box is read through SelectedItem, since during
                    // SelectionChanged its Text can still hold the previous value; other rows are
                    // read through Text, and rows with no name are left out of the map.
                    if (comboBox == sender)
                    {
                        // A SelectedItem that is not a string throws InvalidCastException here,
                        // which the empty catch below swallows, leaving that row out.
                        if (((string)comboBox.SelectedItem) != null)
                        {
                            newDeviceIdAndNameAssociation.Add(virtualPhysicalDevice.Id, (string)comboBox.SelectedItem);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(comboBox.Text))
                        {
                            newDeviceIdAndNameAssociation.Add(virtualPhysicalDevice.Id, comboBox.Text);
                        }
                    }
                }
                catch (InvalidCastException)
                {
                }
            }

            // The map is sent even when it is empty.
            viewModel.UpdateDeviceAssociationCommand.Execute(newDeviceIdAndNameAssociation);
        }

        /// <summary>
        /// Runs on the mouse press, before the button's Click handler, which then rebuilds the
        /// association map from the moved rows. Example: moving index 2 down sends 2 and selects 3.
        /// </summary>
        private void DeviceAssociationButtonDown_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int indexToMove = this.VirtualPhysicalDeviceAssociationList.SelectedIndex;

            // SelectedIndex is -1 when nothing is selected, and then nothing moves.
            if (indexToMove >= 0)
            {
                // Move index to MVVM view model
                DeviceDataTransferModel viewModel = this.DataContext as DeviceDataTransferModel;
                viewModel.MoveAssociatedDeviceDownCommand.Execute(indexToMove);

                this.VirtualPhysicalDeviceAssociationList.SelectedIndex = (indexToMove + 1);
            }
        }

        private void DeviceAssociationButtonUp_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int indexToMove = this.VirtualPhysicalDeviceAssociationList.SelectedIndex;

            // Index 0 is excluded so the first row is never moved up; moving index 2 sends 2 and
            // selects 1.
            if (indexToMove > 0)
            {
                // Move index to MVVM view model
                DeviceDataTransferModel viewModel = this.DataContext as DeviceDataTransferModel;
                viewModel.MoveAssociatedDeviceUpCommand.Execute(indexToMove);

                this.VirtualPhysicalDeviceAssociationList.SelectedIndex = (indexToMove - 1);
            }
        }

        /// <summary>
        /// Passing null makes every row, the combo boxes included, be read through its Text after
        /// the move.
        /// </summary>
        private void DeviceAssociatioButtonDown_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateVirtualPhysicalDeviceAssociation(null as object);
        }

        private void DeviceAssociationButtonUp_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateVirtualPhysicalDeviceAssociation(null as object);
        }
    }
}
#pragma warning restore SA1310
