// Stand-in for Gu.Wpf.NumericInput's NumericBox<T>: a TextBox whose text is parsed (invariant culture) into Value, and whose
// Value binding validates the text: first whether it is there and parses, then whether it lies between MinValue and MaxValue.
// A box without a Value binding gets one to itself, so that its errors show through WPF validation all the same.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Gu.Wpf.NumericInput
{
    /// <summary>
    /// A text box for a number of type T.
    /// </summary>
    public abstract class NumericBox<T> : TextBox
        where T : struct, INumber<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(T?),
            typeof(NumericBox<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(nameof(MinValue), typeof(T?), typeof(NumericBox<T>), new PropertyMetadata(null));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(nameof(MaxValue), typeof(T?), typeof(NumericBox<T>), new PropertyMetadata(null));

        public static readonly DependencyProperty ValidationTriggerProperty =
            NumericBox.ValidationTriggerProperty.AddOwner(typeof(NumericBox<T>));

        // The same rule objects for every box of type T, so that a binding shared by a template gets them once.
        private static readonly ValidationRule[] Rules = { new CanParseRule(), new IsInRangeRule() };

        private bool isUpdatingValue;

        private bool isUpdatingText;

        /// <summary>
        /// Raised when Value changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<T?>> ValueChanged;

        /// <summary>
        /// Gets or sets the number; null when the text is empty or does not parse.
        /// </summary>
        public T? Value
        {
            get { return (T?)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the smallest valid number; null for no limit.
        /// </summary>
        public T? MinValue
        {
            get { return (T?)this.GetValue(MinValueProperty); }
            set { this.SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the largest valid number; null for no limit.
        /// </summary>
        public T? MaxValue
        {
            get { return (T?)this.GetValue(MaxValueProperty); }
            set { this.SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets when the text is validated.
        /// </summary>
        public ValidationTrigger ValidationTrigger
        {
            get { return (ValidationTrigger)this.GetValue(ValidationTriggerProperty); }
            set { this.SetValue(ValidationTriggerProperty, value); }
        }

        /// <summary>
        /// Gets the rules of the Value binding: first "there and parses", then "within MinValue and MaxValue".
        /// </summary>
        public IReadOnlyList<ValidationRule> ValidationRules
        {
            get { return Rules; }
        }

        /// <inheritdoc/>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (this.GetBindingExpression(ValueProperty) == null)
            {
                this.SetBinding(ValueProperty, new Binding
                {
                    Path = new PropertyPath(ValueProperty),
                    RelativeSource = RelativeSource.Self,
                    NotifyOnValidationError = true
                });
            }

            this.AddRules();
        }

        /// <inheritdoc/>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (this.isUpdatingText)
            {
                return;
            }

            T parsed;
            T? value = TryParse(this.Text, out parsed) ? parsed : (T?)null;
            bool changed = !Nullable.Equals(value, this.Value);
            if (changed)
            {
                this.isUpdatingValue = true;
                this.SetCurrentValue(ValueProperty, value);
                this.isUpdatingValue = false;
            }

            this.ValidateOnChange();
            if (changed)
            {
                this.ValueChanged?.Invoke(this, new ValueChangedEventArgs<T?>(value));
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericBox<T> box = (NumericBox<T>)d;
            if (box.isUpdatingValue)
            {
                return;
            }

            T? value = (T?)e.NewValue;
            box.isUpdatingText = true;
            box.SetCurrentValue(TextProperty, value.HasValue ? value.Value.ToString(null, CultureInfo.InvariantCulture) : string.Empty);
            box.isUpdatingText = false;
            box.ValidateOnChange();
            box.ValueChanged?.Invoke(box, new ValueChangedEventArgs<T?>(value));
        }

        private static bool TryParse(string text, out T value)
        {
            return T.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value);
        }

        private void ValidateOnChange()
        {
            BindingExpression expression = this.GetBindingExpression(ValueProperty);
            if (expression != null && this.ValidationTrigger == ValidationTrigger.PropertyChanged)
            {
                this.AddRules();
                expression.ValidateWithoutUpdate();
            }
        }

        private void AddRules()
        {
            Binding binding = BindingOperations.GetBinding(this, ValueProperty);
            if (binding != null && !binding.ValidationRules.Contains(Rules[0]))
            {
                foreach (ValidationRule rule in Rules)
                {
                    binding.ValidationRules.Add(rule);
                }
            }
        }

        /// <summary>
        /// The text must be there and parse as a T.
        /// </summary>
        private sealed class CanParseRule : ValidationRule
        {
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                return value == null ? new ValidationResult(false, new RequiredButMissingValidationResult()) : ValidationResult.ValidResult;
            }

            public override ValidationResult Validate(object value, CultureInfo cultureInfo, BindingExpressionBase owner)
            {
                NumericBox<T> box = owner.Target as NumericBox<T>;
                if (box == null)
                {
                    return this.Validate(value, cultureInfo);
                }

                T parsed;
                if (string.IsNullOrWhiteSpace(box.Text))
                {
                    return new ValidationResult(false, new RequiredButMissingValidationResult());
                }

                if (!TryParse(box.Text, out parsed))
                {
                    return new ValidationResult(false, new CanParseValidationResult(box.Text));
                }

                return ValidationResult.ValidResult;
            }
        }

        /// <summary>
        /// The number must lie between the box's MinValue and MaxValue.
        /// </summary>
        private sealed class IsInRangeRule : ValidationRule
        {
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                return ValidationResult.ValidResult;
            }

            public override ValidationResult Validate(object value, CultureInfo cultureInfo, BindingExpressionBase owner)
            {
                NumericBox<T> box = owner.Target as NumericBox<T>;
                if (box == null || !(value is T))
                {
                    return ValidationResult.ValidResult;
                }

                T number = (T)value;
                if (box.MinValue.HasValue && number < box.MinValue.Value)
                {
                    return new ValidationResult(false, new IsLessThanValidationResult(box.MinValue.Value));
                }

                if (box.MaxValue.HasValue && number > box.MaxValue.Value)
                {
                    return new ValidationResult(false, new IsGreaterThanValidationResult(box.MaxValue.Value));
                }

                return ValidationResult.ValidResult;
            }
        }
    }
}
