using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace RaldaZa.Validators
{
    /// <summary>
    /// Validates a name that becomes a file name (device name prefix, design name): 1 to 64 characters, no reserved
    /// device name and none of the characters that a file name cannot hold.
    /// </summary>
    public class NameValidator : ValidationRule
    {
        /// <summary>
        /// The rule that MainViewModel and NewDesignPopup apply to design names.
        /// </summary>
        public static readonly Regex VALID_NAME = new Regex(@"(?i)^(?!^(PRN|AUX|NUL|CON|COM\d|LPT\d|\..*)(\..+)?$)[^\x00-\x1f\\?*:\"";|/<>!@#$%^&()+]{1,64}$");

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string name = System.Convert.ToString(value);
            if (string.IsNullOrWhiteSpace(name) || name.Length > 64)
            {
                return new ValidationResult(false, Application.Current?.TryFindResource("RsInvalidDesignNameLengthError"));
            }

            if (!VALID_NAME.IsMatch(name))
            {
                return new ValidationResult(false, Application.Current?.TryFindResource("RsNonAlphanumericDesignNameError"));
            }

            return ValidationResult.ValidResult;
        }
    }
}
