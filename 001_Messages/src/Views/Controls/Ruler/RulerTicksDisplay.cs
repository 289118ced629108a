namespace RaldaZa.Views.Controls.Ruler
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using GalaSoft.MvvmLight.Messaging;

    using RaldaZa.Messages;

    using SelraVio;

    /// <summary>
    /// Extra ruler space
    /// </summary>
    public static class RulerConstants
    {
        /// <summary>
        /// The meter ruler extra length
        /// </summary>
        public static double METER_RULER_EXTRA_LENGTH = 400;

        /// <summary>
        /// The centimeter ruler extra length
        /// </summary>
        public static double CENTIMETER_RULER_EXTRA_LENGTH = 20;

        /// <summary>
        /// The millimeter ruler extra length
        /// </summary>
        public static double MILLIMETER_RULER_EXTRA_LENGTH = 10;

        /// <summary>
        /// The inch ruler extra length
        /// </summary>
        public static decimal INCH_RULER_EXTRA_LENGTH = Constants.INCH_TO_DPI_FACTOR * 5;
    }

    /// <summary>
    /// Handles the display of the ruler ticks
    /// </summary>
    public class RulerTicksDisplay : Canvas
    {
        /// <summary>
        /// The ruler offset in DPI property
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
        public static readonly DependencyProperty RulerOffsetInDpiProperty = DependencyProperty.Register(
        "RulerOffsetInDpi",
        typeof(int),
        typeof(RulerTicksDisplay),
        new PropertyMetadata(0, RulerOffsetChanged));

        /// <summary>
        /// The ruler length in DPI property
        /// </summary>
        public static readonly DependencyProperty RulerLengthInDpiProperty = DependencyProperty.Register(
        "RulerLengthInDpi",
        typeof(int),
        typeof(RulerTicksDisplay),
        new PropertyMetadata(50, RulerLengthChanged));

        /// <summary>
        /// The zoom percentage property
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register(
        "ZoomFactor",
        typeof(double),
        typeof(RulerTicksDisplay),
        new PropertyMetadata(1.0, ZoomFactorChanged));

        /// <summary>
        /// The unit measurement property
        /// </summary>
        public static readonly DependencyProperty UnitMeasurementProperty = DependencyProperty.Register(
        "UnitMeasurement",
        typeof(UnitMeasurement),
        typeof(RulerTicksDisplay),
        new PropertyMetadata(UnitMeasurement.Centimeter, UnitMeasurementChanged));

        /// <summary>
        /// The tick length
        /// </summary>
        private int TICKS_OFFSETS = 43;

        /// <summary>
        /// true if left panels are beeing resized
        /// </summary>
        private bool areLeftPanelsResizing;

        /// <summary>
        /// Initializes a new instance of the <see cref="RulerTicksDisplay"/> class.
        /// </summary>
        public RulerTicksDisplay()
        {
            this.areLeftPanelsResizing = false;
            // These two messages bracket a left-panel resize. Between them RedrawRuler does
            // nothing.
            Messenger.Default.Register<LeftPanelsAreResizingMessage>(this, this.LeftPanelsAreResizing);
            Messenger.Default.Register<LeftPanelsResizedMessage>(this, this.LeftPanelsResized);
        }

        /// <summary>
        /// Enum defining where the ruler is applied
        /// </summary>
        #pragma warning disable SA1602 // EnumerationItemsMustBeDocumented
        public enum RulerPositionValues
        {
            Left,
            Top
        }
        #pragma warning restore SA1602 // EnumerationItemsMustBeDocumented

        /// <summary>
        /// Gets or sets the ruler offset in DPI.
        /// </summary>
        /// <value>
        /// The ruler offset in DPI.
        /// </value>
        public int RulerOffsetInDpi
        {
            get { return (int)this.GetValue(RulerOffsetInDpiProperty); }
            set { this.SetValue(RulerOffsetInDpiProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ruler length in DPI.
        /// </summary>
        /// <value>
        /// The ruler length in DPI.
        /// </value>
        public int RulerLengthInDpi
        {
            get { return (int)this.GetValue(RulerLengthInDpiProperty); }
            set { this.SetValue(RulerLengthInDpiProperty, value); }
        }

        /// <summary>
        /// Gets or sets the zoom percentage.
        /// </summary>
        /// <value>
        /// The zoom percentage.
        /// </value>
        public double ZoomFactor
        {
            get { return (double)this.GetValue(ZoomFactorProperty); }
            set { this.SetValue(ZoomFactorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the unit measurement.
        /// </summary>
        /// <value>
        /// The unit measurement.
        /// </value>
        public UnitMeasurement UnitMeasurement
        {
            get { return (UnitMeasurement)this.GetValue(UnitMeasurementProperty); }
            set { this.SetValue(UnitMeasurementProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ruler position.
        /// </summary>
        /// <value>
        /// The ruler position.
        /// </value>
        public RulerPositionValues RulerPosition { get; set; }

        /// <summary>
        /// Handles the <see cref="RulerOffsetInDpi"/> change.
        /// </summary>
        /// <param name="d">The current object.</param>
        /// <param name="e">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Reviewed. Suppression is OK here.")]
        private static void RulerOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rulerTicksDisplayObject = d as RulerTicksDisplay;
            // Offset, zoom and unit changes redraw only once the control is loaded.
            if (rulerTicksDisplayObject != null && rulerTicksDisplayObject.IsLoaded)
            {
                rulerTicksDisplayObject.RedrawRuler();
            }
        }

        /// <summary>
        /// Handles the <see cref="RulerLengthInDpi"/> change.
        /// </summary>
        /// <param name="d">The current object.</param>
        /// <param name="e">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Reviewed. Suppression is OK here.")]
        private static void RulerLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rulerTicksDisplayObject = d as RulerTicksDisplay;
            // Unlike the other callbacks, this one doesn't check IsLoaded, so setting the length
            // redraws even before the control is loaded.
            if (rulerTicksDisplayObject != null)
            {
                rulerTicksDisplayObject.RedrawRuler();
            }
        }

        /// <summary>
        /// Handles the <see cref="ZoomFactor"/> change.
        /// </summary>
        /// <param name="d">The current object.</param>
        /// <param name="e">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Reviewed. Suppression is OK here.")]
        private static void ZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rulerTicksDisplayObject = d as RulerTicksDisplay;
            if (rulerTicksDisplayObject != null && rulerTicksDisplayObject.IsLoaded)
            {
                rulerTicksDisplayObject.RedrawRuler();
            }
        }

        /// <summary>
        /// Handles the <see cref="UnitMeasurement"/> change.
        /// </summary>
        /// <param name="d">The current object.</param>
        /// <param name="e">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Reviewed. Suppression is OK here.")]
        private static void UnitMeasurementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rulerTicksDisplayObject = d as RulerTicksDisplay;
            if (rulerTicksDisplayObject != null && rulerTicksDisplayObject.IsLoaded)
            {
                rulerTicksDisplayObject.RedrawRuler();
            }
        }

        /// <summary>
        /// Callback for the message LeftPanelsAreResizing.
        /// </summary>
        /// <param name="message">The message.</param>
        private void LeftPanelsAreResizing(LeftPanelsAreResizingMessage message)
        {
            this.areLeftPanelsResizing = true;
        }

        /// <summary>
        /// Callback for the message LeftPanelsResized.
        /// </summary>
        /// <param name="message">The message.</param>
        private void LeftPanelsResized(LeftPanelsResizedMessage message)
        {
            this.areLeftPanelsResizing = false;
            // The flag must be cleared before redrawing, because RedrawRuler returns at once while
            // it is set. This redraw also catches up on any offset, length, zoom or unit change
            // that was ignored while the panels were resizing.
            this.RedrawRuler();
        }

        /// <summary>
        /// Redraws the ticks.
        /// </summary>
        public void RedrawRuler()
        {
            // No redraw happens while the left panels are resizing. Changes that arrive in that
            // window are drawn only when LeftPanelsResizedMessage arrives.
            if (this.areLeftPanelsResizing)
            {
                return;
            }

            // Any unit other than these four leaves the current ticks in place.
            switch (this.UnitMeasurement)
            {
                case UnitMeasurement.Meter:
                    this.RedrawRulerInMeter();
                    break;
                case UnitMeasurement.Centimeter:
                    this.RedrawRulerInCentimeter();
                    break;
                case UnitMeasurement.Millimeter:
                    this.RedrawRulerInMillimimeter();
                    break;
                case UnitMeasurement.Inch:
                    this.RedrawRulerInInch();
                    break;
            }
        }

        /// <summary>
        /// Redraws the various ticks.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Reviewed. Suppression is OK here.")]
        public void RedrawRulerInMeter()
        {
            // Clearing first keeps repeated redraws from stacking ticks. RulerPosition is a plain
            // property, so changing it triggers no redraw; it has to be set before the first draw.
            this.Children.Clear();

            if (this.RulerPosition == RulerPositionValues.Top)
            {
                this.DrawRulerInMeter(SetTickPosition, SetTickTextPositionHorizontal);
            }

            if (this.RulerPosition == RulerPositionValues.Left)
            {
                this.DrawRulerInMeter(this.SetTickPositionSwapped, SetTickTextPositionVertical);
            }
        }

        /// <summary>
        /// Redraws the various ticks.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Reviewed. Suppression is OK here.")]
        public void RedrawRulerInCentimeter()
        {
            this.Children.Clear();

            if (this.RulerPosition == RulerPositionValues.Top)
            {
                this.DrawRulerInCentimeter(SetTickPosition, SetTickTextPositionHorizontal);
            }

            if (this.RulerPosition == RulerPositionValues.Left)
            {
                this.DrawRulerInCentimeter(this.SetTickPositionSwapped, SetTickTextPositionVertical);
            }
        }

        /// <summary>
        /// Redraws the various ticks.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Reviewed. Suppression is OK here.")]
        public void RedrawRulerInMillimimeter()
        {
            this.Children.Clear();

            if (this.RulerPosition == RulerPositionValues.Top)
            {
                this.DrawRulerInMillimeter(SetTickPosition, SetTickTextPositionHorizontal);
            }

            if (this.RulerPosition == RulerPositionValues.Left)
            {
                this.DrawRulerInMillimeter(this.SetTickPositionSwapped, SetTickTextPositionVertical);
            }
        }

        /// <summary>
        /// Redraws the various ticks.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Reviewed. Suppression is OK here.")]
        public void RedrawRulerInInch()
        {
            this.Children.Clear();

            if (this.RulerPosition == RulerPositionValues.Top)
            {
                this.DrawRulerInInch(SetTickPosition, SetTickTextPositionHorizontal);
            }

            if (this.RulerPosition == RulerPositionValues.Left)
            {
                this.DrawRulerInInch(this.SetTickPositionSwapped, SetTickTextPositionVertical);
            }
        }

        /// <summary>
        /// Draws the ruler in meter.
        /// </summary>
        /// <param name="setTickPosition">The set tick position.</param>
        /// <param name="setTickTextPosition">The set tick text position.</param>
        private void DrawRulerInMeter(Action<Line, double, double, double, double> setTickPosition, Action<TextBlock, int> setTickTextPosition)
        {
            // Ten cells make one meter, so a meter spans 200 * ZoomFactor pixels. At zoom 2 a cell
            // is 40 px, and i = 400 reads 1.0 plus the offset. Decimal keeps the running sum and
            // the ratio exact, so the % 1 and % 0.5 tests below hit on whole and half meters.
            var rulerCellDistance = Convert.ToDecimal(200 * this.ZoomFactor / 10);

            decimal rulerOffset = Math.Round(Convert.ToDecimal(this.GetRulerOffset(UnitMeasurement.Meter)), 2);
            decimal rulerExtraLengh = Convert.ToDecimal(RulerConstants.METER_RULER_EXTRA_LENGTH * this.ZoomFactor);

            decimal rulerMaxLength = Convert.ToDecimal(this.RulerLengthInDpi * this.ZoomFactor) + rulerExtraLengh;
            // The bound adds one extra cell so that the tick at the exact end is drawn: with a max
            // length of 100 and a cell of 20, ticks fall at 0, 20, ... 100.
            for (decimal i = 0; i < rulerMaxLength + rulerCellDistance; i += rulerCellDistance)
            {
                //// Draw tick
                decimal realMeterValue = (i / (rulerCellDistance * 10)) + rulerOffset;
                var tickSize = 4;

                // Whole meters get 12 px half-ticks, half meters get 8 px, and every other tenth
                // gets 4 px. A tick spans from TICKS_OFFSETS minus that size to TICKS_OFFSETS plus
                // it, e.g. 31 to 55 for size 12.
                if (realMeterValue % 1 == 0)
                {
                    ////Cell 1 of 2
                    tickSize = 12;
                }
                else if (realMeterValue % (new decimal(0.5F)) == 0)
                {
                    //// Cell 4 of 5
                    tickSize = 8;
                }

                var tick = new Line { Stroke = Brushes.Black, StrokeThickness = 1 };

                setTickPosition(tick, (int)i - 1, (int)i - 1, this.TICKS_OFFSETS - tickSize, this.TICKS_OFFSETS + tickSize);

                //// Draw Tick value
                //// PLEASE NOTE: don't draw value in the first ruler step, otherwise is going to be half value out of range
                if (i > 0)
                {
                    var showMeterRuleNumber = false;
                    if (realMeterValue % 1 == 0)
                    {
                        ////Cell 1 of 2
                        showMeterRuleNumber = true;
                    }

                    // Whole meters are always labelled. Half meters are also labelled when zoom is
                    // above 5 and up to 10. Above 10, every cell is labelled.
                    if (!showMeterRuleNumber && this.ZoomFactor > 5 && this.ZoomFactor <= 10)
                    {
                        showMeterRuleNumber = realMeterValue % (new decimal(0.5F)) == 0;
                    }

                    if (this.ZoomFactor > 10)
                    {
                        showMeterRuleNumber = true;
                    }

                    if (showMeterRuleNumber)
                    {
                        // Above zoom 5 labels show one decimal, e.g. "1.5". Otherwise they show a
                        // whole number formatted with the current culture.
                        var rulerMessage = this.ZoomFactor > 5 ? realMeterValue.ToString("0.0", CultureInfo.InvariantCulture) : realMeterValue.ToString("0");
                        var tickText = new TextBlock { Text = rulerMessage };

                        // The text block is added to the canvas before it is measured so it
                        // inherits the canvas font settings. Measuring with an unbounded size
                        // fills DesiredSize, which the position setters read to centre the label.
                        this.Children.Add(tickText);
                        tickText.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

                        setTickTextPosition(tickText, (int)i - 1);
                    }
                }

                // The tick is added after its label, so it draws on top of it.
                this.Children.Add(tick);
            }
        }

        /// <summary>
        /// Draws the ruler in centimeter.
        /// </summary>
        /// <param name="setTickPosition">The set tick position.</param>
        /// <param name="setTickTextPosition">The set tick text position.</param>
        private void DrawRulerInCentimeter(Action<Line, double, double, double, double> setTickPosition, Action<TextBlock, int> setTickTextPosition)
        {
            // Each step is one centimeter and spans 2 * ZoomFactor pixels, e.g. 6 px at zoom 3.
            double rulerCellDistance = 2 * this.ZoomFactor;

            // The cast truncates toward zero, so -2.75 becomes -2.
            int rulerOffset = (int)this.GetRulerOffset(UnitMeasurement.Centimeter);
            double rulerExtraLengh = RulerConstants.CENTIMETER_RULER_EXTRA_LENGTH * this.ZoomFactor;

            double rulerMaxLength = (this.RulerLengthInDpi * this.ZoomFactor) + rulerExtraLengh;
            for (double i = 0; i < rulerMaxLength + rulerCellDistance; i += rulerCellDistance)
            {
                //// Draw tick
                double realCentimeterValue = (i / rulerCellDistance) + rulerOffset;
                var tickSize = 4;

                if (realCentimeterValue % 5 == 0)
                {
                    ////Cell 1 of 2
                    tickSize = 8;
                }

                // This test runs after the multiple-of-5 test so that multiples of 10 end up with
                // the longest tick.
                if (realCentimeterValue % 10 == 0)
                {
                    tickSize = 12;
                }

                // Below zoom 5 only every fifth centimeter is drawn. Skipping here also drops any
                // label for that step.
                if (this.ZoomFactor < 5 && tickSize == 4)
                {
                    //// the tick is too thin, we need to skipp it...
                    continue;
                }

                var tick = new Line { Stroke = Brushes.Black, StrokeThickness = 1 };

                setTickPosition(tick, i - 1, i - 1, this.TICKS_OFFSETS - tickSize, this.TICKS_OFFSETS + tickSize);

                //// Draw Tick value
                //// PLEASE NOTE: don't draw value in the first ruler step, otherwise is going to be half value out of range
                if (i > 0)
                {
                    var showCentimeterRuleNumber = false;

                    //// Zoom 11 an li
                    if (this.ZoomFactor >= 11)
                    {
                        showCentimeterRuleNumber = realCentimeterValue % 5 == 0;
                    }

                    //// Zoom 6 a 10
                    if (!showCentimeterRuleNumber && this.ZoomFactor >= 6 && this.ZoomFactor < 11)
                    {
                        showCentimeterRuleNumber = realCentimeterValue % 10 == 0;
                    }

                    //// Zoom 0 a 5
                    if (!showCentimeterRuleNumber && this.ZoomFactor < 6)
                    {
                        showCentimeterRuleNumber = realCentimeterValue % 20 == 0;
                    }

                    if (showCentimeterRuleNumber)
                    {
                        var tickText = new TextBlock { Text = realCentimeterValue.ToString("0") };
                        this.Children.Add(tickText);
                        tickText.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

                        setTickTextPosition(tickText, (int)i - 1);
                    }
                }

                this.Children.Add(tick);
            }
        }

        /// <summary>
        /// Draws the ruler in millimeter.
        /// </summary>
        /// <param name="setTickPosition">The set tick position.</param>
        /// <param name="setTickTextPosition">The set tick text position.</param>
        private void DrawRulerInMillimeter(Action<Line, double, double, double, double> setTickPosition, Action<TextBlock, int> setTickTextPosition)
        {
            // One step is 5 mm and spans ZoomFactor rounded to whole pixels, e.g. 3 px at zoom 3.
            // Math.Round rounds halves to even, so zoom 2.5 gives 2.
            double rulerViewCellDistance = Math.Round(0.2 * this.ZoomFactor * 5);

            int rulerOffset = (int)this.GetRulerOffset(UnitMeasurement.Millimeter);
            double rulerExtraLengh = RulerConstants.MILLIMETER_RULER_EXTRA_LENGTH * this.ZoomFactor;

            double rulerMaxLength = (this.RulerLengthInDpi * this.ZoomFactor) + rulerExtraLengh;
            for (double i = 0; i < rulerMaxLength + rulerViewCellDistance; i += rulerViewCellDistance)
            {
                //// Draw tick
                double tickValue = ((i / rulerViewCellDistance) * 5) + rulerOffset;
                var tickSize = 8;
                // With offset 0 and a 3 px step, i = 9 gives a tick value of 15, which keeps the 8
                // px size. A value of 20 gets 12 px.
                if (tickValue % 10 == 0)
                {
                    ////Cell 1 of 2
                    tickSize = 12;
                }

                var hasFoundARuler = false;

                //// Zoom 13, 14 in
                if (this.ZoomFactor >= 13)
                {
                    hasFoundARuler = true;
                }

                //// Zoom 9 11 12
                if (!hasFoundARuler && this.ZoomFactor >= 9 && this.ZoomFactor < 13)
                {
                    hasFoundARuler = tickValue % 10 == 0;
                }

                //// Zoom 5, 6, 7, 8
                if (!hasFoundARuler && this.ZoomFactor >= 5 && this.ZoomFactor < 9)
                {
                    hasFoundARuler = (tickValue % 25 == 0) || (tickValue % 50 == 0);
                }

                //// Zoom 3, 4
                if (!hasFoundARuler)
                {
                    //// Deal with left over
                    hasFoundARuler = tickValue % 100 == 0;
                }

                if (!hasFoundARuler)
                {
                    continue;
                }

                var tick = new Line { Stroke = Brushes.Black, StrokeThickness = 1 };

                setTickPosition(tick, i - 1, i - 1, this.TICKS_OFFSETS - tickSize, this.TICKS_OFFSETS + tickSize);

                //// Draw Tick value
                //// PLEASE NOTE: don't draw value in the first ruler step, otherwise is going to be half value out of range
                if (i > 0)
                {
                    var showCentimeterRuleNumber = false;

                    //// Zoom 9 11 in
                    if (this.ZoomFactor >= 9)
                    {
                        showCentimeterRuleNumber = tickValue % 20 == 0;
                    }

                    //// Zoom 5, 6, 7, 8
                    if (!showCentimeterRuleNumber && this.ZoomFactor >= 5 && this.ZoomFactor < 9)
                    {
                        showCentimeterRuleNumber = tickValue % 50 == 0;
                    }

                    //// Zoom 3, 4
                    if (!showCentimeterRuleNumber && this.ZoomFactor == 3 || this.ZoomFactor == 4)
                    {
                        //// Deal with left over
                        showCentimeterRuleNumber = tickValue % 100 == 0;
                    }

                    // Any tick still unlabelled gets a label when its value is a multiple of 500.
                    if (!showCentimeterRuleNumber)
                    {
                        //// Deal with left over
                        showCentimeterRuleNumber = tickValue % 500 == 0;
                    }

                    if (showCentimeterRuleNumber)
                    {
                        var tickText = new TextBlock { Text = tickValue.ToString("0") };
                        this.Children.Add(tickText);
                        tickText.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

                        setTickTextPosition(tickText, (int)(i - 1));
                    }
                }

                this.Children.Add(tick);
            }
        }

        /// <summary>
        /// Draws the ruler in inch.
        /// </summary>
        /// <param name="setTickPosition">The set tick position.</param>
        /// <param name="setTickTextPosition">The set tick text position.</param>
        private void DrawRulerInInch(Action<Line, double, double, double, double> setTickPosition, Action<TextBlock, int> setTickTextPosition)
        {
            // Each step adds 1 to realInchValue and spans INCH_TO_DPI_FACTOR * ZoomFactor pixels.
            // Tick and label choice below depends on that value modulo 3, 6 and 12.
            var rulerCellDistance = Constants.INCH_TO_DPI_FACTOR * (decimal)this.ZoomFactor;
            decimal rulerOffset = Math.Round(Convert.ToDecimal(this.GetRulerOffset(UnitMeasurement.Inch)));
            decimal rulerExtraLengh = RulerConstants.INCH_RULER_EXTRA_LENGTH * Convert.ToDecimal(this.ZoomFactor);

            decimal rulerMaxLength = Convert.ToDecimal(this.RulerLengthInDpi * this.ZoomFactor) + rulerExtraLengh;

            for (decimal i = 0; i < rulerMaxLength + rulerCellDistance; i += rulerCellDistance)
            {
                //// Draw tick
                var realInchValue = (i / rulerCellDistance) + rulerOffset;

                //// Drawing zoom 1-4
                decimal tickSize = 0;
                var displayValue = false;

                // From zoom 1 up to 5, ticks appear only at multiples of 6 (8 px) and 12 (12 px,
                // labelled).
                if (this.ZoomFactor >= 1 && this.ZoomFactor < 5)
                {
                    if (realInchValue % 6 == 0)
                    {
                        ////Cell 1 of 2
                        tickSize = 8;
                    }

                    if (realInchValue % 12 == 0)
                    {
                        tickSize = 12;
                        displayValue = true;
                    }
                }
                else if (this.ZoomFactor >= 5 && this.ZoomFactor < 9)
                {
                    //// Drawing zoom 5-8
                    if (realInchValue % 3 == 0)
                    {
                        tickSize = 4;
                    }

                    // Later tests override earlier ones, so a multiple of 12 ends up with the 12
                    // px tick.
                    if (realInchValue % 6 == 0)
                    {
                        tickSize = 8;
                        displayValue = true;
                    }

                    if (realInchValue % 12 == 0)
                    {
                        tickSize = 12;
                        displayValue = true;
                    }
                }
                else if (this.ZoomFactor >= 9 && this.ZoomFactor < 12)
                {
                    //// Drawing zoom 9-11
                    if (realInchValue % 3 == 0)
                    {
                        tickSize = 4;
                        displayValue = true;
                    }

                    if (realInchValue % 6 == 0)
                    {
                        tickSize = 8;
                        displayValue = true;
                    }

                    if (realInchValue % 12 == 0)
                    {
                        tickSize = 12;
                        displayValue = true;
                    }
                }
                else
                {
                    // Zoom 12 and above, and any zoom below 1, land here: every step gets at least
                    // a 4 px tick and a label.
                    tickSize = 4;
                    displayValue = true;

                    if (realInchValue % 6 == 0)
                    {
                        tickSize = 8;
                    }

                    if (realInchValue % 12 == 0)
                    {
                        tickSize = 12;
                    }
                }

                // A size of 0 means the value matched none of the tests for this zoom, so neither
                // a tick nor a label is drawn.
                if (tickSize == 0)
                {
                    continue;
                }

                var tick = new Line { Stroke = Brushes.Black, StrokeThickness = 1 };

                setTickPosition(tick, (int)i - 1, (int)i - 1, this.TICKS_OFFSETS - (double)tickSize, this.TICKS_OFFSETS + (double)tickSize);

                //// Draw Tick value
                //// PLEASE NOTE: don't draw value in the first ruler step, otherwise is going to be half value out of range
                if (i > 0 && displayValue)
                {
                    var tickText = new TextBlock { Text = realInchValue.ToString("0") };
                    this.Children.Add(tickText);
                    tickText.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

                    setTickTextPosition(tickText, (int)i - 1);
                }

                this.Children.Add(tick);
            }
        }

        /// <summary>
        /// Sets the vertical position of the tick text.
        /// </summary>
        /// <param name="tickText">The tick text.</param>
        /// <param name="position">The position.</param>
        private static void SetTickTextPositionVertical(TextBlock tickText, int position)
        {
            // The rotation turns about the text's top-left corner, so the rotated text runs upward
            // from Top by its own width. Setting Top to the position plus half the width centres
            // it on the tick: a width of 20 at position 100 gives Top 110, and the text spans from
            // 110 up to 90.
            tickText.RenderTransform = new RotateTransform { Angle = 270 };
            double textTop = position + (tickText.DesiredSize.Width / 2);
            Canvas.SetLeft(tickText, 8);
            Canvas.SetTop(tickText, textTop);
        }

        /// <summary>
        /// Sets the horizontal position of the tick text.
        /// </summary>
        /// <param name="tickText">The tick text.</param>
        /// <param name="position">The position.</param>
        private static void SetTickTextPositionHorizontal(TextBlock tickText, int position)
        {
            // Centres the label on the tick: a width of 18 at position 100 gives Left 91.
            double textLeft = Math.Round(position - (tickText.DesiredSize.Width / 2));
            Canvas.SetTop(tickText, 10);
            Canvas.SetLeft(tickText, textLeft);
        }

        /// <summary>
        /// Sets the tick position.
        /// </summary>
        /// <param name="tick">The tick.</param>
        /// <param name="x1">The x1.</param>
        /// <param name="x2">The x2.</param>
        /// <param name="y1">The y1.</param>
        /// <param name="y2">The y2.</param>
        private static void SetTickPosition(Line tick, double x1, double x2, double y1, double y2)
        {
            tick.X1 = x1;
            tick.X2 = x2;
            tick.Y1 = y1;
            tick.Y2 = y2;
        }

        /// <summary>
        /// Sets the tick position. Inverse of X1 and Y1 in reference to SetTickPosition
        /// </summary>
        /// <param name="tick">The tick.</param>
        /// <param name="x1">The x1.</param>
        /// <param name="x2">The x2.</param>
        /// <param name="y1">The y1.</param>
        /// <param name="y2">The y2.</param>
        public void SetTickPositionSwapped(Line tick, double x1, double x2, double y1, double y2)
        {
            // The along-ruler coordinates move into Y and the cross-ruler span moves into X, so
            // the same tick code draws horizontal ticks on the left ruler.
            SetTickPosition(tick, y1, y2, x1, x2);
        }

        /// <summary>
        /// Gets the ruler offset.
        /// </summary>
        /// <param name="desiredUnit">The desired unit.</param>
        /// <returns>Ruler offset in the desired unit</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Reviewed. Suppression is OK here.")]
        private double GetRulerOffset(UnitMeasurement desiredUnit)
        {
            // The pixel offset is converted to the unit, rounded to two decimals and negated, so a
            // converted offset of 1.234 yields -1.23. Callers round it further: meter keeps two
            // decimals, centimeter and millimeter truncate to a whole number, and inch rounds to a
            // whole number.
            double offset = Math.Round(UnitMeasurementHelper.ConvertDpiToUnitMeasurement(this.RulerOffsetInDpi, desiredUnit), 2) * -1;
            return offset;
        }
    }
}
