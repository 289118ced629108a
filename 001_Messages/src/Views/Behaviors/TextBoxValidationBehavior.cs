/*
 * Holds back validation feedback on a TextBox's Text binding until the box first loses focus after
 * being shown. Unlike the numeric behaviors, it never writes to the source. It calls
 * ValidateWithoutUpdate, so the binding's rules run against the current text while the source is
 * updated only by the binding's own UpdateSourceTrigger.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace RaldaZa.Views.Behaviors
{
    public class TextBoxValidationBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Cleared each time the box becomes visible and set on every focus loss.
        /// </summary>
        private bool canBeValidated;

        protected override void OnAttached()
        {
            // First validation is on visibility change
            // OnIsVisibilityChanged with the control is visibility, update the Binding and thus the value in the model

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
            AssociatedObject.LostFocus += OnLostFocus;
            AssociatedObject.TextChanged += OnTextChanged;
            AssociatedObject.IsVisibleChanged += OnVisibilityChanged;
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.LostFocus -= OnLostFocus;
            AssociatedObject.TextChanged -= OnTextChanged;
            AssociatedObject.IsVisibleChanged -= OnVisibilityChanged;
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding does nothing; showing clears errors and closes the gate again.
            if ((bool) e.NewValue)
            {
                canBeValidated = false;

                var bindingExpression = BindingOperations.GetBindingExpression(AssociatedObject, TextBox.TextProperty);

                Validation.ClearInvalid(bindingExpression);
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Every focus loss, not just the first, sets the gate and revalidates the text as it
            // stands.
            canBeValidated = true;

            BindingOperations.GetBindingExpression(AssociatedObject, TextBox.TextProperty).ValidateWithoutUpdate();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Used in conjunction with the binding's NotifyOnValidationError set to True so that LostFocus can be used

            var bindingExpression = BindingOperations.GetBindingExpression(AssociatedObject, TextBox.TextProperty);

            // Closed gate: errors from each edit are cleared, so a half-typed value is not
            // flagged. Open gate: each edit is validated in place.
            if (!canBeValidated)
            {
                Validation.ClearInvalid(bindingExpression);
            }
            else
            {
                bindingExpression.ValidateWithoutUpdate();
            }
        }
    }
}
