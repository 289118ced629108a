using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using SelraVio;

namespace RaldaZa.Validators
{
    /// <summary>
    /// Validates a name that becomes a file name (device name prefix, design name): 1 to 64 characters, no reserved
    /// device name and none of the characters that a file name cannot hold.
    /// </summary>
    public class NameValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string name = System.Convert.ToString(value);
            if (string.IsNullOrWhiteSpace(name) || name.Length > Constants.MAX_DESIGN_NAME_LENGTH)
            {
                return new ValidationResult(false, Application.Current?.TryFindResource("RsInvalidDesignNameLengthError"));
            }

            if (!Regex.IsMatch(name, Constants.REGEX_VALID_DESIGN_NAME))
            {
                return new ValidationResult(false, Application.Current?.TryFindResource("RsNonAlphanumericDesignNameError"));
            }

            return ValidationResult.ValidResult;
        }
    }
}
