/*
 * Keeps the wall view's scale in step with its DeviceWallModel and forwards monitor clicks to it.
 * When the DataContext changes, the panel moves its PropertyChanged subscription to the new model
 * and recomputes the wall size in dpi units. A later ActivePhysicalWall change triggers the same
 * recomputation. Each recomputation, like each resize of the scroll viewer, recalculates
 * ZoomFactor. The panel also answers the introduction-animation message through the default
 * messenger.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GalaSoft.MvvmLight.Messaging;

using RaldaZa.Messages;
using RaldaZa.ViewModel;

using SelraVio;

namespace RaldaZa.Views.Components
{
    /// <summary>
    /// The wall view of DeviceWallModel: the physical wall of the active design with its monitors, the rulers and the two status bars.
    /// </summary>
    public partial class DeviceWallPanel : UserControl
    {
        #region Properties

        /// <summary>
        /// The defaults (zoom 1, wall size 0) stand until a wall is known, and a zero size makes
        /// UpdateZoomFactor keep the current zoom.
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register(nameof(ZoomFactor), typeof(double), typeof(DeviceWallPanel), new PropertyMetadata(1.0));

        public static readonly DependencyProperty PhysicalWallWidthInDpiProperty = DependencyProperty.Register(nameof(PhysicalWallWidthInDpi), typeof(double), typeof(DeviceWallPanel), new PropertyMetadata(0.0));

        public static readonly DependencyProperty PhysicalWallHeightInDpiProperty = DependencyProperty.Register(nameof(PhysicalWallHeightInDpi), typeof(double), typeof(DeviceWallPanel), new PropertyMetadata(0.0));

        /// <summary>
        /// Screen pixels per dpi unit, for the wall canvas and the rulers (a whole number, at least 1, as the rulers' ticks expect).
        /// </summary>
        public double ZoomFactor
        {
            get { return (double)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        public double PhysicalWallWidthInDpi
        {
            get { return (double)GetValue(PhysicalWallWidthInDpiProperty); }
            set { SetValue(PhysicalWallWidthInDpiProperty, value); }
        }

        public double PhysicalWallHeightInDpi
        {
            get { return (double)GetValue(PhysicalWallHeightInDpiProperty); }
            set { SetValue(PhysicalWallHeightInDpiProperty, value); }
        }

        #endregion

        public DeviceWallPanel()
        {
            // Hooked before InitializeComponent, so a DataContext set while the XAML loads still
            // triggers the subscription and the size update.
            this.DataContextChanged += DeviceWallPanel_DataContextChanged;
            Messenger.Default.Register<IntroductionAnimationEventMessage>(this, IntroductionAnimationEvent);
            InitializeComponent();
        }

        private void IntroductionAnimationEvent(IntroductionAnimationEventMessage message)
        {
            // The flag is tested with HasFlag, so a message carrying MEDIA_START among other flags
            // is answered too; any other message is ignored.
            if (message.IntroductionAnimationFlag.HasFlag(IntroductionAnimationStatus.MEDIA_START))
            {
                // No introduction media ships with the program: the animation ends at once (MainViewModel then opens the first-run NewDesignPopup).
                Messenger.Default.Send(new IntroductionAnimationEventMessage(DeviceWallPanelGridContainer, IntroductionAnimationStatus.MEDIA_END));
            }
        }

        private void DeviceWallPanel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is DeviceWallModel oldModel)
            {
                // Detaching from the previous model stops it from driving this panel's size after
                // a switch, and avoids stacking handlers when the same model comes back.
                oldModel.PropertyChanged -= DeviceWallModel_PropertyChanged;
            }

            if (e.NewValue is DeviceWallModel newModel)
            {
                newModel.PropertyChanged += DeviceWallModel_PropertyChanged;
            }

            // Runs even when the new DataContext is not a DeviceWallModel, which sets both sizes
            // to 0.
            UpdatePhysicalWallSize();
        }

        private void DeviceWallModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DeviceWallModel.ActivePhysicalWall))
            {
                UpdatePhysicalWallSize();
            }
        }

        private void PhysicalViewScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateZoomFactor();
        }

        private void UpdatePhysicalWallSize()
        {
            PhysicalWall physicalWall = (DataContext as DeviceWallModel)?.ActivePhysicalWall;
            PhysicalWallWidthInDpi = physicalWall == null ? 0 : UnitMeasurementHelper.ConvertToDpi(physicalWall.Width, physicalWall.UnitMeasurement);
            PhysicalWallHeightInDpi = physicalWall == null ? 0 : UnitMeasurementHelper.ConvertToDpi(physicalWall.Height, physicalWall.UnitMeasurement);
            UpdateZoomFactor();
        }

        /// <summary>
        /// Scales the wall to the largest whole zoom at which it fits beside the rulers; larger walls scroll.
        /// </summary>
        private void UpdateZoomFactor()
        {
            // DataContextChanged can fire before InitializeComponent has created the scroll
            // viewer, and a zero size would divide by zero below.
            if (PhysicalViewScrollViewer == null || PhysicalWallWidthInDpi <= 0 || PhysicalWallHeightInDpi <= 0)
            {
                return;
            }

            const double RULER_THICKNESS = 56;
            // The ruler strip is taken off both axes before dividing. For example, a 1000 x 700
            // viewer and a 400 x 200 wall give min(944/400, 644/200) = min(2.36, 3.22) = 2.36.
            double fitZoomFactor = Math.Min((PhysicalViewScrollViewer.ActualWidth - RULER_THICKNESS) / PhysicalWallWidthInDpi,
                (PhysicalViewScrollViewer.ActualHeight - RULER_THICKNESS) / PhysicalWallHeightInDpi);
            // Flooring gives zoom 2 in that example. A fit below 1, or a negative fit when the
            // viewer is narrower than the rulers, is raised to 1, and the wall then scrolls.
            ZoomFactor = Math.Max(1, Math.Floor(fitZoomFactor));
        }

        private void Monitor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var model = DataContext as DeviceWallModel;
            var monitorInfo = (sender as FrameworkElement)?.DataContext as PhysicalViewMonitorInfo;
            // Clicks are ignored when the element's DataContext is not a PhysicalViewMonitorInfo
            // or when no DeviceWallModel is bound.
            if (model == null || monitorInfo == null)
            {
                return;
            }

            model.SetSelectedMonitor(monitorInfo.MonitorConfigId);
        }
    }
}
