using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using RaldaZa.Properties;
using RaldaZa.ViewModel;
using RaldaZa.Views.Controls;
using RaldaZa.Views.Components.DeviceConfigComponents;
using RaldaZa.Views.UISettings;
using SelraVio.JsonObjects;

namespace RaldaZa.Views.Components
{
    /// <summary>
    /// Interaction logic for DeviceConfigPanel.xaml
    /// </summary>
    public partial class DeviceConfigPanel : UserControl
    {
        private const int CONFIG_PANEL_EXPANDED_WIDTH = 416;

        /// <summary>
        /// This is static because the override must run once per process. OverrideMetadata throws
        /// if the same type is overridden a second time.
        /// </summary>
        private static bool isToolTipShowDurationOverridden;

        public bool IsMainTabControlMenuCollapsed
        {
            get { return (bool)GetValue(IsMainTabControlMenuCollapsedProperty); }
            set { SetValue(IsMainTabControlMenuCollapsedProperty, value); }
        }
        public static readonly DependencyProperty IsMainTabControlMenuCollapsedProperty =
            DependencyProperty.Register("IsMainTabControlMenuCollapsed", typeof(bool), typeof(DeviceConfigPanel),
            new PropertyMetadata(true));

        public DeviceConfigPanel()
        {
            InitializeComponent();

            // BUG: The ToolTip.ReshowDelay on the Browser controls is not honored inside a DataGrid, unless you change
            // the value of ToolTip.ShowDurationProperty to a ridiculously high value (displays for 24 days).
            if (!isToolTipShowDurationOverridden)
            {
                // This applies to every DependencyObject in the application, not only to this
                // panel.
                ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata(Int32.MaxValue));
                isToolTipShowDurationOverridden = true;
            }
            this.Loaded += DeviceConfigPanel_Loaded;
        }

        private void DeviceConfigPanel_Loaded(object sender, RoutedEventArgs e)
        {
            UserPreferencesHelper userSettings = UserPreferencesHelper.GetInstance();
            UIPreferences preferences = (userSettings == null) ? null : userSettings.GetPreferences();
            // Only a stored false expands the panel. Missing helper or missing preferences keep
            // the default of true, which is collapsed.
            if (preferences != null && preferences.OnStartUp_DeviceConfigPanel_IsCollapsed == false)
            {
                // Panel is not expanded but should be, apply setting 
                this.Width = CONFIG_PANEL_EXPANDED_WIDTH; 
                IsMainTabControlMenuCollapsed = false;
            }
            // The menu keeps its own collapsed flag, so it is synced on every load, not only when
            // the setting expands the panel.
            ConfigPanelMenu.IsMenuCollapsed = IsMainTabControlMenuCollapsed;
        }

        private void DeviceConfigTab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TabItem item = sender as TabItem;
            TabControl control = item?.Parent as TabControl;
            if (item == null || control == null)
            {
                return; // Precondition fails, bail
            }
            // This runs in the Preview phase, so SelectedItem is still the tab being left. Setting
            // Handled then stops the click from changing the selection.
            if ((control.SelectedItem as TabItem).Name.Equals(this.tabNetworkSettings.Name) == false)
            {
                return; // Only care about network settings page
            }
            if (!(this.DataContext is DeviceConfigModel model))
            {
                return; // Bad model
            }

            // A null network config is taken to mean the user's input is invalid.
            if (NetworkSettingsPanel.BuildUserNetworkConfig() == null)
            {
                // Config is invalid, do not allow user to navigate away
                e.Handled = true;
                model.ShowInvalidNetworkConfigMessage();
            }
        }

        private void ConfigPanelTabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ConfigPanelMenu.IsEnabled == false)
            {
                return; // If menu is not enabled for us then do not toggle it, immediately return
            }
            // Clicking a tab item only ever expands the menu; collapsing is done by clicking the
            // menu itself.
            IsMainTabControlMenuCollapsed = false;
            ConfigPanelMenu.IsMenuCollapsed = IsMainTabControlMenuCollapsed;
        }

        private void ConfigPanelMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggle the collapsed state of the menu
            IsMainTabControlMenuCollapsed = !(IsMainTabControlMenuCollapsed);
            ConfigPanelMenu.IsMenuCollapsed = IsMainTabControlMenuCollapsed;
        }

        private void ConfigPanelMenu_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (ConfigPanelMenu.IsEnabled == false && IsMainTabControlMenuCollapsed == false)
            {
                // Collapse the menu, we may be trying to access a menu item that is not allowed in the current context
                IsMainTabControlMenuCollapsed = true;
                ConfigPanelMenu.IsMenuCollapsed = IsMainTabControlMenuCollapsed;
            }
        }
    }
}
