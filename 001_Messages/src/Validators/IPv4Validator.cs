/*
 * Validates bound text as an IPv4 address: it must split into exactly four dot-separated parts and
 * also parse with IPAddress.TryParse, or the same "Invalid IPv4" error is returned.
 */
using System;
using System.Windows.Controls;

namespace RaldaZa.Validators
{
    public class IPv4Validator : ValidationRule
    {
        public Type ValidationType { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string txt = System.Convert.ToString(value);
            if (string.IsNullOrEmpty(txt) || string.IsNullOrWhiteSpace(txt))
                return new ValidationResult(false, "Invalid IPv4");

            var parts = txt.Split('.');
            // Counting parts rejects short forms such as "10.1", which TryParse alone would
            // accept.
            if (parts.Length != 4)
                return new ValidationResult(false, "Invalid IPv4");

            System.Net.IPAddress address = null;
            System.Net.IPAddress.TryParse(txt, out address);
            if (address == null)
                return new ValidationResult(false, "Invalid IPv4");
            return new ValidationResult(true, null);
        }
    }
}
