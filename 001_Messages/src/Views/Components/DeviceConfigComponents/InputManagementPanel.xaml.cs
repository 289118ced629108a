/*
 * Turns user edits in the input and media settings panel into commands on the InputManagementModel
 * held in DataContext. Handlers first drop events the user did not cause, such as a closed
 * drop-down, an unfocused box or controls not yet loaded. They truncate numbers to two decimals
 * and, when the ratio lock is on, derive the other dimension from the aspect ratio. Only then do
 * they send a cloned rectangle or a context object, so the model's own instances are never changed
 * in place. Validation handlers set the tooltips, and the key handlers track modifier keys in
 * static flags that every instance of the panel shares: PreviewKeyDown sets them and PreviewKeyUp
 * clears them.
 */
namespace RaldaZa.Views.Components.DeviceConfigComponents
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Gu.Wpf.NumericInput;
    using RaldaZa.Helpers;
    using RaldaZa.ViewModel;
    using SelraVio;
    using static SelraVio.Utils;

    /// <summary>
    ///     Interaction logic for InputManagementPanel.xaml
    /// </summary>
    public partial class InputManagementPanel : UserControl
    {
        /// <summary>Checks if key ctrl is down.</summary>
        private static bool isCtrlKeyDown;

        /// <summary>Checks if key shift is down.</summary>
        private static bool isShiftKeyDown;

        /// <summary>Checks if key alt is down.</summary>
        private static bool isAltKeyDown;

        /// <summary>Initializes a new instance of the <see cref="InputManagementPanel"/> class.</summary>
        public InputManagementPanel() { this.InitializeComponent(); }

        private void SourcesMediaComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a pick made while the list is open reaches the model. Selection changes while
            // it is closed, such as those from bindings or arrow keys on the closed box, are
            // ignored.
            if (!this.SourcesMediaComboBox.IsDropDownOpen) return;

            InputManagementModel model = this.DataContext as InputManagementModel;
            SourceMediaBase sourceMedia = this.SourcesMediaComboBox.SelectedItem as SourceMediaBase;

            // A null selection, or an item that is not a SourceMediaBase, sends nothing.
            if (sourceMedia == null) return;
            model.SetSourceMediaBaseCommand.Execute(sourceMedia);
        }

        private void ShowMedia_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as InputManagementModel).SetBackgroundMediaVisibilityCommand.Execute(this.ShowMedia.IsChecked);
        }

        private void MediaPosition_Changed(object sender, ValueChangedEventArgs<double?> e)
        {
            DoubleBox mediaPosBox = sender as DoubleBox;

            // A cleared box holds null and produces no update.
            if (!mediaPosBox.Value.HasValue) return;

            // A value with more than two decimal digits is truncated, not rounded, to two. For
            // example 10.129 becomes 1012.9, then 1012, then 10.12. The value is written back and
            // the handler returns without sending anything this time.
            if (GetDecimalDigitsCount(mediaPosBox.Value.Value) > 2)
            {
                mediaPosBox.Value = Math.Truncate(mediaPosBox.Value.Value * 100) / 100;
                // Text is written with the invariant culture, so the decimal separator is always
                // '.' whatever the user's culture is.
                mediaPosBox.Text = mediaPosBox.Value.Value.ToString(CultureInfo.InvariantCulture);
                return;
            }

            InputManagementModel model = this.DataContext as InputManagementModel;
            // The rectangle is cloned so the model's current rectangle is left unchanged until the
            // command runs.
            SimpleRectangle newMediaRect = model.SourceMediaRectangle.Clone();

            // The sender is identified by Name. A box that is neither Left nor Top leaves the
            // clone equal to the current rectangle, so the check below stops it.
            if (mediaPosBox.Name == this.MediaRectangleLeftDoubleBox.Name)
            {
                newMediaRect.Left = mediaPosBox.Value.Value;
            }
            else if (mediaPosBox.Name == this.MediaRectangleTopDoubleBox.Name)
            {
                newMediaRect.Top = mediaPosBox.Value.Value;
            }

            // No command is sent when the edit leaves the rectangle equal to the current one.
            if (newMediaRect.Equals(model.SourceMediaRectangle, false)) return;

            model.SetBackgroundMediaRectangleCommand.Execute(newMediaRect);
        }

        private void KeepMediaAspectRatioCheckBox_Click(object sender, RoutedEventArgs e)
        {
            InputManagementModel model = this.DataContext as InputManagementModel;
            AspectRatioInfo newAspectRatioInfo = model.AspectRatioInfo.Clone();

            // Both ratio boxes are checked together. An error on either one blocks enabling the
            // lock.
            bool isValidAspectRatioXIntBox = !Validation.GetHasError(this.MediaAspectRatioXIntBox);
            bool isValidAspectRatioYIntBox = !Validation.GetHasError(this.MediaAspectRatioYIntBox);
            bool isValidIntBox = isValidAspectRatioXIntBox && isValidAspectRatioYIntBox;

            // Unchecking sends the disable command with no argument and does not need valid ratio
            // boxes.
            if (!this.KeepMediaAspectRatioCheckBox.IsChecked.Value)
            {
                newAspectRatioInfo.KeepAspectRatio = false;
                model.DisableMediaAspectRatioCommand.Execute(null);
                return;
            }

            // With a ratio box in error, checking the box sends nothing.
            if (!isValidIntBox) return;
            newAspectRatioInfo.KeepAspectRatio = true;
            // The width and height sent with the lock come from GetAutomaticUpdatedMediaRectangle.
            // It is applied to the cloned ratio info and the current rectangle.
            SimpleRectangle newMediaRect = GetAutomaticUpdatedMediaRectangle(newAspectRatioInfo, model.SourceMediaRectangle);
            InputManagementModel.EnablingMediaAspectRatioContext context = new InputManagementModel.EnablingMediaAspectRatioContext
            {
                AspectRatioInfo = newAspectRatioInfo,
                MediaWidth = newMediaRect.Width,
                MediaHeight = newMediaRect.Height
            };
            model.EnableMediaAspectRatioCommand.Execute(context);
        }

        private void AspectRatioInfo_Changed(object sender, ValueChangedEventArgs<int?> e)
        {
            // Value-changed events raised while XAML is still loading can arrive before these
            // named fields are assigned.
            if (this.MediaAspectRatioXIntBox == null || this.MediaAspectRatioYIntBox == null ||
                this.MediaRectangleWidthDoubleBox == null || this.MediaRectangleHeightDoubleBox == null) return;

            IntBox aspectRatioBox = sender as IntBox;

            // Only edits typed into the focused box count. Programmatic value changes are ignored.
            if (!aspectRatioBox.IsFocused) return;

            // The custom range check may mark this box invalid, so it must run before the error
            // state is read below.
            ValidateAspectRatioInfo(aspectRatioBox);

            bool isValidAspectRatioInfo = !Validation.GetHasError(this.MediaAspectRatioXIntBox) &&
                !Validation.GetHasError(this.MediaAspectRatioYIntBox);

            if (!isValidAspectRatioInfo)
            {
                return;
            }

            InputManagementModel model = this.DataContext as InputManagementModel;
            AspectRatioInfo newAspectRatioInfo = model.AspectRatioInfo.Clone();
            newAspectRatioInfo.KeepAspectRatio = true;
            newAspectRatioInfo.RatioX = this.MediaAspectRatioXIntBox.Value.Value;
            newAspectRatioInfo.RatioY = this.MediaAspectRatioYIntBox.Value.Value;
            InputManagementModel.EnablingMediaAspectRatioContext context = new InputManagementModel.EnablingMediaAspectRatioContext
            {
                AspectRatioInfo = newAspectRatioInfo
            };

            // Editing X keeps the height and recomputes width = height * X / Y. For example,
            // height 9 with 16:9 gives 16, and height 10 with 4:3 gives 13.333, truncated to
            // 13.33.
            if (aspectRatioBox.Name == this.MediaAspectRatioXIntBox.Name)
            {
                if (Validation.GetHasError(this.MediaRectangleHeightDoubleBox)) return;

                double mediaRectangleWidth = this.MediaRectangleHeightDoubleBox.Value.Value *
                    newAspectRatioInfo.RatioX / newAspectRatioInfo.RatioY;
                mediaRectangleWidth = Math.Truncate(mediaRectangleWidth * 100) / 100;
                // The width is written as Text so the box's own validation runs. A result outside
                // its limits stops the update below, although the text is already shown.
                this.MediaRectangleWidthDoubleBox.Text = mediaRectangleWidth.ToString(CultureInfo.InvariantCulture);
                if (Validation.GetHasError(this.MediaRectangleWidthDoubleBox)) return;

                context.MediaHeight = this.MediaRectangleHeightDoubleBox.Value.Value;
                context.MediaWidth = mediaRectangleWidth;
            }
            else
            {
                // Editing Y keeps the width and recomputes height = width * Y / X. For example,
                // width 16 with 16:9 gives 9.
                if (Validation.GetHasError(this.MediaRectangleWidthDoubleBox)) return;

                double mediaRectangleHeight = this.MediaRectangleWidthDoubleBox.Value.Value *
                    newAspectRatioInfo.RatioY / newAspectRatioInfo.RatioX;
                mediaRectangleHeight = Math.Truncate(mediaRectangleHeight * 100) / 100;
                this.MediaRectangleHeightDoubleBox.Text = mediaRectangleHeight.ToString(CultureInfo.InvariantCulture);
                if (Validation.GetHasError(this.MediaRectangleHeightDoubleBox)) return;

                context.MediaHeight = mediaRectangleHeight;
                context.MediaWidth = this.MediaRectangleWidthDoubleBox.Value.Value;
            }

            model.EnableMediaAspectRatioCommand.Execute(context);
        }

        private void ValidateAspectRatioInfo(IntBox aspectRatioIntBox)
        {
            // Any earlier error on this box is cleared first, so a corrected ratio loses its mark
            // before the recheck.
            BindingExpression binding = BindingOperations.GetBindingExpression(aspectRatioIntBox, NumericBox<int>.ValueProperty);
            Validation.ClearInvalid(binding);

            // The factor is X divided by Y, for example 16/9 ≈ 1.78. Values from 1/114 to 114
            // inclusive pass, while X=115 with Y=1 gives 115 and is rejected.
            double aspectRatioFactor = (double)this.MediaAspectRatioXIntBox.Value.Value / (double)(this.MediaAspectRatioYIntBox != null ? this.MediaAspectRatioYIntBox.Value : this.MediaAspectRatioXIntBox.Value).Value;
            if (aspectRatioFactor < 1.0 / 114 || aspectRatioFactor > 114)
            {
                string errorMessage = string.Format(
                        (string)Application.Current.Resources["RsOutOfRangeFinalRatio"],
                        "1/114",
                        "114/1");

                var ex = new System.Exception(errorMessage);
                // A hand-built ValidationError is attached through MarkInvalid.
                // Validation.GetHasError then reports the box as invalid, and the Error event
                // handlers see it like any other rule failure.
                ValidationError validationError = new ValidationError(
                        new ExceptionValidationRule(),
                        binding,
                        errorMessage,
                        ex);
                Validation.MarkInvalid(
                        BindingOperations.GetBindingExpressionBase(aspectRatioIntBox, NumericBox<int>.ValueProperty),
                        validationError);
            }
        }

        private void MediaAspectRatioIntBox_Error(object sender, ValidationErrorEventArgs e)
        {
            IntBox aspectRatioBox = sender as IntBox;

            // The Error event also fires when an error is removed. Once none remain, the tooltip
            // is cleared.
            if (!Validation.GetHasError(aspectRatioBox))
            {
                aspectRatioBox.ToolTip = null;
                return;
            }

            // A missing or unparseable value gets the invalid-integer text. Any other error gets
            // the ratio range text.
            if (e.Error.ErrorContent.GetType() == typeof(RequiredButMissingValidationResult) ||
                e.Error.ErrorContent.GetType() == typeof(CanParseValidationResult))
            {
                aspectRatioBox.ToolTip = string.Format(
                    (string)Application.Current.Resources["RsInvalidInteger"]);
            }
            else
            {
                aspectRatioBox.ToolTip = string.Format(
                    (string)Application.Current.Resources["RsOutOfRangeFinalRatio"],
                    "1/114",
                    "114/1");
            }
        }

        private void MediaSize_Changed(object sender, ValueChangedEventArgs<double?> e)
        {
            DoubleBox doubleBox = sender as DoubleBox;

            // RET if sender control hasn't been focused.
            if (!doubleBox.IsKeyboardFocused) return;

            // RET if some controls haven't been initialized.
            if (this.MediaRectangleWidthDoubleBox == null || this.MediaRectangleHeightDoubleBox == null) return;

            // An invalid or empty edit is not applied.
            if (Validation.GetHasError(doubleBox) || !e.NewValue.HasValue) return;
            // While the lock is on, an error in either ratio box blocks every size update, because
            // the partner dimension cannot be derived.
            if (this.KeepMediaAspectRatioCheckBox.IsChecked.Value)
            {
                if (Validation.GetHasError(this.MediaAspectRatioXIntBox) ||
                    Validation.GetHasError(this.MediaAspectRatioYIntBox))
                {
                    return;
                }
            }

            // Same two-decimal truncation as for positions. The handler returns after writing the
            // truncated value back.
            if (GetDecimalDigitsCount(doubleBox.Value.Value) > 2)
            {
                doubleBox.Value = Math.Truncate(doubleBox.Value.Value * 100) / 100;
                doubleBox.Text = doubleBox.Value.Value.ToString(CultureInfo.InvariantCulture);
                return;
            }

            // The ratio is read from the boxes on screen rather than from the model, so the latest
            // typed ratio is used.
            AspectRatioInfo aspectRatioInfo = new AspectRatioInfo
            {
                KeepAspectRatio = this.KeepMediaAspectRatioCheckBox.IsChecked.Value,
                RatioX = this.MediaAspectRatioXIntBox.Value.Value,
                RatioY = this.MediaAspectRatioYIntBox.Value.Value,
            };

            InputManagementModel model = this.DataContext as InputManagementModel;
            SimpleRectangle newMediaRect = model.SourceMediaRectangle.Clone();
            double valueChangedRounded = Math.Truncate(doubleBox.Value.Value * 100) / 100;

            // Manage it as an independent IO TextBox.
            if (!aspectRatioInfo.KeepAspectRatio)
            {
                // Without the lock, only the edited dimension changes and the other keeps the
                // model's value.
                if (doubleBox.Name == this.MediaRectangleWidthDoubleBox.Name)
                {
                    newMediaRect.Width = valueChangedRounded;
                }
                else
                {
                    newMediaRect.Height = valueChangedRounded;
                }

                model.SetBackgroundMediaRectangleCommand.Execute(newMediaRect);
                return;
            }

            // Manage it as an IO TextBox that will match its aspect ratio to their opposite measure.
            if (doubleBox.Name == this.MediaRectangleWidthDoubleBox.Name)
            {
                newMediaRect.Width = valueChangedRounded;

                // Height = width * Y / X, truncated to two decimals. For example, width 19.2 with
                // 16:9 gives 10.8.
                double mediaRectangleHeight = newMediaRect.Width *
                    aspectRatioInfo.RatioY / aspectRatioInfo.RatioX;
                mediaRectangleHeight = Math.Truncate(mediaRectangleHeight * 100) / 100;
                this.MediaRectangleHeightDoubleBox.Text = mediaRectangleHeight.ToString(CultureInfo.InvariantCulture);
                // If the derived height breaks the height box's limits, nothing is sent even
                // though the text was updated.
                if (Validation.GetHasError(this.MediaRectangleHeightDoubleBox)) return;

                newMediaRect.Height = mediaRectangleHeight;
            }
            else
            {
                newMediaRect.Height = valueChangedRounded;

                // Width = height * X / Y. For example, height 10.8 with 16:9 gives 19.2.
                double mediaRectangleWidth = newMediaRect.Height *
                    aspectRatioInfo.RatioX / aspectRatioInfo.RatioY;
                mediaRectangleWidth = Math.Truncate(mediaRectangleWidth * 100) / 100;
                this.MediaRectangleWidthDoubleBox.Text = mediaRectangleWidth.ToString(CultureInfo.InvariantCulture);
                if (Validation.GetHasError(this.MediaRectangleWidthDoubleBox)) return;

                newMediaRect.Width = mediaRectangleWidth;
            }

            model.SetBackgroundMediaRectangleCommand.Execute(newMediaRect);
        }

        private void MaximizeSourceMediaButton_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as InputManagementModel).MaximizeSourceMediaRectangleCommand.Execute(null);
        }

        private void InputSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.InputSettingsList.IsDropDownOpen) return;

            // Names are shown localized. The localized custom entry is mapped back to the fixed
            // key "Custom", and every other name is passed as shown.
            string inputSettingFriendlyName = ((InputSetting)this.InputSettingsList.SelectedItem).FriendlyName;
            string customInputSettingLangKey = (string)Application.Current.Resources["RsCustom"];
            if (inputSettingFriendlyName.Equals(customInputSettingLangKey))
            {
                inputSettingFriendlyName = "Custom";
            }

            (this.DataContext as InputManagementModel).SelectInputSettingCommand.Execute(inputSettingFriendlyName);
        }

        private void CopyProtectionSupportCheckBox_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as InputManagementModel).SetCopyProtectionSupportCommand
                .Execute(this.CopyProtectionSupportCheckBox.IsChecked);
        }

        private void CustomInputSettingIntBox_ValueChanged(object sender, ValueChangedEventArgs<int?> e)
        {
            // These guards cover events raised before the XAML fields are assigned.
            if (this.InputSettingWidthIntBox == null || this.InputSettingHeightIntBox == null ||
                this.InputSettingRefreshRateHzIntBox == null) return;

            IntBox intBox = sender as IntBox;
            // Invalid or empty values are not sent, so the model only receives accepted integers.
            if (Validation.GetHasError(intBox) || !intBox.Value.HasValue) return;
            InputManagementModel model = this.DataContext as InputManagementModel;

            int boxValue = intBox.Value.Value;
            if (intBox.Name.Equals(this.InputSettingWidthIntBox.Name))
            {
                model.SetCustomInputSettingWidthCommand.Execute(boxValue);
                return;
            }
            else if (intBox.Name.Equals(this.InputSettingHeightIntBox.Name))
            {
                model.SetCustomInputSettingHeightCommand.Execute(boxValue);
                return;
            }
            else if (intBox.Name.Equals(this.InputSettingRefreshRateHzIntBox.Name))
            {
                // The refresh rate box value is multiplied by 1000 before it is sent. For example,
                // 60 becomes 60000.
                boxValue = boxValue * 1000;
                model.SetCustomInputSettingRefreshRate_mHzCommand.Execute(boxValue);
                return;
            }
        }

        private void PositiveIntBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            EventHandlerHelper.GenericIntBox_PreviewKeyDown(sender, e);
        }

        private void NumericBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Events from other controls are left untouched.
            if (!(sender is IntBox) && !(sender is DoubleBox)) return;

            // Ctrl and Shift are re-read from Keyboard.Modifiers on each press, so a missed key-up
            // cannot leave them set. The Alt flag is changed only by Alt key events.
            isCtrlKeyDown = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            isShiftKeyDown = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

            // Pressing Ctrl alone is let through so that a following shortcut can work.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                isCtrlKeyDown = true;
                e.Handled = false;
                return;
            }

            // Alt presses are swallowed.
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

            // Ctrl+A, C, V and X pass through for select-all and the clipboard. Other Ctrl keys
            // fall through to the checks below.
            if (isCtrlKeyDown)
            {
                if (e.Key == Key.A || e.Key == Key.C || e.Key == Key.V || e.Key == Key.X)
                {
                    e.Handled = false;
                    return;
                }
            }

            // While Alt or Shift is held, only Shift with Left, Right, Home or End passes, which
            // keeps text selection working. Anything else, such as Shift+5, is blocked.
            if (isAltKeyDown || isShiftKeyDown)
            {
                if (isShiftKeyDown && (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }

                return;
            }

            // The remaining keys go to the type-specific filters. IntBox uses the positive-integer
            // filter.
            if (sender is IntBox)
            {
                this.PositiveIntBox_PreviewKeyDown(sender, e);
            }
            else if (sender is DoubleBox)
            {
                EventHandlerHelper.GenericDoubleBox_PreviewKeyDown(sender, e);
            }
        }

        private void NumericBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The flags are cleared only here, so a key-up must follow each tracked key-down.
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

        private void DoubleBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            EventHandlerHelper.GenericDoubleBox_PreviewTextInput(sender, e);
        }

        private void PositiveDoubleBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            EventHandlerHelper.GenericPositiveDoubleBox_PreviewKeyDown(sender, e);
        }

        private void OnIntBox_Error(object sender, ValidationErrorEventArgs e)
        {
            IntBox intBox = sender as IntBox;

            // The tooltip is cleared when an error is removed.
            if (e.Action == ValidationErrorEventAction.Removed)
            {
                intBox.ToolTip = null;
                return;
            }

            // Range errors show the box's limits, which requires both MinValue and MaxValue to be
            // set. Any other error shows the parse message.
            if (e.Error.ErrorContent.GetType() == typeof(IsLessThanValidationResult) ||
                e.Error.ErrorContent.GetType() == typeof(IsGreaterThanValidationResult))
            {
                int minimum = intBox.MinValue.Value;
                int maximum = intBox.MaxValue.Value;
                intBox.ToolTip = string.Format(
                    (string)Application.Current.Resources["RsOutOfRangeNumericError"],
                    minimum,
                    maximum);
            }
            else
            {
                intBox.ToolTip = string.Format(
                    (string)Application.Current.Resources["RsCanParseNumericError"]);
            }
        }

        private void OnDoubleBox_Error(object sender, ValidationErrorEventArgs e)
        {
            DoubleBox doubleBox = sender as DoubleBox;

            if (e.Action == ValidationErrorEventAction.Removed)
            {
                doubleBox.ToolTip = null;
                return;
            }

            if (e.Error.ErrorContent.GetType() == typeof(IsLessThanValidationResult) ||
                e.Error.ErrorContent.GetType() == typeof(IsGreaterThanValidationResult))
            {
                // Limits are truncated to two decimals and always printed with two digits using
                // '.'. For example 1920 shows as 1920.00 and 0.005 as 0.00.
                string minimum = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0:0.00}",
                    Math.Truncate(doubleBox.MinValue.Value * 100) / 100);
                string maximum = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0:0.00}",
                    Math.Truncate(doubleBox.MaxValue.Value * 100) / 100);
                doubleBox.ToolTip = string.Format(
                    (string)Application.Current.Resources["RsOutOfRangeNumericError"],
                    minimum,
                    maximum);
            }
            else
            {
                doubleBox.ToolTip = string.Format(
                    (string)Application.Current.Resources["RsCanParseNumericError"]);
            }
        }

        private void NumericBox_OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only text pastes are processed. A DoubleBox uses the NineCharsFloatString format and
            // an IntBox uses SixCharsIntegerString.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                if (sender is DoubleBox)
                {
                    EventHandlerHelper.GenericNumberBox_Pasting(sender, e, StringFormat.NineCharsFloatString);
                }
                else if (sender is IntBox)
                {
                    EventHandlerHelper.GenericNumberBox_Pasting(sender, e, StringFormat.SixCharsIntegerString);
                }
            }
            else
            {
                // Non-text data, such as images or files, cancels the paste.
                e.CancelCommand();
            }
        }
    }
}
