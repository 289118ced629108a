using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using QH2GOLogger;
using RaldaZa.Converters;
using RaldaZa.ViewModel;
using RaldaZa.Views.Components.DeviceConfigComponents;
using SelraVio;
using Gu.Wpf.NumericInput;

namespace RaldaZa.Views.Controls
{
    /// <summary>
    /// Interaction logic for OutputConfigControl.xaml
    /// </summary>
    // ReSharper disable RedundantExtendsListEntry
    public partial class OutputConfigControl : UserControl
        // ReSharper restore RedundantExtendsListEntry
    {
        public OutputConfigControl()
        {
            InitializeComponent();

            // The timer debounces bezel changes. Each change restarts a 100 ms wait, so
            // SetBezelCommand runs once, 100 ms after the last change. For example, changes at 0,
            // 50 and 120 ms lead to one send at about 220 ms.
            bezelAdjustmentTimer = new DispatcherTimer();
            bezelAdjustmentTimer.Tick += BezelAdjustmentTimer_Tick;
            // Set the timer interval before re send the bezel values.
            bezelAdjustmentTimer.Interval = TimeSpan.FromMilliseconds(100);

            // The position boxes are refilled from each new OutputConfig when the DataContext
            // changes.
            DataContextChanged += (sender, e) => ShowMonitorPosition();
        }

        /// <summary>
        /// Shows the monitor position of the output, in the physical view unit of measurement.
        /// </summary>
        private void ShowMonitorPosition()
        {
            // The model stores positions in millimetres, and the boxes show them in
            // PhysicalViewUnitMeasurement (centimetres by default). For example, 1500 mm shows as
            // 150 cm.
            if (DataContext is OutputConfig outputConfig && outputConfig.MonitorConfig != null)
            {
                MonitorLeftPositionDoubleBox.Value = UnitMeasurementHelper.ConvertToUnitMeasurement(outputConfig.MonitorConfig.LeftPositionOnWallInMm,
                    UnitMeasurement.Millimeter, PhysicalViewUnitMeasurement);
                MonitorTopPositionDoubleBox.Value = UnitMeasurementHelper.ConvertToUnitMeasurement(outputConfig.MonitorConfig.TopPositionOnWallInMm,
                    UnitMeasurement.Millimeter, PhysicalViewUnitMeasurement);
            }
        }

        public List<string> OutputDetailTimingsNames
        {
            get => (List<string>)GetValue(OutputDetailTimingsNamesProperty);
            set => SetValue(OutputDetailTimingsNamesProperty, value);
        }

        public static readonly DependencyProperty OutputDetailTimingsNamesProperty = DependencyProperty.Register(
            "OutputDetailTimingsNames", typeof(List<string>), typeof(OutputConfigControl), new PropertyMetadata(default(List<string>)));

        public bool IsBezelSettingInLiveMode
        {
            get => (bool)GetValue(IsBezelSettingInLiveModeProperty);
            set => SetValue(IsBezelSettingInLiveModeProperty, value);
        }

        public static readonly DependencyProperty IsBezelSettingInLiveModeProperty = DependencyProperty.Register(
            "IsBezelSettingInLiveMode", typeof(bool), typeof(OutputConfigControl), new PropertyMetadata(false));

        /// <summary>
        /// Preview_Key down handler to prevent unwanted characters in the <see cref="IntBox"/> and <see cref="DoubleBox"/> controls.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void NumericBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is IntBox) && !(sender is DoubleBox))
            {
                return;
            }

            // Ctrl and Shift are re-read from Keyboard.Modifiers on every key, so a key-up missed
            // elsewhere cannot leave them stuck. Alt is not re-read. These flags are static and
            // shared by every instance of this control.
            isCtrlKeyDown = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            isShiftKeyDown = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                isCtrlKeyDown = true;
                e.Handled = false;
                return;
            }

            // A lone Alt press is swallowed here. While isAltKeyDown stays set, every later key is
            // blocked by the check below.
            if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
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

            if (isCtrlKeyDown)
            {
                // Ctrl+A, C, V and X pass through for select, copy, paste and cut. Pasted text is
                // then checked by the Pasting handlers. Other Ctrl combinations continue to the
                // checks below.
                if (e.Key == Key.A || e.Key == Key.C ||
                    e.Key == Key.V || e.Key == Key.X)
                {
                    e.Handled = false;
                    return;
                }
            }

            // While Alt or Shift is down, every key is blocked except Shift with Left, Right, Home
            // or End, which extend the selection.
            if (isAltKeyDown || isShiftKeyDown)
            {
                if (isShiftKeyDown)
                {
                    if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End)
                    {
                        e.Handled = false;
                        return;
                    }
                }
                e.Handled = true;
                return;
            }

            // Bezel boxes are recognised by "Bezel" in their name. Up and Down step by 1 only
            // within MinValue to MaxValue. With Value 0 and MinValue 0, Down does nothing. With a
            // null Value the sum is null, the comparison fails and nothing changes.
            if (sender is IntBox box)
            {
                // Test if the current control is one of the bezel intbox.
                if (box.Name.Contains("Bezel"))
                {
                    if ((e.Key == Key.Up) || (e.Key == Key.Down))
                        
                    {
                        int? intResult = e.Key == Key.Down ? box.Value - 1 : (int?)null;
                        if (e.Key == Key.Down && intResult >= box.MinValue)
                        {
                            box.Value = box.Value - 1;
                        }
                        else
                        {
                            intResult = e.Key == Key.Up ? box.Value + 1 : (int?)null;
                            if ((e.Key == Key.Up) && (intResult <= box.MaxValue))
                            {
                                box.Value = box.Value + 1;
                            }
                        }
                        // The arrow key is handled so the generic helper does not process it as
                        // well.
                        e.Handled = true;
                        return;
                    }
                }
            }

            // ReSharper disable once ConvertIfStatementToReturnStatement
            if (sender is IntBox)
            {
                EventHandlerHelper.GenericIntBox_PreviewKeyDown(sender, e);
            }
            else if (sender is DoubleBox)
            {
                EventHandlerHelper.GenericDoubleBox_PreviewKeyDown(sender, e);
            }
        }

        /// <summary>
        /// Preview_Key down handler to handle to detect only key up on control key.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void NumericBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Key-up only clears the flags. It never marks the event handled.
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
        /// Event handler for check the <see cref="IntBox"/> content after pasting.
        /// <para>No special type format is required</para>
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="DataObjectPastingEventArgs" /> instance containing the event data.</param>
        private void IntBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data may be pasted, checked against the SixCharsIntegerString format.
            // Any other data format cancels the paste.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                EventHandlerHelper.GenericNumberBox_Pasting(sender, e, StringFormat.SixCharsIntegerString);
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Event handler for check the <see cref="IntBox"/> content after pasting.
        /// <para>Require only positive or 0 integer.</para>
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="DataObjectPastingEventArgs" /> instance containing the event data.</param>
        private void PositiveIntBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // The same check as IntBox_Pasting, but with the positive-only format.
                EventHandlerHelper.GenericNumberBox_Pasting(sender, e, StringFormat.SixCharsPositiveIntegerString);
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Event handler for check the <see cref="TextBox"/> content after pasting.
        /// <para>Only integer are required.</para>
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="DataObjectPastingEventArgs" /> instance containing the event data.</param>
        private void TextBoxInteger_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                EventHandlerHelper.GenericNumericTextBox_Pasting(sender, e, StringFormat.SixCharsIntegerString, out _, out _);
            }
            else
            {
                e.CancelCommand();
            }
        }
        
        /// <summary>
        /// Bezel value changed event handler.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The <see cref="ValueChangedEventArgs{Int32?}"/> instance containing the event data.</param>
        private void BezelValueChanged(object sender, ValueChangedEventArgs<int?> e)
        {
            // Prevent the update when we are updading model value.
            if (!bezelValueChangedEventHandlerEnabled)
            {
                return;
            }

            if (!(sender is IntBox))
            {
                return;
            }

            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            string name = (sender as IntBox).Name;
            // ReSharper disable once AssignNullToNotNullAttribute
            OutputConfig outputConfig = DataContext as OutputConfig;
            if (outputConfig == null)
            {
                return;
            }

            // This guard stops re-entry. Anything AdjustBezelCommand writes back into the bezel
            // boxes raises ValueChanged again, and that call returns at once.
            bezelValueChangedEventHandlerEnabled = false;

            try
            {
                // The selected combo item is a localized value. Converting it back yields the
                // AdjustmentMode enum.
                AdjustmentMode mode = (AdjustmentMode)
                languageResourceConverter.ConvertBack(AdjustmentModeComboBox.SelectedItem, null, true, null);
                // Any box that is not the left, top or right box is treated as the bottom bezel.
                BezelType type = name == BezelLeft.Name ? BezelType.Left :
                    name == BezelTop.Name ? BezelType.Top :
                    name == BezelRight.Name ? BezelType.Right : BezelType.Bottom;
                // Send this information to model.
                Tuple<string, BezelType, AdjustmentMode> cfgTuple = new Tuple<string, BezelType, AdjustmentMode>(outputConfig.Id.ToString(), type, mode);
                parent.AdjustBezelCommand.Execute(cfgTuple);

                // Stopping and then starting restarts the full 100 ms interval.
                if (bezelAdjustmentTimer.IsEnabled)
                {
                    // Restart timer
                    bezelAdjustmentTimer.Stop();
                }
                bezelAdjustmentTimer.Start();
            }
            catch (Exception ex)
            {
                this.Log().Fatal(SelraVio.Utils.GetCurrentMethodName() + " : " + ex);
            }

            // The guard is reset after the catch, so a failing command still leaves the handler
            // enabled for the next change.
            bezelValueChangedEventHandlerEnabled = true;
        }

        private void BezelAdjustmentTimer_Tick(object sender, EventArgs e)
        {
            // If no parent is found, the resulting exception is caught and logged. The timer is
            // stopped either way, so each burst of changes sends at most one set command.
            OutputSettingsModel parent = GetParentDataContext();

            try
            {
                parent.SetBezelCommand.Execute(null);
            }
            catch (Exception ei)
            {
                this.Log().Fatal(SelraVio.Utils.GetCurrentMethodName() + " : " + ei);
            }

            bezelAdjustmentTimer.Stop();
        }

        /// <summary>
        /// Preview_Key down handler intended to apply the <see cref="IntBox"/> source rectangle near output updated by the keyboard <see cref="Key.Return"/>.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void SourceRectangle_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is IntBox))
            {
                return;
            }

            IntBox box = sender as IntBox;

            if (e.Key == Key.Return)
            {
                // We need to be sure that all values are synced.
                if (Validation.GetHasError(box))
                {
                    return;
                }
                // Return re-sends the rectangle, even when the value did not change.
                box.Text = box.Value.ToString();

                OutputSettingsModel parent = GetParentDataContext();
                if (parent == null)
                {
                    return;
                }

                if (OutputLeftIntBox.Value == null || OutputTopIntBox.Value == null ||
                    OutputWidthIntBox.Value == null || OutputHeightIntBox.Value == null)
                {
                    return;
                }

                SimpleRectangle rectangle = new SimpleRectangle(OutputLeftIntBox.Value.Value,
                    OutputTopIntBox.Value.Value, OutputWidthIntBox.Value.Value, OutputHeightIntBox.Value.Value);
                parent.SetSourceRectangleCommand.Execute(rectangle);
            }
        }

        /// <summary>
        /// Validation rule error event handler. Only for IntBox.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="ValidationErrorEventArgs" /> instance containing the event data.</param>
        private void OutputRectangleIntBox_Error(object sender, ValidationErrorEventArgs e)
        {
            IntBox box = sender as IntBox;

            if (Validation.GetHasError(box))
            {
                // The first validation rule is taken as the parse rule. Any other failing rule is
                // reported as out of range, which needs MinValue and MaxValue to be set.
                if (e.Error.RuleInError == box.ValidationRules.ElementAt(0))
                {
                    box.ToolTip = Application.Current.Resources["RsCanParseNumericError"];
                }
                else
                {
                    box.ToolTip = string.Format((string)Application.Current.Resources["RsOutOfRangeNumericError"], box.MinValue.Value, box.MaxValue.Value);
                }
            }
            else
            {
                box.ToolTip = null;
            }
        }

        /// <summary>
        /// Event handler for IntBox when losting focus to reset value if error before.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SourceRectangleIntBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is IntBox))
            {
                return;
            }
            IntBox box = sender as IntBox;
            // On leaving an invalid box, it reverts to the model's source rectangle value. The
            // cast to int truncates, so 12.7 becomes 12. The box is matched by its name.
            if (Validation.GetHasError(box))
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                OutputConfig outputConfig = (DataContext as OutputConfig);

                if (box.Name == OutputLeftIntBox.Name)
                {
                    box.Value = (int)outputConfig.SourceRectangle.Left;
                }
                if (box.Name == OutputTopIntBox.Name)
                {
                    box.Value = (int)outputConfig.SourceRectangle.Top;
                }
                if (box.Name == OutputWidthIntBox.Name)
                {
                    box.Value = (int) outputConfig.SourceRectangle.Width;
                }
                if (box.Name == OutputHeightIntBox.Name)
                {
                    box.Value = (int) outputConfig.SourceRectangle.Height;
                }

                // We need to be sure that all values are synced.
                box.Text = box.Value.ToString();
                return;
            }
        }

        /// <summary>
        /// <see cref="IntBox"/> value changed event handler intended to apply the <see cref="IntBox"/> source rectangle near output.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="ValueChangedEventArgs{Int32?}"/> instance containing the event data.</param>
        private void OutputRectangleIntBox_ValueChanged(object sender, ValueChangedEventArgs<int?> e)
        {
            // Get the <see cref="IntBox"/>.
            IntBox box = sender as IntBox;

            if (box == null)
            {
                return;
            }

            // Avoiding update if only editing the value field.
            if (!box.IsKeyboardFocused)
            {
                return;
            }

            // We need to be sure that all values are synced.
            if (Validation.GetHasError(box))
            {
                return;
            }
            // ReSharper disable once RedundantToStringCall
            box.Text = box.Value.ToString();

            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            // All four boxes must hold a value. If any is empty, the rectangle is not sent.
            if (OutputLeftIntBox.Value == null || OutputTopIntBox.Value == null ||
                OutputWidthIntBox.Value == null || OutputHeightIntBox.Value == null)
            {
                return;
            }

            SimpleRectangle rectangle = new SimpleRectangle(OutputLeftIntBox.Value.Value,
                OutputTopIntBox.Value.Value, OutputWidthIntBox.Value.Value, OutputHeightIntBox.Value.Value);
            parent.SetSourceRectangleCommand.Execute(rectangle);
        }

        /// <summary>
        /// Output rotation event handler.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void OutputRotationChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only selections made with the drop-down open count as user choices. Programmatic
            // changes, and keyboard changes on a closed box, are ignored.
            if (!OutputRotationComboBox.IsDropDownOpen)
            {
                return;
            }

            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            // Items are ComboBoxItems with numeric text, such as "90" for 90. The localized "none"
            // entry maps to 0. Any other text makes int.Parse throw.
            string selectedValue = (e.AddedItems[0] as ComboBoxItem).Content as string;
            int rotation = 0;
            if (selectedValue != (string) Application.Current.Resources["RsNone"])
            {
                rotation = int.Parse(selectedValue);
            }
            parent.SetOutputRotationCommand.Execute(rotation);
        }

        /// <summary>
        /// Gets the output settings data context of the parent panel.
        /// </summary>
        /// <returns>The parent <see cref="OutputSettingsModel"/>, or null if there is none.</returns>
        private OutputSettingsModel GetParentDataContext()
        {
            // The parent model is cached after the first successful lookup and kept even if the
            // control is moved. A null result is not cached, so the lookup is retried on the next
            // call.
            if (parentDataContext != null)
            {
                return parentDataContext;
            }

            OutputSettingsPanel panel = Utils.FindVisualParent<OutputSettingsPanel>(this);
            if (panel == null)
            {
                return null;
            }

            parentDataContext = panel.DataContext as OutputSettingsModel;
            return parentDataContext;
        }

        /// <summary>
        /// Display mode selection changed event handler to apply selected item.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void DisplayModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!DisplayModeComboBox.IsDropDownOpen)
            {
                return;
            }

            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            string displayMode = DisplayModeComboBox.SelectedItem as string;
            parent.SetDisplayModeCommand.Execute(displayMode);
        }

        /// <summary>
        /// Force output mode checkbox selection changed event handler to apply selected item.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ForceOutputModeCheckbox_Click(object sender, RoutedEventArgs e)
        {
            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            // IsChecked.Value assumes a two-state checkbox. An indeterminate state would throw.
            parent.SetForceOutputModeCommand.Execute(ForceOutputModeCheckbox.IsChecked.Value);
        }

        /// <summary>
        /// OutputState check box state changed event handler.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void OutputStateCheckBox_Click(object sender, RoutedEventArgs e)
        {
            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            parent.SetSelectedOutputStateCommand.Execute(OutputStateCheckBox.IsChecked.Value);
        }

        /// <summary>
        /// PinSourceEnabled check box state changed event handler.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void PinSourceCheckBox_Click(object sender, RoutedEventArgs e)
        {
            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            parent.SetPinSourceStateCommand.Execute(PinSourceCheckBox.IsChecked.Value);
        }

        private void ResetOutputSizeButton_Click(object sender, RoutedEventArgs e)
        {
            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }
            parent.ResetOutputSizeCommand.Execute(null);
            }

        private void LiveModeToogleButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }
            // Preview mouse-down fires before the toggle flips, so the negated current state is
            // the state it is about to take. A null IsChecked stays null.
            parent.SetSourceAdjustmentLiveModeCommand.Execute(!LiveModeToogleButton.IsChecked);
        }

        /// <summary>
        /// Output source rectangle expander state.
        /// </summary>
        public ExpanderState OutputSourceRectExpanderState
        {
            get => (ExpanderState)GetValue(OutputSourceRectExpanderStateProperty);
            set => SetValue(OutputSourceRectExpanderStateProperty, value);
        }

        public static readonly DependencyProperty OutputSourceRectExpanderStateProperty =
            DependencyProperty.Register("OutputSourceRectExpanderState", typeof(ExpanderState), typeof(OutputConfigControl),
                new PropertyMetadata(ExpanderState.Expanded));

        /// <summary>
        /// Bezel management expander state.
        /// </summary>
        public ExpanderState OutputBezelManagementExpanderState
        {
            get => (ExpanderState)GetValue(OutputBezelManagementExpanderStateProperty);
            set => SetValue(OutputBezelManagementExpanderStateProperty, value);
        }

        public static readonly DependencyProperty OutputBezelManagementExpanderStateProperty =
            DependencyProperty.Register("OutputBezelManagementExpanderState", typeof(ExpanderState), typeof(OutputConfigControl),
                new PropertyMetadata(ExpanderState.Expanded));

        /// <summary>
        /// Monitor management expander state.
        /// </summary>
        public ExpanderState OutputMonitorManagementExpanderState
        {
            get => (ExpanderState)GetValue(OutputMonitorManagementExpanderStateProperty);
            set => SetValue(OutputMonitorManagementExpanderStateProperty, value);
        }

        public static readonly DependencyProperty OutputMonitorManagementExpanderStateProperty =
            DependencyProperty.Register("OutputMonitorManagementExpanderState", typeof(ExpanderState), typeof(OutputConfigControl),
                new PropertyMetadata(ExpanderState.Expanded));

        /// <summary>
        /// Audio setting expander state.
        /// </summary>
        public ExpanderState OutputAudioSettingsExpanderState
        {
            get => (ExpanderState)GetValue(OutputAudioSettingsExpanderStateProperty);
            set => SetValue(OutputAudioSettingsExpanderStateProperty, value);
        }

        public static readonly DependencyProperty OutputAudioSettingsExpanderStateProperty =
            DependencyProperty.Register("OutputAudioSettingsExpanderState", typeof(ExpanderState), typeof(OutputConfigControl),
                new PropertyMetadata(ExpanderState.Expanded));

        /// <summary>
        /// MonitorInfo DB collection series property.
        /// </summary>
        public ObservableCollection<string> MonitorManufacturerDB
        {
            get => (ObservableCollection<string>)GetValue(MonitorManufacturerDBProperty);
            set => SetValue(MonitorManufacturerDBProperty, value);
        }

        public static readonly DependencyProperty MonitorManufacturerDBProperty = DependencyProperty.Register(
            "MonitorManufacturerDB", typeof(ObservableCollection<string>), typeof(OutputConfigControl), new PropertyMetadata(default(ObservableCollection<string>)));

        /// <summary>
        /// MonitorInfo DB series property.
        /// </summary>
        public ObservableCollection<MonitorInfo> MonitorDB
        {
            get => (ObservableCollection<MonitorInfo>)GetValue(MonitorDBProperty);
            set => SetValue(MonitorDBProperty, value);
        }

        public static readonly DependencyProperty MonitorDBProperty = DependencyProperty.Register(
            "MonitorDB", typeof(ObservableCollection<MonitorInfo>), typeof(OutputConfigControl), new PropertyMetadata(default(ObservableCollection<MonitorInfo>)));

        public string ActivePhysicalDeviceId
        {
            get => (string)GetValue(ActivePhysicalDeviceIdProperty);
            set => SetValue(ActivePhysicalDeviceIdProperty, value);
        }

        public static readonly DependencyProperty ActivePhysicalDeviceIdProperty = DependencyProperty.Register("ActivePhysicalDeviceId", typeof(string), typeof(OutputConfigControl), new PropertyMetadata(String.Empty));

        public List<AdjustmentMode> AdjustmentModeValues
        {
            get => (List<AdjustmentMode>)GetValue(AdjustmentModeValuesProperty);
            set => SetValue(AdjustmentModeValuesProperty, value);
        }

        public static readonly DependencyProperty AdjustmentModeValuesProperty = DependencyProperty.Register(
            "AdjustmentModeValues", typeof(List<AdjustmentMode>), typeof(OutputConfigControl), new PropertyMetadata(default(List<AdjustmentMode>)));

        /// <summary>
        /// CollectionViewSource filter event handler intended to make a model filter by manufacturer.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="FilterEventArgs" /> instance containing the event data.</param>
        private void CvsMonitorDBModel_Filter(object sender, FilterEventArgs e)
        {
            // Items are rejected by default. Only monitors whose manufacturer equals the selected
            // one are accepted, ignoring case under the current culture.
            e.Accepted = false;
            MonitorInfo monitor = e.Item as MonitorInfo;
            if (monitor?.Manufacturer == null || MonitorManufacturerComboBox.SelectedItem == null)
            {
                return;
            }

            if (monitor.Manufacturer.Equals(MonitorManufacturerComboBox.SelectedItem.ToString(), StringComparison.CurrentCultureIgnoreCase))
            {
                e.Accepted = true;
            }
        }

        /// <summary>
        /// Monitor manufacturer comboBox selection changed event handler intended to refresh model collection view for comboBox.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void MonitorManufacturerComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CollectionViewSource source = this.Resources["CvsMonitorDBModel"] as CollectionViewSource;
            if (source.View == null)
            {
                return;
            }
            // Refresh re-runs the filter so the model list follows the selected manufacturer.
            source.View.Refresh();
        }

        /// <summary>
        /// Monitor model comboBox selection changed event handler to prevent error selection.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void MonitorModelComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OutputConfig outputConfig = DataContext as OutputConfig;
            if (outputConfig == null)
            {
                return;
            }

            if (MonitorManufacturerComboBox.SelectedItem == null)
            {
                return;
            }

            // With neither drop-down open, the change did not come from the user. If the model
            // selection moved away from the configured monitor, it is put back by finding the same
            // Id in the underlying collection. This assumes MonitorConfig and its MonitorInfo are
            // set.
            if (!MonitorModelComboBox.IsDropDownOpen && !MonitorManufacturerComboBox.IsDropDownOpen)
            {
                // To prevent the monitor manufacturer comboBox to be erase, we have to handle something.
                if (MonitorModelComboBox.SelectedItem != null && !MonitorModelComboBox.SelectedItem.Equals(outputConfig.MonitorConfig.MonitorInfo))
                {
                    ObservableCollection<MonitorInfo> source = ((MonitorModelComboBox.Items.SourceCollection as CollectionView)?.SourceCollection) as ObservableCollection<MonitorInfo>;
                    if (source != null)
                    {
                        MonitorInfo monitor = source.FirstOrDefault(info => info.Id.Equals(outputConfig.MonitorConfig.MonitorInfo.Id));
                        if (monitor != null)
                        {
                            MonitorModelComboBox.SelectedItem = monitor;
                        }
                    }
                }
                return;
            }
            
            // Check if selection has changed.
            if (MonitorModelComboBox.SelectedItem == outputConfig.MonitorConfig.MonitorInfo)
            {
                return;
            }

            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            // The monitor is looked up again in MonitorDB by manufacturer and model, ignoring
            // case. First throws if no entry matches.
            MonitorInfo monitorInfo = MonitorDB.First(x => x.Manufacturer.Equals(MonitorManufacturerComboBox.SelectedItem.ToString(), StringComparison.CurrentCultureIgnoreCase) &&
                                            x.Model.Equals(((MonitorInfo)MonitorModelComboBox.SelectedItem).Model, StringComparison.CurrentCultureIgnoreCase));
            parent.SetOutputMonitorInfoCommand.Execute(monitorInfo);
        }

        /// <summary>
        /// Monitor manufacturer comboBox KeyDown event handler to disable up/down key press. It can be very confusing.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void MonitorManufacturerComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Every key is marked handled, not only Up and Down, so this combo box gets no
            // keyboard input.
            e.Handled = true;
        }

        /// <summary>
        /// Monitor model comboBox KeyDown event handler to disable up/down key press. It can be very confusing.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void MonitorModelComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // As above, every key is swallowed.
            e.Handled = true;
        }

        /// <summary>
        /// MOnitor rotation comboBox selection changed event handler to apply selected item.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void MonitorRotationComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!MonitorRotationComboBox.IsDropDownOpen)
            {
                return;
            }

            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            // The rotation comes from the item's Tag, which must parse as an int.
            int selectedValue = int.Parse((MonitorRotationComboBox.SelectedItem as ComboBoxItem).Tag.ToString());
            parent.SetMonitorRotationCommand.Execute(selectedValue);
        }

        /// <summary>
        /// Event hander to prevent weird preview text input in the <see cref="DoubleBox"/>. 
        /// <para>It's simpler to use a regex expression.</para>
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs" /> instance containing the event data.</param>
        private void DoubleBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            EventHandlerHelper.GenericDoubleBox_PreviewTextInput(sender, e);
        }

        /// <summary>
        /// Event handler for check the <see cref="DoubleBox"/> content after pasting.
        /// <para>Require only positive double</para>
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="DataObjectPastingEventArgs" /> instance containing the event data.</param>
        private void DoubleBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                EventHandlerHelper.GenericNumberBox_Pasting(sender, e, StringFormat.NineCharsPositiveFloatString);
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Monitor position, with <see cref="DoubleBox"/>, lost focus event handler to deal with the displayed string if the last edition fail validation.
        /// </summary>
        /// <param name="sender">The sender <see cref="object" />.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void MonitorPositionDoubleBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is DoubleBox))
            {
                return;
            }
            DoubleBox box = sender as DoubleBox;
            // ReSharper disable once AssignNullToNotNullAttribute
            OutputConfig outputConfig = DataContext as OutputConfig;
            // After an invalid edit, the box reverts to the model position converted from
            // millimetres to the current unit.
            if (Validation.GetHasError(box))
            {
                if (box.Name == MonitorLeftPositionDoubleBox.Name)
                {
                    box.Value = UnitMeasurementHelper.ConvertToUnitMeasurement(outputConfig.MonitorConfig.LeftPositionOnWallInMm,
                        UnitMeasurement.Millimeter, PhysicalViewUnitMeasurement);
                }
                if (box.Name == MonitorTopPositionDoubleBox.Name)
                {
                    box.Value = UnitMeasurementHelper.ConvertToUnitMeasurement(outputConfig.MonitorConfig.TopPositionOnWallInMm,
                        UnitMeasurement.Millimeter, PhysicalViewUnitMeasurement);
                }
                return;
            }
        }

        /// <summary>
        /// Monitor positions, with<see cref="DoubleBox"/> , value changed event handler to apply the value in model.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The  <see cref="ValueChangedEventArgs{Double?}"/> instance containing the event data.</param>
        private void MonitorPosition_Changed(object sender, ValueChangedEventArgs<double?> e)
        {
            DoubleBox box = sender as DoubleBox;

            if (box == null)
            {
                return;
            }

            // Avoiding update if only editing the value field.
            if (!box.IsKeyboardFocused)
            {
                return;
            }

            if (Validation.GetHasError(box))
            {
                return;
            }

            // Handle a proper double DB value.
            if (SelraVio.Utils.GetDecimalDigitsCount(box.Value.Value) > 2)
            {
                box.Value = (Math.Truncate(box.Value.Value * 100) / 100);
                // Revalidation is done automatically.
                box.Text = box.Value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                return;
            }

            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            Point phyPoint = new Point();
            // Get the main values from left and top controls.
            phyPoint.X = UnitMeasurementHelper.ConvertToMillimeter(MonitorLeftPositionDoubleBox.Value.Value, PhysicalViewUnitMeasurement);
            phyPoint.Y = UnitMeasurementHelper.ConvertToMillimeter(MonitorTopPositionDoubleBox.Value.Value, PhysicalViewUnitMeasurement);
            // Millimetres are truncated to two decimals. For example, 12.34 in inches gives
            // 313.436 mm, which becomes 313.43.
            phyPoint.X = Math.Truncate(phyPoint.X*100)/100;
            phyPoint.Y = Math.Truncate(phyPoint.Y* 100)/100;
            // Apply these values to the model.
            parent.SetMonitorPositionInMmCommand.Execute(phyPoint);
        }

        /// <summary>
        /// Monitor positions, <see cref="DoubleBox"/> , validation error event handler intended to display eventual validation error.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The <see cref="ValidationErrorEventArgs" /> instance containing the event data.</param>
        private void MonitorPositionDoubleBox_Error(object sender, ValidationErrorEventArgs e)
        {
            DoubleBox box = sender as DoubleBox;

            if (Validation.GetHasError(box))
            {
                if (e.Error.RuleInError == box.ValidationRules.ElementAt(0))
                {
                    box.ToolTip = Application.Current.Resources["RsCanParseNumericError"];
                }
                else
                {
                    // Bounds are shown truncated to two decimals with '.', so 99.999 shows as
                    // "99.99".
                    var minValue = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.00}",(Math.Truncate(box.MinValue.Value * 100)/ 100));
                    var maxValue = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.00}",(Math.Truncate(box.MaxValue.Value * 100) / 100));
                    box.ToolTip = string.Format((string)Application.Current.Resources["RsOutOfRangeNumericError"],
                        minValue, maxValue);
                }
            }
            else
            {
                box.ToolTip = null;
            }
        }

        /// <summary>
        /// Audio state button event handler.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void AudioCheckBox_Click(object sender, RoutedEventArgs e)
        {
            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            parent.SetSelectedAudioOutputStateCommand.Execute(AudioOutputStateCheckBox.IsChecked.Value);
        }

        /// <summary>
        /// Audio output delay mouse state button event handler intended to apply the final audio delay.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void AudioOutputDelaySlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OutputSettingsModel parent = GetParentDataContext();
            if (parent == null)
            {
                return;
            }

            // The delay is sent only on mouse release, not for each step of a drag. The cast
            // truncates, so 12.8 becomes 12. Keyboard changes to the slider are not sent here.
            parent.SetSelectedAudioOutputDelayCommand.Execute((int)AudioOutputDelaySlider.Value);
        }
        
        public UnitMeasurement PhysicalViewUnitMeasurement
        {
            get => (UnitMeasurement)GetValue(PhysicalViewUnitMeasurementProperty);
            set => SetValue(PhysicalViewUnitMeasurementProperty, value);
        }

        public static readonly DependencyProperty PhysicalViewUnitMeasurementProperty =
            DependencyProperty.Register("PhysicalViewUnitMeasurement", typeof(UnitMeasurement), typeof(OutputConfigControl),
                new PropertyMetadata(UnitMeasurement.Centimeter));


        public bool AreMonitorsGrouped
        {
            get => (bool)GetValue(AreMonitorsGroupedProperty);
            set => SetValue(AreMonitorsGroupedProperty, value);
        }

        public static readonly DependencyProperty AreMonitorsGroupedProperty =
            DependencyProperty.Register("AreMonitorsGrouped", typeof(bool), typeof(OutputConfigControl),
                new PropertyMetadata(false));

        // Bezel timer.
        private DispatcherTimer bezelAdjustmentTimer;

        // To prevent the update when we are updating model value.
        private bool bezelValueChangedEventHandlerEnabled = true;

        // Used to get parent outputsettings data context.
        private OutputSettingsModel parentDataContext;
        
        // Helper converter.
        private readonly LanguageResourceConverter languageResourceConverter = new LanguageResourceConverter();

        // Ctrl as key down state.
        private static bool isCtrlKeyDown = false;

        // Shift as key down state.
        private static bool isShiftKeyDown = false;

        // Alt as key down state.
        private static bool isAltKeyDown = false;
    }
}
