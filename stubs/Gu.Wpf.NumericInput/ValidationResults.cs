// Stand-in for Gu.Wpf.NumericInput's validation results: a failed rule of a numeric box puts one of these in ValidationError.ErrorContent;
// each carries its message in its own ErrorContent.
using System.Globalization;
using System.Windows.Controls;

namespace Gu.Wpf.NumericInput
{
    /// <summary>
    /// The text is empty.
    /// </summary>
    public class RequiredButMissingValidationResult : ValidationResult
    {
        public RequiredButMissingValidationResult()
            : base(false, "Please enter a value.")
        {
        }

        public override string ToString()
        {
            return this.ErrorContent.ToString();
        }
    }

    /// <summary>
    /// The text is not a number.
    /// </summary>
    public class CanParseValidationResult : ValidationResult
    {
        public CanParseValidationResult(string text)
            : base(false, string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid number.", text))
        {
        }

        public override string ToString()
        {
            return this.ErrorContent.ToString();
        }
    }

    /// <summary>
    /// The number is below the minimum.
    /// </summary>
    public class IsLessThanValidationResult : ValidationResult
    {
        public IsLessThanValidationResult(object minimum)
            : base(false, string.Format(CultureInfo.InvariantCulture, "The value must be at least {0}.", minimum))
        {
        }

        public override string ToString()
        {
            return this.ErrorContent.ToString();
        }
    }

    /// <summary>
    /// The number is above the maximum.
    /// </summary>
    public class IsGreaterThanValidationResult : ValidationResult
    {
        public IsGreaterThanValidationResult(object maximum)
            : base(false, string.Format(CultureInfo.InvariantCulture, "The value must be at most {0}.", maximum))
        {
        }

        public override string ToString()
        {
            return this.ErrorContent.ToString();
        }
    }
}
