/*
 * Works like the DoubleBox behavior, but for an IntBox's nullable int Value. Validation is
 * suppressed from each time the box becomes visible until its first loss of focus. That focus loss
 * switches the trigger from Explicit to PropertyChanged and pushes the value. From then on, every
 * ValueChanged updates the source instead of clearing errors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using Gu.Wpf.NumericInput;

namespace RaldaZa.Views.Behaviors
{
    public class IntBoxValidationBehavior : Behavior<IntBox>
    {
        /// <summary>
        /// Gate shared by the handlers. It is false after each show and becomes true on the first
        /// LostFocus.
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
            AssociatedObject.IsVisibleChanged += OnVisibilityChanged;
            AssociatedObject.ValueChanged += OnValueChanged;
        }

        private void OnValueChanged(object sender, ValueChangedEventArgs<int?> e)
        {
            var bindingExpression =
                BindingOperations.GetBindingExpression(AssociatedObject, NumericBox<int>.ValueProperty);

            // Closed gate: an edit such as 42 has its error cleared and is not sent to the source.
            // Open gate: the edit is written back and validated.
            if (!canBeValidated)
            {
                Validation.ClearInvalid(bindingExpression);
            }
            else
            {
                bindingExpression.UpdateSource();
            }
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.LostFocus -= OnLostFocus;
            AssociatedObject.IsVisibleChanged -= OnVisibilityChanged;
            AssociatedObject.ValueChanged -= OnValueChanged;
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the transition to visible resets the gate and the Explicit trigger; hiding
            // keeps the current state.
            if ((bool) e.NewValue)
            {
                canBeValidated = false;

                AssociatedObject.ValidationTrigger = ValidationTrigger.Explicit;

                var bindingExpression =
                    BindingOperations.GetBindingExpression(AssociatedObject, NumericBox<int>.ValueProperty);

                Validation.ClearInvalid(bindingExpression);
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Repeated focus losses return here, so the switch to PropertyChanged happens once per
            // showing.
            if (canBeValidated) return;

            canBeValidated = true;

            AssociatedObject.ValidationTrigger = ValidationTrigger.PropertyChanged;

            var bindingExpression =
                BindingOperations.GetBindingExpression(AssociatedObject, NumericBox<int>.ValueProperty);

            // Pushes the value typed so far so that it is validated as soon as the user leaves the
            // box.
            bindingExpression.UpdateSource();
        }
    }
}
