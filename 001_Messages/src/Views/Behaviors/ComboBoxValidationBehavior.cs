/*
 * Holds back validation of a ComboBox's bound Text until the user has finished a first edit after
 * the control is shown. While canBeValidated is false, each text change clears any validation
 * error on the Text binding. A selection, or a qualifying loss of focus, sets the flag, and after
 * that each change is pushed to the source and validated. Becoming visible again clears the flag
 * and sets the editable text box's NumericBox validation trigger back to Explicit, so each showing
 * starts without errors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using Gu.Wpf.NumericInput;

namespace RaldaZa.Views.Behaviors
{
    public class ComboBoxValidationBehavior : Behavior<ComboBox>
    {
        /// <summary>
        /// Read by the text-change handler to decide between clearing errors and updating the
        /// source. It is cleared each time the control becomes visible and set by a selection or by
        /// the first qualifying focus loss.
        /// </summary>
        private bool canBeValidated;
        /// <summary>
        /// Editable text box taken from the combo box template. If the template has no such part it
        /// stays null, and its handlers are not attached.
        /// </summary>
        private TextBox editableTextBox;

        protected override void OnAttached()
        {
            // Other handlers are attached in OnLoaded, where the template part is looked up.
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.Unloaded += OnUnloaded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.Unloaded -= OnUnloaded;
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.LostFocus += OnComboBoxLostFocus;
            AssociatedObject.IsVisibleChanged += OnComboBoxVisibilityChanged;
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;

            editableTextBox = AssociatedObject.Template.FindName("PART_EditableTextBox", AssociatedObject) as TextBox;

            if (editableTextBox != null)
            {
                editableTextBox.TextChanged += EditTextBox_TextChanged;
                editableTextBox.LostFocus += EditableTextBox_LostFocus;
            }
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.LostFocus -= OnComboBoxLostFocus;
            AssociatedObject.IsVisibleChanged -= OnComboBoxVisibilityChanged;

            editableTextBox.TextChanged -= EditTextBox_TextChanged;
            editableTextBox.LostFocus -= EditableTextBox_LostFocus;
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            canBeValidated = true;

            // A selection counts as a finished edit. The trigger becomes PropertyChanged and any
            // earlier error is cleared, so the chosen item is not shown with a stale error.
            NumericBox.SetValidationTrigger(editableTextBox, ValidationTrigger.PropertyChanged);

            var bindingExpression = BindingOperations.GetBindingExpression(AssociatedObject, ComboBox.TextProperty);

            if (bindingExpression != null)
            {
                Validation.ClearInvalid(bindingExpression);
            }
        }

        private void OnComboBoxVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the hidden-to-shown change resets state. Hiding the control leaves the flag as
            // it was.
            if ((bool) e.NewValue)
            {
                canBeValidated = false;

                NumericBox.SetValidationTrigger(editableTextBox, ValidationTrigger.Explicit);

                var bindingExpression = BindingOperations.GetBindingExpression(AssociatedObject, ComboBox.TextProperty);

                if (bindingExpression != null)
                {
                    Validation.ClearInvalid(bindingExpression);
                }
            }
        }

        private void OnComboBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // Each guard keeps validation off while the user is still working inside the control.
            // Moving focus into the drop-down or the editable text box raises LostFocus while the
            // drop-down is open or the pointer is still over the control. Once the flag is set,
            // later focus losses return here.
            if (AssociatedObject.IsDropDownOpen) return;
            if (AssociatedObject.IsFocused) return;
            if (AssociatedObject.IsKeyboardFocused) return;
            if (AssociatedObject.IsMouseOver) return;
            if (canBeValidated) return;
            if (editableTextBox.IsVisible) return;
            if (editableTextBox.IsFocused) return;

            canBeValidated = true;

            NumericBox.SetValidationTrigger(editableTextBox, ValidationTrigger.PropertyChanged);

            var bindingExpression = BindingOperations.GetBindingExpression(AssociatedObject, ComboBox.TextProperty);

            // Pushing the text to the source runs the binding's validation now, rather than at the
            // next edit.
            bindingExpression?.UpdateSource();
        }

        private void EditableTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (canBeValidated) return;

            canBeValidated = true;

            NumericBox.SetValidationTrigger(editableTextBox, ValidationTrigger.PropertyChanged);

            var bindingExpression = BindingOperations.GetBindingExpression(AssociatedObject, ComboBox.TextProperty);

            bindingExpression?.UpdateSource();
        }

        private void EditTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var bindingExpression = BindingOperations.GetBindingExpression(AssociatedObject, ComboBox.TextProperty);

            // Before the first finished edit, each keystroke's error is cleared. Afterwards each
            // keystroke updates the source and is validated.
            if (!canBeValidated)
            {
                Validation.ClearInvalid(bindingExpression);
            }
            else
            {
                bindingExpression?.UpdateSource();
            }
        }
    }
}
