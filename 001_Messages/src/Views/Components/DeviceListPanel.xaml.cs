/*
 * Code-behind for a collapsible side panel that lists devices. Collapsed state lives in a bool
 * dependency property, and every change after load goes through TogglePanelState. TogglePanelState
 * wraps the change in resizing/resized Messenger broadcasts, syncs the hamburger menu control,
 * sets the panel width and pushes the state into each DeviceControl that has a container.
 * Collapsing can come from user preferences on load, a menu click, a
 * CollapseDeviceListPanelMessage, or CollapsePanel/ExpandPanel. Device clicks and the add button
 * call commands on a DeviceListModel data context, and do nothing when the data context is another
 * type.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SelraVio.JsonObjects;
using GalaSoft.MvvmLight.Messaging;
using RaldaZa.Messages;
using RaldaZa.Messages.DeviceList;
using RaldaZa.ViewModel;
using RaldaZa.Views.Controls;
using RaldaZa.Views.UISettings;

namespace RaldaZa.Views.Components
{
    public partial class DeviceListPanel
    {

        #region Properties

        /// <summary>
        /// Defaults to false, so the panel starts expanded unless preferences collapse it on load.
        /// </summary>
        public static readonly DependencyProperty IsPanelCollapsedProperty =
            DependencyProperty.Register("IsPanelCollapsed", typeof (Boolean), typeof (DeviceListPanel), new PropertyMetadata(false));

        public bool IsPanelCollapsed
        {
            get { return (bool) GetValue(IsPanelCollapsedProperty); }
            set { SetValue(IsPanelCollapsedProperty, value); }
        }

        #endregion

        #region Constructor

        public DeviceListPanel() {
            // The registration is keyed to this instance, so the message reaches this panel's
            // handler.
            Messenger.Default.Register<CollapseDeviceListPanelMessage>(this, CollapseDeviceListPanel);
            InitializeComponent();
            this.Loaded += DeviceListPanel_Loaded;
        }

        #endregion

        #region Private Methods

        private void DeviceListPanel_Loaded( object sender, RoutedEventArgs e ) {
            UserPreferencesHelper userPrefsHelper = UserPreferencesHelper.GetInstance();
            UIPreferences userPrefs = userPrefsHelper != null ? userPrefsHelper.GetPreferences() : null;

            // Load only ever collapses: missing preferences, or preferences saying expanded, leave
            // the property as it is. The property is set directly rather than through
            // TogglePanelState, so no resize messages are sent here.
            if(userPrefs != null && userPrefs.OnStartUp_DeviceListPanel_IsCollapsed) {
                IsPanelCollapsed = true;
                UpdatePanelWidth();
            }
            // Runs in both cases so the menu control matches the property after load.
            hmMenuPanelControl.IsMenuCollapsed = IsPanelCollapsed;
        }

        private void UpdatePanelWidth()
        {
            // The collapsed width is the RsHamburgerMenuWidth resource parsed with the invariant
            // culture, so a value like "48.5" parses the same under any system locale. NaN lets
            // WPF size the expanded panel to its content.
            this.Width = IsPanelCollapsed ? double.Parse(Application.Current.Resources["RsHamburgerMenuWidth"].ToString(), NumberStyles.Number, CultureInfo.InvariantCulture) : double.NaN;
        }

        private void hmMenuPanelControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TogglePanelState();
        }

        public void UpdateDeviceControlItemsState()
        {
            if(lbDevices == null)
                return;

            foreach(var item in lbDevices.Items)
            {
                // Items with no generated container give null and are skipped. Their DeviceControl
                // reads the state itself in ucDeviceControl_Loaded.
                ListBoxItem listBoxItem = (ListBoxItem) lbDevices.ItemContainerGenerator.ContainerFromItem(item);
                if(listBoxItem != null)
                {
                    ContentPresenter contentPresenter = Utils.FindVisualChild<ContentPresenter>(listBoxItem);
                    // Finds the named control inside the item's data template rather than the
                    // visual tree of the panel.
                    DeviceControl deviceControl = (DeviceControl)contentPresenter.ContentTemplate.FindName("ucDeviceControl", contentPresenter);
                    if(deviceControl != null)
                    {
                        deviceControl.IsCollapsed = this.IsPanelCollapsed;
                    }
                }
            }
        }

        private void ucDeviceControl_Loaded(object sender, RoutedEventArgs e)
        {
            DeviceControl deviceControl = sender as DeviceControl;
            if (deviceControl == null)
                return;

            // Copies the current panel state so controls created later match controls updated by
            // UpdateDeviceControlItemsState.
            deviceControl.IsCollapsed = this.IsPanelCollapsed;
            deviceControl.MouseDown += DeviceControl_MouseDown;
        }

        private void DeviceControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only controls whose DataContext is a DeviceLookupItem select a device; others are
            // ignored.
            DeviceLookupItem device = (sender as DeviceControl).DataContext as DeviceLookupItem;
            if (device == null)
                return;

            SelectDevice(device.Id);
        }

        private void AddDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            DeviceListModel viewModel = this.DataContext as DeviceListModel;
            if(viewModel == null)
                return;

            // The count before the command detects that exactly one item was appended. For
            // example, 3 items before and 4 after means the new item sits at index 3, which equals
            // current.
            int current = viewModel.ObservableDeviceLookupItems.Count;
            if(viewModel.AddDeviceCommand.CanExecute(null))
            {
                viewModel.AddDeviceCommand.Execute(null);
            }

            if(current + 1 == viewModel.ObservableDeviceLookupItems.Count)
            {
                // Forces layout so a container exists for the new item before ContainerFromItem is
                // asked for it.
                lbDevices.UpdateLayout();
                lbDevices.SelectedItem = lbDevices.Items[current];
                ListBoxItem listBoxItem = (ListBoxItem)lbDevices.ItemContainerGenerator.ContainerFromItem(lbDevices.Items[current]);
                if (listBoxItem == null)
                    return;

                ContentPresenter contentPresenter = Utils.FindVisualChild<ContentPresenter>(listBoxItem);
                var template = contentPresenter.ContentTemplate;
                DeviceControl lastAddedDeviceControl = (DeviceControl)template.FindName("ucDeviceControl", contentPresenter);
                if(lastAddedDeviceControl != null)
                {
                    // To prevent click on 'Neue Anlage...' button and focus on DeviceControl's ToggleableEditableTextBox
                    this.Dispatcher.Invoke(new Action(
                        delegate ()
                        {
                            // Focus comes first, then the name field is switched into edit mode.
                            lastAddedDeviceControl.Focus();
                            lastAddedDeviceControl.ToggleNameTextField(true);
                        }),
                        System.Windows.Threading.DispatcherPriority.Loaded);
                }
            }
        }

        private void CollapseDeviceListPanel(CollapseDeviceListPanelMessage message)
        {
            // A panel that is already collapsed ignores the message, so no resize messages are
            // broadcast.
            if (!IsPanelCollapsed)
                TogglePanelState();
        }

        private void TogglePanelState()
        {
            // Listeners get the resizing message before any state or width changes, and the
            // resized message only after width and device controls are updated.
            Messenger.Default.Send(new LeftPanelsAreResizingMessage());
            IsPanelCollapsed = !IsPanelCollapsed;
            hmMenuPanelControl.IsMenuCollapsed = IsPanelCollapsed;
            UpdatePanelWidth();
            UpdateDeviceControlItemsState();
            Messenger.Default.Send(new LeftPanelsResizedMessage());
        }

        #endregion

        #region Public Methods

        public void CollapsePanel()
        {
            // Calling this on a collapsed panel does nothing.
            if (!IsPanelCollapsed)
                TogglePanelState();
        }

        public void ExpandPanel()
        {
            // Calling this on an expanded panel does nothing.
            if(IsPanelCollapsed)
                TogglePanelState();
        }

        private void SelectDevice(string deviceId)
        {
            DeviceListModel viewModel = this.DataContext as DeviceListModel;
            if(viewModel == null)
                return;

            // Null or empty ids are skipped, and the command's CanExecute decides whether the
            // device opens.
            if(!string.IsNullOrEmpty(deviceId) && viewModel.OpenDeviceCommand.CanExecute(deviceId))
            {
                viewModel.OpenDeviceCommand.Execute(deviceId);
            }
        }

        #endregion
    }
}
