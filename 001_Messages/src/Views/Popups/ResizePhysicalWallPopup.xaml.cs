/*
 * Edits the width and height of the active physical wall held by a DeviceWallModel data context.
 * The constructor loads the unit from user preferences and the current sizes into dependency
 * properties, then focuses the width box with its text selected. OK parses both boxes, converts
 * them from the model's view unit into the wall's own unit, and hands a new PhysicalWall to
 * SetPhysicalWallCommand. The preview key handlers track modifier keys in static flags to filter
 * keystrokes and turn Return into OK and Escape into Cancel, and pasting accepts only text.
 */
using RaldaZa.Properties;
using RaldaZa.ViewModel;
using RaldaZa.Views.UISettings;
using SelraVio;
using Gu.Wpf.NumericInput;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// Interaction logic for ResizePhysicalWallPopup.xaml
    /// </summary>
    public partial class ResizePhysicalWallPopup : Window
    {
        /// <summary>
        /// The defaults of Meter, 300 and 200 apply only until the constructor overwrites them from
        /// preferences and the active wall.
        /// </summary>
        public static readonly DependencyProperty PhysicalViewUnitMeasurementProperty = DependencyProperty.Register(nameof(PhysicalViewUnitMeasurement), typeof(UnitMeasurement), typeof(ResizePhysicalWallPopup), new PropertyMetadata(UnitMeasurement.Meter));
        public static readonly DependencyProperty PhysicalWallWidthProperty = DependencyProperty.Register(nameof(PhysicalWallWidth), typeof(double), typeof(ResizePhysicalWallPopup), new PropertyMetadata(Convert.ToDouble(300)));
        public static readonly DependencyProperty PhysicalWallHeightProperty = DependencyProperty.Register(nameof(PhysicalWallHeight), typeof(double), typeof(ResizePhysicalWallPopup), new PropertyMetadata(Convert.ToDouble(200)));

        public UnitMeasurement PhysicalViewUnitMeasurement
        {
            get => (UnitMeasurement)GetValue(PhysicalViewUnitMeasurementProperty);
            set => SetValue(PhysicalViewUnitMeasurementProperty, value);
        }

        public double PhysicalWallWidth
        {
            get => (double)GetValue(PhysicalWallWidthProperty);
            set => SetValue(PhysicalWallWidthProperty, value);
        }

        public double PhysicalWallHeight
        {
            get => (double)GetValue(PhysicalWallHeightProperty);
            set => SetValue(PhysicalWallHeightProperty, value);
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        public ResizePhysicalWallPopup()
        {
            // Set before InitializeComponent, so the unit is already in place when the XAML
            // content is created.
            PhysicalViewUnitMeasurement = UserPreferencesHelper.GetInstance().GetPhysicalViewUnitMeasurement();
            
            InitializeComponent();

            // Relies on DataContext being a DeviceWallModel once InitializeComponent has run; the
            // sizes are copied as stored on the wall, without unit conversion.
            var deviceWallModel = DataContext as DeviceWallModel;
            PhysicalWallWidth = deviceWallModel.ActivePhysicalWall.Width;
            PhysicalWallHeight = deviceWallModel.ActivePhysicalWall.Height;

            // Selecting the text before focusing lets the first keystroke replace the whole width.
            PhysicalWallWidthDoubleBox.SelectAll();
            PhysicalWallWidthDoubleBox.Focus();
        }

        /// <summary>
        /// Button OK event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            var deviceWallModel = DataContext as DeviceWallModel;

            var physicalWall = new PhysicalWall(deviceWallModel.ActivePhysicalWall);
            // The text is parsed with the invariant culture, so the decimal separator is a period;
            // the number is then converted from the model's view unit to the unit the active wall
            // is stored in.
            physicalWall.Width = UnitMeasurementHelper.ConvertToUnitMeasurement(Convert.ToDouble(PhysicalWallWidthDoubleBox.Text, CultureInfo.InvariantCulture), deviceWallModel.PhysicalViewUnitMeasurement, deviceWallModel.ActivePhysicalWall.UnitMeasurement);
            physicalWall.Height = UnitMeasurementHelper.ConvertToUnitMeasurement(Convert.ToDouble(PhysicalWallHeightDoubleBox.Text, CultureInfo.InvariantCulture), deviceWallModel.PhysicalViewUnitMeasurement, deviceWallModel.ActivePhysicalWall.UnitMeasurement);

            // The window closes whether or not the command accepts the new wall.
            if (deviceWallModel.SetPhysicalWallCommand.CanExecute(physicalWall))
            {
                deviceWallModel.SetPhysicalWallCommand.Execute(physicalWall);
            }

            Close();
        }

        /// <summary>
        /// Button Cancel event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// This DoubleBox PreviewTextInput event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhysicalWallSizeDoubleBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            EventHandlerHelper.GenericDoubleBox_PreviewTextInput(sender, e);
        }

        /// <summary>
        /// These are static, so every instance shares them and they keep their values from one
        /// opening of the popup to the next.
        /// </summary>
        private static bool isCtrlKeyDown = false;
        private static bool isShiftKeyDown = false;
        private static bool isAltKeyDown = false;

        /// <summary>
        /// This DoubleBox PreviewKeyDown event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhysicalWallSizeDoubleBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is DoubleBox doubleBox))
            {
                return;
            }

            // Ctrl and Shift are re-read from the keyboard on every key press, while the Alt flag
            // is only set by an Alt key down and cleared by its key up.
            isCtrlKeyDown = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            isShiftKeyDown = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

            // Bare modifier keys end here: Ctrl and Shift pass through to the box, and Alt is
            // swallowed.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                isCtrlKeyDown = true;
                e.Handled = false; // Do not handle Ctrl key, because combining it with another key may be useful
                return;
            }
            else if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                isAltKeyDown = true;
                e.Handled = true; // Handle Alt key, because it consumes keys
                return;
            }
            else if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                isShiftKeyDown = true;
                e.Handled = false;
                return;
            }

            if (isCtrlKeyDown)
            {
                // Allow Ctrl + A, Ctrl + C, Ctrl + V, Ctrl + X keyboard shortcuts
                if (e.Key == Key.A || e.Key == Key.C || e.Key == Key.V || e.Key == Key.X)
                {
                    e.Handled = false; // This key combination is valid, pass it on.
                    return;
                }
            }

            // While Alt or Shift is held, every key is blocked except Shift with Left, Right, Home
            // or End; for example Shift+End extends the selection, but Shift+5 is swallowed.
            if (isAltKeyDown || isShiftKeyDown)
            {
                if (isShiftKeyDown)
                {
                    if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End)
                    {
                        e.Handled = false; // Allow Shift-Left, Shift-Right, Shift-Home, Shift-End
                        return;
                    }
                }

                e.Handled = true;
                return;
            }

            // Always true here, since senders that are not a DoubleBox returned at the top.
            if (sender is DoubleBox)
            {
                EventHandlerHelper.GenericDoubleBox_PreviewKeyDown(sender, e);
            }

            // Validate and process input on Return key pressed
            if (e.Key == Key.Return && !Validation.GetHasError(doubleBox))
            {
                ButtonOk_Click(sender, null);
                return;
            }
            // Form cancels itself on Esc
            else if (e.Key == Key.Escape)
            {
                ButtonCancel_Click(sender, null);
            }
        }

        /// <summary>
        /// This DoubleBox PreviewKeyUp event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhysicalWallSizeDoubleBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Releasing RightAlt clears both the Ctrl and the Alt flag.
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

        /// <summary>
        /// This DoubleBox Pasting event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhysicalWallSizeDoubleBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only a text paste reaches the shared handler, which gets the nine-character float
            // format; any other clipboard content cancels the paste.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                EventHandlerHelper.GenericNumberBox_Pasting(sender, e, StringFormat.NineCharsFloatString);
            }
            else
            {
                e.CancelCommand();
            }
        }
    }
}
