/*
 * Code-behind for the main window, which keeps two interchangeable pairs of left panels, a
 * background media list and a device list, placed either in the canvas or over it, with one pair
 * enabled and visible at a time. On load, each panel hides itself unless the stored user
 * preference selects its pair. After that, an IsLeftPanelOverCanvasMessage swaps the pairs and
 * carries each panel's collapsed or expanded state across through two fields. Closing the window
 * broadcasts a closing message, waits a while for bezel live mode to end, and saves the design
 * through the view model.
 */
using Gu.Wpf.NumericInput;
using QH2GOLogger;
using RaldaZa.Messages;
using RaldaZa.Messages.MainWindow;
using RaldaZa.ViewModel;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro;
using MahApps.Metro.Controls;
using RaldaZa.Views.UISettings;
using SelraVio;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using RaldaZa.Views.Components;
using MenuItem = System.Windows.Controls.MenuItem;

namespace RaldaZa.Views
{
    public partial class MainWindow
    {
        /// <summary>
        /// Collapsed states read from the outgoing pair and reapplied to the incoming one during a
        /// swap. They are reassigned at the start of every swap before they are read.
        /// </summary>
        private bool isMediaListPanelCollapsed = true;
        private bool isDeviceListPanelCollapsed = true;

        #region Constructors
        public MainWindow()
        {
            this.Closing += OnWindowClosing;
            // The handler takes the target placement from the view model's IsLeftPanelOverCanvas,
            // not from the message's content.
            Messenger.Default.Register<IsLeftPanelOverCanvasMessage>(this, IsLeftPanelOverCanvasMessageHandler);
            InitializeComponent();
        }

        #endregion

        #region Private Methods

        #region Handling Messages
        /// <summary>
        /// Whether the in-canvas media panel is enabled tells which pair is current, so the states
        /// are read from the pair being left.
        /// </summary>
        private void IsLeftPanelOverCanvasMessageHandler(IsLeftPanelOverCanvasMessage message)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            
            if (vm == null)
            {
                return;
            }

            if (InCanvasBackgroundMediaListPanel.IsEnabled)
            {
                isMediaListPanelCollapsed = InCanvasBackgroundMediaListPanel.IsPanelCollapsed;
                isDeviceListPanelCollapsed = InCanvasDeviceListPanel.IsPanelCollapsed;
            }
            else
            {
                isMediaListPanelCollapsed = OverCanvasBackgroundMediaListPanel.IsPanelCollapsed;
                isDeviceListPanelCollapsed = OverCanvasDeviceListPanel.IsPanelCollapsed;
            }

            if (vm.IsLeftPanelOverCanvas)
            {
                // On recupere l'etat collapsed / expanded dans la left panel in canvas precedente
                // On set l'etat de collapsed dans la left panel over canvas
                // On collapse la left panel in canvas
                
                // On set les visibilities
                OverCanvasBackgroundMediaListPanel.IsEnabled = true;

                // The incoming panel is expanded only when its outgoing counterpart was open;
                // otherwise it stays collapsed, because a pair is collapsed whenever it is hidden.
                if(!isMediaListPanelCollapsed)
                    OverCanvasBackgroundMediaListPanel.ExpandPanel();

                OverCanvasBackgroundMediaListPanel.Visibility = Visibility.Visible;

                OverCanvasDeviceListPanel.IsEnabled = true;

                if (!isDeviceListPanelCollapsed)
                    OverCanvasDeviceListPanel.ExpandPanel();

                OverCanvasDeviceListPanel.Visibility = Visibility.Visible;

                //On update le layout avant d'effacer l in canvas
                OverCanvasBackgroundMediaListPanel.UpdateLayout();
                OverCanvasDeviceListPanel.UpdateLayout();

                // Hiding the outgoing pair goes through the dispatcher at Loaded priority, after
                // the UpdateLayout calls, so the incoming panels are laid out before the old ones
                // disappear. Disabling them here makes the IsEnabled check above pick the right
                // pair on the next swap.
                this.Dispatcher.Invoke(() =>
                {
                    InCanvasBackgroundMediaListPanel.Visibility = Visibility.Collapsed;
                    InCanvasDeviceListPanel.Visibility = Visibility.Collapsed;

                    InCanvasBackgroundMediaListPanel.CollapsePanel();
                    InCanvasBackgroundMediaListPanel.IsEnabled = false;

                    InCanvasDeviceListPanel.CollapsePanel();
                    InCanvasDeviceListPanel.IsEnabled = false;
                }, System.Windows.Threading.DispatcherPriority.Loaded);
            }
            else
            {
                //On collapse la left panel over
                // On set les visibilities
                InCanvasBackgroundMediaListPanel.IsEnabled = true;
                InCanvasBackgroundMediaListPanel.Visibility = Visibility.Visible;

                InCanvasDeviceListPanel.IsEnabled = true;
                InCanvasDeviceListPanel.Visibility = Visibility.Visible;

                if (!isMediaListPanelCollapsed)
                    InCanvasBackgroundMediaListPanel.ExpandPanel();

                if (!isDeviceListPanelCollapsed)
                    InCanvasDeviceListPanel.ExpandPanel();

                //On update le layout avant d'effacer la over canvas
                InCanvasBackgroundMediaListPanel.UpdateLayout();
                InCanvasDeviceListPanel.UpdateLayout();

                // Mirror of the branch above: the over-canvas pair is hidden, collapsed and
                // disabled once the in-canvas pair is shown and laid out.
                this.Dispatcher.Invoke(() =>
                {
                    OverCanvasBackgroundMediaListPanel.Visibility = Visibility.Collapsed;
                    OverCanvasBackgroundMediaListPanel.CollapsePanel();
                    OverCanvasBackgroundMediaListPanel.IsEnabled = false;

                    OverCanvasDeviceListPanel.Visibility = Visibility.Collapsed;
                    OverCanvasDeviceListPanel.CollapsePanel();
                    OverCanvasDeviceListPanel.IsEnabled = false;
                }, System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }
        #endregion

        #region Window Closing
        /// <summary>
        /// Runs on the UI thread during Closing. It sleeps in one-second steps, for at most
        /// WAIT_DELAY = 10 checks, while IsBezelSettingInLiveMode stays true, so the window can
        /// freeze for about ten seconds. The design is then saved if the command allows it, whether
        /// or not live mode ended.
        /// </summary>
        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            MainViewModel vm = (sender as MainWindow).DataContext as MainViewModel;

            Messenger.Default.Send(new MainWindowClosingMessage());
            
            const int WAIT_DELAY = 10;
            int iteration = WAIT_DELAY;
            
            while (vm != null && vm.IsBezelSettingInLiveMode && iteration > 0)
            {
                iteration--;
                Thread.Sleep(1000);
            }

            if (vm != null && vm.SaveDesignCommand.CanExecute(null))
            {
                vm.SaveDesignCommand.Execute(null);
            }
        }
        #endregion

        #region Window Loaded - Set IsPanelCollapsed at Loaded
        /// <summary>
        /// Sets the startup layout from the stored preference: when it says over canvas, the
        /// in-canvas panel collapses, hides and disables itself. This leaves one enabled pair for
        /// the first swap to read, and nothing happens until a MainViewModel is the DataContext.
        /// </summary>
        private void InCanvasBackgroundMediaListPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(this.DataContext is MainViewModel))
            {
                return;
            }

            if (UserPreferencesHelper.GetInstance().GetLeftPanelOverCanvas())
            {
                InCanvasBackgroundMediaListPanel.CollapsePanel();
                InCanvasBackgroundMediaListPanel.Visibility = Visibility.Collapsed;
                InCanvasBackgroundMediaListPanel.IsEnabled = false;
            }
        }

        private void InCanvasDeviceListPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(this.DataContext is MainViewModel))
            {
                return;
            }

            if (UserPreferencesHelper.GetInstance().GetLeftPanelOverCanvas())
            {
                InCanvasDeviceListPanel.CollapsePanel();
                InCanvasDeviceListPanel.Visibility = Visibility.Collapsed;
                InCanvasDeviceListPanel.IsEnabled = false;
            }
        }

        /// <summary>
        /// Reverse of the in-canvas handlers: the over-canvas panel is put away when the preference
        /// says in canvas.
        /// </summary>
        private void OverCanvasBackgroundMediaListPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(this.DataContext is MainViewModel))
            {
                return;
            }

            if (!UserPreferencesHelper.GetInstance().GetLeftPanelOverCanvas())
            {
                OverCanvasBackgroundMediaListPanel.CollapsePanel();
                OverCanvasBackgroundMediaListPanel.Visibility = Visibility.Collapsed;
                OverCanvasBackgroundMediaListPanel.IsEnabled = false;
            }
        }

        private void OverCanvasDeviceListPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(this.DataContext is MainViewModel))
            {
                return;
            }

            if (!UserPreferencesHelper.GetInstance().GetLeftPanelOverCanvas())
            {
                OverCanvasDeviceListPanel.CollapsePanel();
                OverCanvasDeviceListPanel.Visibility = Visibility.Collapsed;
                OverCanvasDeviceListPanel.IsEnabled = false;
            }
        }
        #endregion

        #region Window Extensions
        /// <summary>
        /// Restores a minimized or hidden window, then activates it. Setting Topmost to true and
        /// back to false raises it above other windows without leaving it pinned on top.
        /// </summary>
        public void BringWindowToForeground()
        {
            if (WindowState == System.Windows.WindowState.Minimized || Visibility == System.Windows.Visibility.Hidden)
            {
                Show();
                WindowState = System.Windows.WindowState.Normal;
            }

            Activate();
            Topmost = true;
            Topmost = false;
            Focus();
        }
        #endregion

        #endregion
    }
}
