// Stand-in for Gu.Wpf.NumericInput: the XML namespace of the library, the ValidationTrigger setting and the IntBox and DoubleBox controls.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://gu.se/NumericInput", "Gu.Wpf.NumericInput")]

namespace Gu.Wpf.NumericInput
{
    /// <summary>
    /// When a numeric box validates its text.
    /// </summary>
    public enum ValidationTrigger
    {
        /// <summary>Each time the text changes.</summary>
        PropertyChanged,

        /// <summary>Only when the Value binding is told to (UpdateSource, ValidateWithoutUpdate).</summary>
        Explicit
    }

    /// <summary>
    /// The ValidationTrigger setting, attachable to any element.
    /// </summary>
    public static class NumericBox
    {
        public static readonly DependencyProperty ValidationTriggerProperty = DependencyProperty.RegisterAttached(
            "ValidationTrigger", typeof(ValidationTrigger), typeof(NumericBox), new PropertyMetadata(ValidationTrigger.PropertyChanged));

        public static void SetValidationTrigger(DependencyObject element, ValidationTrigger value)
        {
            element.SetValue(ValidationTriggerProperty, value);
        }

        public static ValidationTrigger GetValidationTrigger(DependencyObject element)
        {
            return (ValidationTrigger)element.GetValue(ValidationTriggerProperty);
        }
    }

    /// <summary>
    /// A box for an integer.
    /// </summary>
    public class IntBox : NumericBox<int>
    {
    }

    /// <summary>
    /// A box for a double.
    /// </summary>
    public class DoubleBox : NumericBox<double>
    {
    }
}
