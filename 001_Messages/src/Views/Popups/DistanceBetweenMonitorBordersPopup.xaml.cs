/*
 * A modal dialog for editing the distance between monitor borders, shown in the unit loaded from
 * the user's preferences. The constructor sets both properties and then focuses the numeric box
 * with its text selected. PreviewKeyDown filters keystrokes using modifier flags, and PreviewKeyUp
 * clears those flags. Enter accepts the value and Escape cancels, through the same handlers as the
 * buttons. Pasting is limited to text.
 */
using Gu.Wpf.NumericInput;
using RaldaZa.Views.UISettings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SelraVio;

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// Interaktionslogik für DistanceBetweenMonitorBordersPopup.xaml
    /// </summary>
    public partial class DistanceBetweenMonitorBordersPopup : Window
    {
        /// <summary>
        /// These flags are static, so every instance of this window shares them.
        /// </summary>
        private static bool isCtrlKeyDown = false;
        private static bool isShiftKeyDown = false;
        private static bool isAltKeyDown = false;

        /// <summary>
        /// Millimeter is only the default; the constructor replaces it with the stored preference.
        /// </summary>
        public static readonly DependencyProperty PhysicalViewUnitMeasurementProperty = DependencyProperty.Register("PhysicalViewUnitMeasurement", typeof(UnitMeasurement), typeof(DistanceBetweenMonitorBordersPopup), new PropertyMetadata(UnitMeasurement.Millimeter));
        public static readonly DependencyProperty DistanceBetweenMonitorBordersProperty = DependencyProperty.Register("DistanceBetweenMonitorBorders", typeof(double), typeof(DistanceBetweenMonitorBordersPopup), new PropertyMetadata((double)0));

        public UnitMeasurement PhysicalViewUnitMeasurement
        {
            get { return (UnitMeasurement)GetValue(PhysicalViewUnitMeasurementProperty); }
            set { SetValue(PhysicalViewUnitMeasurementProperty, value); }
        }

        public double DistanceBetweenMonitorBorders
        {
            get { return (double)GetValue(DistanceBetweenMonitorBordersProperty); }
            set { SetValue(DistanceBetweenMonitorBordersProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceBetweenMonitorBordersPopup"/> class.
        /// </summary>
        public DistanceBetweenMonitorBordersPopup(double distanceBetweenMonitorBordersInMm)
        {
            this.PhysicalViewUnitMeasurement = UserPreferencesHelper.GetInstance().GetPhysicalViewUnitMeasurement();
            this.DistanceBetweenMonitorBorders = distanceBetweenMonitorBordersInMm;

            this.InitializeComponent();

            // These calls run after InitializeComponent because the named box exists only once the
            // XAML is loaded. Typing then replaces the whole initial value.
            this.DistanceBetweenMonitorBordersDoubleBox.SelectAll();
            this.DistanceBetweenMonitorBordersDoubleBox.Focus();
        }

        private void ButtonOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return true. Cancel leaves it unset, so
            // ShowDialog returns false.
            this.DialogResult = true;
            this.Close();
        }

        private void ButtonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void DistanceBetweenMonitorBordersDoubleBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            EventHandlerHelper.GenericDoubleBox_PreviewTextInput(sender, e);
        }

        private void DistanceBetweenMonitorBordersDoubleBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is DoubleBox)) return;

            DoubleBox doubleBox = sender as DoubleBox;

            // Ctrl and Shift are recomputed from the live modifier state on each key-down, so a
            // missed key-up cannot leave them stuck. Alt is not recomputed here; only PreviewKeyUp
            // clears it.
            isCtrlKeyDown = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            isShiftKeyDown = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

            //Allow Copy and Paste with Ctrl+A, Ctrl+C, Ctrl+V, Ctrl+X
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                isCtrlKeyDown = true;
                e.Handled = false;
                return;
            }

            //Prevents NAN values
            if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                // While isAltKeyDown stays set, the check below swallows every further key as
                // well.
                isAltKeyDown = true;
                e.Handled = true;
                return;
            }

            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                isShiftKeyDown = true;
                e.Handled = false;
                return;
            }

            // Only A, C, V and X pass with Ctrl held. Any other Ctrl chord falls through to the
            // modifier check and then to the numeric filter.
            if (isCtrlKeyDown && (e.Key == Key.A || e.Key == Key.C || e.Key == Key.V || e.Key == Key.X))
            {
                e.Handled = false;
                return;
            }

            // For example, Shift+Left passes so the user can extend a selection, while Shift+D5 is
            // swallowed.
            if (isAltKeyDown || isShiftKeyDown)
            {
                if (isShiftKeyDown && (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End))
                {
                    //Allow Shift Select and Shift Arrow Left / Right with Shift+Left, Shift+Right, Shift+Home, Shift+End
                    e.Handled = false;
                    return;
                }

                e.Handled = true;
                return;
            }

            //Allow Decimal >= 0 and Backspace Key with NumberKeyDown
            if (sender is DoubleBox)
            {
                // The Enter and Escape checks below still run after this helper, whatever it sets
                // on e.Handled.
                EventHandlerHelper.GenericDoubleBox_PreviewKeyDown(sender, e);
            }

            // Enter accepts the value only when the box has no validation error. With an error,
            // the key does nothing more here and the dialog stays open.
            if (e.Key == Key.Enter && !Validation.GetHasError(doubleBox))
            {
                //save it by return key too
                ButtonOk_Click(sender, null);
                return;
            }


            if (e.Key == Key.Escape)
            {
                // This closes the window without setting DialogResult, exactly like the Cancel
                // button.
                ButtonCancel_Click(sender, null);
            }
        }

        private void DistanceBetweenMonitorBordersDoubleBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            //disable Ctrl from LeftCtrl and RightCtrl with ALtGr Key too
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.RightAlt)
            {
                isCtrlKeyDown = false;
            }

            if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                isAltKeyDown = false;
            }

            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                isShiftKeyDown = false;
            }
        }

        private void DistanceBetweenMonitorBordersDoubleBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                // Text is handed to the shared helper with StringFormat.NineCharsFloatString. A
                // paste of any other data format is cancelled outright.
                EventHandlerHelper.GenericNumberBox_Pasting(sender, e, StringFormat.NineCharsFloatString);
            }
            else
            {
                e.CancelCommand();
            }
        }
    }
}
