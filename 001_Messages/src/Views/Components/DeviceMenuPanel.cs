/*
 * Drives a horizontal strip of device configuration tabs bound to a DeviceMenuModel. It sizes each
 * tab from the free grid width, shows scroll buttons only when the tabs overflow, and scrolls in
 * fixed 100-unit steps from the buttons or the mouse wheel. A tab name is edited in place by
 * hiding its TextBlock and showing the TextBox in the same parent Grid, reached by a double-click
 * or by the context-menu Rename. Set-current and delete menu actions go to the model's commands,
 * and view mode blocks renaming and the context menu.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using RaldaZa.ViewModel;
using System.Windows.Media.Animation;
using System.Linq;
using MahApps.Metro.Controls;
using SelraVio;

namespace RaldaZa.Views.Components
{
    /// <summary>
    /// Interaction logic for DeviceMenuPanel.xaml
    /// </summary>
    public partial class DeviceMenuPanel : UserControl
    {
        /// <summary>
        /// Bounds for each tab's width in ComputeLayoutTabWidth, where the maximum is applied first
        /// and the minimum second.
        /// </summary>
        private const double MAX_DEVICE_CFG_WIDTH = 170;
        private const double MIN_DEVICE_CFG_WIDTH = 85;
        /// <summary>
        /// AddDeviceConfig_MouseDown hides and disables the add control when the active device
        /// holds exactly this many configurations.
        /// </summary>
        private const int MAX_DEVICE_CFG_COUNT = 32;

        public DeviceMenuPanel()
        {
            // ComputeLayoutTabWidth does nothing until DataContext holds a model with an active
            // device, so ConfigItemsControl_SizeChanged later recomputes the width once layout
            // sizes exist.
            InitializeComponent();

            //Calculate Layout Tab Width
            ComputeLayoutTabWidth();
        }

        #region methods
        private void Scroll_Left_Click(object sender, RoutedEventArgs e)
        {
            ScrollConfigurations.ScrollToHorizontalOffset(ScrollConfigurations.HorizontalOffset - 100);
        }

        private void Scroll_Right_Click(object sender, RoutedEventArgs e)
        {
            ScrollConfigurations.ScrollToHorizontalOffset(ScrollConfigurations.HorizontalOffset + 100);
        }

        /// <summary>
        /// A positive Delta (wheel rolled away from the user) scrolls left. Marking the event
        /// handled keeps the ScrollViewer from also running its own wheel scrolling.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                ScrollConfigurations.ScrollToHorizontalOffset(ScrollConfigurations.HorizontalOffset - 100);
            } else
            {
                ScrollConfigurations.ScrollToHorizontalOffset(ScrollConfigurations.HorizontalOffset + 100);
            }
            e.Handled = true;
        }

        private void ConfigItemsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var gridWidth = tabGrid.ActualWidth;
            var internalControlWidth = configItemsControl.ActualWidth;
            // When the items are at least as wide as the grid, the viewer's width is reduced by
            // the add button, both scroll buttons and a 10-unit margin, and floored at zero. For
            // example, grid 600, add button 40 and 20-wide buttons give 600-40-20-20-10 = 510.
            if (gridWidth <= internalControlWidth)
            {
                btnScrollRight.Visibility = Visibility.Visible;
                btnScrollLeft.Visibility = Visibility.Visible;
                gridWidth = gridWidth - addLayoutButton.ActualWidth - btnScrollLeft.Width - btnScrollRight.Width - 10;
                gridWidth = Math.Max(0, gridWidth);
            }
            else
            {
                btnScrollRight.Visibility = Visibility.Collapsed;
                btnScrollLeft.Visibility = Visibility.Collapsed;
            }
            // When nothing overflows, MaxWidth stays the full grid width and the scroll buttons
            // are collapsed.
            ScrollConfigurations.MaxWidth = gridWidth;
            ComputeLayoutTabWidth();
        }

        #endregion

        #region Layout Tab Buttons Code

        public void ComputeLayoutTabWidth()
        {
            // The direct cast throws if DataContext is some other type. A null DataContext returns
            // early.
            DeviceMenuModel model = (DeviceMenuModel)this.DataContext;
            if (model == null || model.ActiveDevice == null)
            {
                return;
            }

            // The width left after the add button is shared evenly and then clamped. For example,
            // grid 700 and add button 40: 4 configs give floor(660/4) = 165, 2 configs give 330,
            // clamped to 170, and 10 configs give 66, raised to 85.
            var tabsWidth = Math.Floor((tabGrid.ActualWidth - addLayoutButton.ActualWidth) / model.ActiveDevice.DeviceConfigList.Count);
            tabsWidth = (tabsWidth >= MAX_DEVICE_CFG_WIDTH) ? MAX_DEVICE_CFG_WIDTH : tabsWidth;
            tabsWidth = (tabsWidth <= MIN_DEVICE_CFG_WIDTH) ? MIN_DEVICE_CFG_WIDTH : tabsWidth;

            model.DeviceConfigurationtWidth = tabsWidth;
        }

        /// <summary>
        /// With show true, sender must be the TextBlock; with show false, it must be the TextBox.
        /// Each finds its partner as the first control of the other type in the same parent Grid.
        /// Hidden keeps the hidden control's layout space, so the tab does not resize while
        /// editing.
        /// </summary>
        public void ToggleNameTextField(bool show, object sender)
        {
            if (show)
            {
                (sender as TextBlock).Visibility = Visibility.Hidden;
                ((sender as TextBlock).Parent as Grid).Children.OfType<TextBox>().First().Visibility = Visibility.Visible;
                Keyboard.Focus(((sender as TextBlock).Parent as Grid).Children.OfType<TextBox>().First());
                return;
            }

            (sender as TextBox).Visibility = Visibility.Hidden;
            (sender as TextBox).Text = (sender as TextBox).Text.Trim();
            ((sender as TextBox).Parent as Grid).Children.OfType<TextBlock>().First().Visibility = Visibility.Visible;
        }

        private void DeviceNameText_LostFocus(object sender, RoutedEventArgs e)
        {
            ToggleNameTextField(false, sender);
        }

        private void DeviceName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var deviceMenuPanel = (this.DataContext as DeviceMenuModel);
            // View mode is checked before the click count, so every click on the name is swallowed
            // in view mode. A missing model skips this check.
            if (deviceMenuPanel != null && deviceMenuPanel.ActiveDesign.DesignMode == DesignMode.View)
            {
                // Disable renaming when in view only mode
                e.Handled = true;
                return;
            }

            if (e.ClickCount != 2)
            {
                return; // Not a double click!
            }

            ToggleNameTextField(true, sender);
            e.Handled = true; // Prevents raising additional events that may cause problems!
        }

        private void DeviceNameText_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return ends editing from the keyboard. Losing focus also ends it through
            // DeviceNameText_LostFocus.
            if (e.Key != Key.Return)
            {
                return; // Only interested in return
            }
            ToggleNameTextField(false, sender);
        }

        private void SetCurrentMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DeviceMenuModel model = (this.DataContext as DeviceMenuModel);

            // The menu item's Tag is the command parameter, and the command runs only if
            // CanExecute accepts it.
            if (model.SetDeviceCurrentConfigurationCommand.CanExecute((sender as MenuItem).Tag))
            {
                model.SetDeviceCurrentConfigurationCommand.Execute((sender as MenuItem).Tag);
                return;
            }
        }

        private void RenameMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The Tag identifies the layout, and it is matched by ToString against the Tag of each
            // Grid in the visual tree.
            object layoutGuidValue = (sender as MenuItem).Tag;

            // Rename Layout - start
            Grid parentGrid = new Grid();
            // The first Grid whose Tag matches wins. If none matches, parentGrid stays the new
            // untagged Grid, so the Tag check below skips the edit.
            foreach (Grid child in FindVisualChildren<Grid>(this))
            {
                if (child.Tag != null && child.Tag.ToString() == layoutGuidValue.ToString())
                {
                    parentGrid = child;
                    break;
                }
            }

            // Check only once
            if (parentGrid.Tag != null)
            {
                System.Windows.Controls.UIElementCollection childrenElements = parentGrid.Children;

                TextBlock textblockDeviceName = childrenElements.OfType<TextBlock>().First();
                TextBox textBoxDeviceName = childrenElements.OfType<TextBox>().First();

                textblockDeviceName.Visibility = Visibility.Hidden;
                textBoxDeviceName.Visibility = Visibility.Visible;
                Keyboard.Focus(textBoxDeviceName);
            }

            //Rename Layout - end
        }

        private void DeleteMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DeviceMenuModel model = (this.DataContext as DeviceMenuModel);

            // Deletion is passed to the model with the menu item's Tag as parameter, gated by
            // CanExecute.
            if (model.DeleteDeviceConfigurationCommand.CanExecute((sender as MenuItem).Tag))
            {
                model.DeleteDeviceConfigurationCommand.Execute((sender as MenuItem).Tag);
                return;
            }
        }

        /// <summary>
        /// A lazy, depth-first pre-order walk of the visual tree. A match is yielded and then also
        /// searched, so nested matches are returned after their parent. A null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Selecting all text on focus makes the first keystroke replace the whole name.
        /// </summary>
        private void DeviceNameText_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void AddDeviceConfig_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // This runs on every mouse down, so the add control's state reflects the count at the
            // moment of the click.
            if ((this.DataContext as DeviceMenuModel).ActiveDevice.DeviceConfigList.Count == MAX_DEVICE_CFG_COUNT)
            {
                textBlockAddDeviceConfig.IsEnabled = false;
                textBlockAddDeviceConfig.Visibility = Visibility.Hidden;
            }
            else
            {
                textBlockAddDeviceConfig.IsEnabled = true;
                textBlockAddDeviceConfig.Visibility = Visibility.Visible;
            }
        }

        private void DeviceMenuPanelContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            DeviceMenuModel model = this.DataContext as DeviceMenuModel;
            if (contextMenu == null || model == null)
            {
                return;
            }
            // Collapsing the menu when it loads in view mode hides the set-current, rename and
            // delete actions.
            if (model.ActiveDesign.DesignMode == DesignMode.View)
            {
                contextMenu.Visibility = Visibility.Collapsed; // Hide context menu for view mode
            }
        }
        #endregion
    }
}
