using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace RaldaZa.Validators
{
    /// <summary>
    /// Validates the prefix of the default design names: the rule of <see cref="NameValidator"/>, with the design name error text.
    /// </summary>
    public class DesignNamePrefixValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new NameValidator().Validate(value, cultureInfo);
            if (result.IsValid)
            {
                return ValidationResult.ValidResult;
            }

            return new ValidationResult(false, Application.Current?.TryFindResource("RsInvalidDesignNameError"));
        }
    }
}
