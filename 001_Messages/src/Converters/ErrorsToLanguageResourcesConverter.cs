/*
 * Turns a validation error, passed as the first bound value, into message text for a WPF
 * multi-binding. A RequiredButMissingValidationResult gives its own error content. Any other value
 * is turned into text and matched against a few known keys, which are replaced by formatted
 * strings from the application resources, while unmatched text passes through unchanged. The
 * media-size key also reads four more bound values: two numbers, the current unit and an optional
 * display unit. Conversion back is not supported.
 */
using Gu.Wpf.NumericInput;
using SelraVio;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RaldaZa.Converters
{
    /// <summary>
    /// ErrorsToLanguageResourcesConverter
    /// </summary>
    /// <seealso cref="System.Windows.Data.IMultiValueConverter" />
    public class ErrorsToLanguageResourcesConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null values array gives an empty string, unlike the catch branch below, which
            // gives null.
            if (values == null)
            {
                return string.Empty;
            }

            try
            {
                if (values[0] is RequiredButMissingValidationResult)
                {
                    return (values[0] as RequiredButMissingValidationResult).ErrorContent.ToString();
                }
                else
                {
                    // A null first value throws here and ends in the catch, so the result is null.
                    string message = values[0].ToString();
                    string resultMessage = message;
                    switch (message)
                    {
                        default:
                            {
                                resultMessage = message;
                                break;
                            }
                        // The two literal bounds fill the resource's first two placeholders.
                        case "RsOutOfRangeFinalRatio":
                            {
                                resultMessage = string.Format((string)Application.Current.Resources["RsOutOfRangeFinalRatio"], "1/114", "114/1");
                                break;
                            }
                        // Only this exact text matches, so any other conversion-failure wording
                        // falls to default and is shown as is.
                        case "Value '' could not be converted.":
                            {
                                resultMessage = (string)Application.Current.Resources["RsInvalidNumberError"];
                                break;
                            }
                        case "RsMediaSizeOutOfRangeError":
                            {
                                // values[1] is used as text here, and values[2] must be a boxed
                                // double or the cast throws into the catch.
                                string value = values[1].ToString();
                                double decimalValue = (double)values[2];
                                // Truncates rather than rounds to two decimals, with a dot in
                                // every culture: 12.349 becomes "12.34" and -0.567 becomes
                                // "-0.56".
                                string decimalString = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", Math.Truncate(decimalValue * 100) / 100);
                                UnitMeasurement currentUnit = (UnitMeasurement)Enum.Parse(typeof(UnitMeasurement), values[3].ToString());
                                string unit = Views.Utils.UnitMeasurementToString(currentUnit, false);

                                //Check if there are some preferences unit for displaying error message
                                if (values[4] != null)
                                {
                                    // With a display unit bound, both numbers are converted from
                                    // the current unit to it, and values[1] must then be a boxed
                                    // double.
                                    UnitMeasurement displayUnit = (UnitMeasurement)Enum.Parse(typeof(UnitMeasurement), values[4].ToString());
                                    value = UnitMeasurementHelper.ConvertToUnitMeasurement((double)values[1], currentUnit, displayUnit).ToString();
                                    // The converted value replaces the truncated text and is
                                    // formatted with the current culture.
                                    decimalString = UnitMeasurementHelper.ConvertToUnitMeasurement(decimalValue, currentUnit, displayUnit).ToString();
                                    unit = Views.Utils.UnitMeasurementToString(displayUnit, false);
                                }

                                // Placeholders are {0} the first number, {1} the second number and
                                // {2} the unit name. A missing resource gives a null format, which
                                // makes string.Format throw into the catch.
                                resultMessage = string.Format((string)Application.Current.Resources["RsMediaSizeOutOfRangeError"], value.ToString(), decimalString, unit);
                                break;
                            }
                    }

                    return resultMessage;
                }
            }
            catch (Exception)
            {
                // Any cast, parse, lookup or format failure yields null, so the target gets no
                // message.
                return null;
            }
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
