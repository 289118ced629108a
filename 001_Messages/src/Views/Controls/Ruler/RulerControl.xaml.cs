/*
 * Sizes a ruler to the zoomed length of a design. When ZoomFactor or RulerLengthInDpi changes, the
 * matching callback sets Width for a horizontal ruler or Height for a vertical one to (length +
 * unit extra) × zoom. The unit extra comes from GetRulerExtraRightOffSet and depends on
 * UnitMeasurement. Changing Orientation, UnitMeasurement or RulerOffsetInDpi does not resize the
 * control; the new value is only used the next time zoom or length changes. Drawing the ticks is
 * left to the RulerTicksDisplay child, which is drawn once it loads.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;

using SelraVio;

#endregion

namespace RaldaZa.Views.Controls.Ruler
{
    public partial class RulerControl : UserControl
    {
        #region Properties

        /// <summary>
        /// Defaults to Horizontal. Only the size callbacks read it, to choose between setting Width
        /// and setting Height.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(RulerControl), new PropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Defaults to 3.0. Each change resizes the ruler: for a length of 200, an extra of E and a
        /// zoom of 2, the size becomes (200 + E) × 2 = 400 + 2E.
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register(nameof(ZoomFactor), typeof(double), typeof(RulerControl), new PropertyMetadata(3.0, ZoomFactorChanged));

        /// <summary>
        /// Defaults to 0 and has no change callback; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty RulerOffsetInDpiProperty = DependencyProperty.Register(nameof(RulerOffsetInDpi), typeof(int), typeof(RulerControl), new PropertyMetadata(0));

        /// <summary>
        /// Defaults to Centimeter and has no change callback, so a new unit changes the extra
        /// length only when zoom or length next changes.
        /// </summary>
        public static readonly DependencyProperty UnitMeasurementProperty = DependencyProperty.Register(nameof(UnitMeasurement), typeof(UnitMeasurement), typeof(RulerControl), new PropertyMetadata(UnitMeasurement.Centimeter));

        /// <summary>
        /// Defaults to 0.0. Callbacks fire only on change, so a ruler that never gets a length or a
        /// new zoom keeps the size set in markup.
        /// </summary>
        public static readonly DependencyProperty RulerLengthInDpiProperty = DependencyProperty.Register(nameof(RulerLengthInDpi), typeof(double), typeof(RulerControl), new PropertyMetadata(0.0, RulerLengthInDpiChanged));

        public Orientation Orientation
        {
            get { return (Orientation)this.GetValue(OrientationProperty); }
            set { this.SetValue(OrientationProperty, value); }
        }

        public double ZoomFactor
        {
            get { return (double)this.GetValue(ZoomFactorProperty); }
            set { this.SetValue(ZoomFactorProperty, value); }
        }

        private static void ZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback reads the current property values instead of e.NewValue. This gives the
            // same result, because the new value is already stored when the callback runs.
            var rulerControl = d as RulerControl;
            var rulerRightOffSet = rulerControl.GetRulerExtraRightOffSet();

            if (rulerControl.Orientation == Orientation.Horizontal)
            {
                rulerControl.Width = (rulerControl.RulerLengthInDpi + rulerRightOffSet) * rulerControl.ZoomFactor;
            }
            else
            {
                rulerControl.Height = (rulerControl.RulerLengthInDpi + rulerRightOffSet) * rulerControl.ZoomFactor;
            }
        }

        public int RulerOffsetInDpi
        {
            get { return (int)this.GetValue(RulerOffsetInDpiProperty); }
            set { this.SetValue(RulerOffsetInDpiProperty, value); }
        }

        public UnitMeasurement UnitMeasurement
        {
            get { return (UnitMeasurement)this.GetValue(UnitMeasurementProperty); }
            set { this.SetValue(UnitMeasurementProperty, value); }
        }

        public double RulerLengthInDpi
        {
            get { return (double)this.GetValue(RulerLengthInDpiProperty); }
            set { this.SetValue(RulerLengthInDpiProperty, value); }
        }

        /// <summary>
        /// Does the same calculation as ZoomFactorChanged, so the ruler ends up the same size
        /// whichever of the two properties changed last.
        /// </summary>
        private static void RulerLengthInDpiChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rulerControl = d as RulerControl;
            var rulerRightOffSet = rulerControl.GetRulerExtraRightOffSet();
            if (rulerControl.Orientation == Orientation.Horizontal)
            {
                rulerControl.Width = (rulerControl.RulerLengthInDpi + rulerRightOffSet) * rulerControl.ZoomFactor;
            }
            else
            {
                rulerControl.Height = (rulerControl.RulerLengthInDpi + rulerRightOffSet) * rulerControl.ZoomFactor;
            }
        }

        #endregion Properties

        #region Constructors

        public RulerControl()
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Methodes

        /// <summary>
        /// Returns the extra length for the four units listed. Any other UnitMeasurement value
        /// gives 0, so no room is added for the end label.
        /// </summary>
        private double GetRulerExtraRightOffSet()
        {
            //Add extra space to show the ruler label's letter unit that reached the end of the design
            double rulerRightOffSet = 0;

            switch (this.UnitMeasurement)
            {
                case UnitMeasurement.Meter:
                    rulerRightOffSet = RulerConstants.METER_RULER_EXTRA_LENGTH;
                    break;

                case UnitMeasurement.Centimeter:
                    rulerRightOffSet = RulerConstants.CENTIMETER_RULER_EXTRA_LENGTH;
                    break;

                case UnitMeasurement.Millimeter:
                    rulerRightOffSet = RulerConstants.MILLIMETER_RULER_EXTRA_LENGTH;
                    break;

                case UnitMeasurement.Inch:
                    rulerRightOffSet = Convert.ToDouble(RulerConstants.INCH_RULER_EXTRA_LENGTH);
                    break;
            }
            return rulerRightOffSet;
        }

        private void RulerTicksDisplay_Loaded(object sender, RoutedEventArgs e)
        {
            // The ticks display redraws on offset, zoom and unit changes only once it is loaded: draw it now.
            (sender as RulerTicksDisplay).RedrawRuler();
        }

        #endregion Methodes
    }
}
