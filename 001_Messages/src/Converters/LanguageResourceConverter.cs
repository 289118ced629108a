/*
 * Translates model values into localized display text for WPF bindings, and back. The constructor
 * fills one object-keyed dictionary from the application resources, keyed by three fixed strings
 * and by members of four enums. Convert uses the dictionary only for strings and lists of strings.
 * Single enum values and lists of them go through the matching Views.Utils helper, which falls
 * back to the enum name when the helper returns null or empty. ConvertBack searches the dictionary
 * by its values to recover a key. The texts are read once at construction, so the resources must
 * be loaded before the converter is created, and later replacements in the resources do not reach
 * this instance.
 */
using SelraVio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace RaldaZa.Converters
{
    /// <summary>
    /// Convert from model value to language resource with one to many binding
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class LanguageResourceConverter : IValueConverter
    {
        /// <summary>
        /// The language dictionary
        /// </summary>
        private readonly Dictionary<object, string> languageDictionary = new Dictionary<object, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageResourceConverter"/> class.
        /// </summary>
        public LanguageResourceConverter()
        {
            // Adding a key twice throws ArgumentException and stops construction. A missing
            // resource is stored as a null value, which ConvertBack would then dereference when it
            // compares entries.
            languageDictionary.Add("Inactive", (string)Application.Current.Resources["RsInactive"]);
            languageDictionary.Add("Custom", (string)Application.Current.Resources["RsCustom"]);
            languageDictionary.Add("Unknown", (string)Application.Current.Resources["RsUnknown"]);
            // A boxed enum key equals only the same enum type and value, so these keys never
            // collide with the strings above. Convert looks up only strings, so these entries
            // serve ConvertBack alone.
            languageDictionary.Add(UnitMeasurement.Meter, (string)Application.Current.Resources["RsUnitMeasurementMeter"]);
            languageDictionary.Add(UnitMeasurement.Centimeter, (string)Application.Current.Resources["RsUnitMeasurementCentimeter"]);
            languageDictionary.Add(UnitMeasurement.Millimeter, (string)Application.Current.Resources["RsUnitMeasurementMillimeter"]);
            languageDictionary.Add(UnitMeasurement.Inch, (string)Application.Current.Resources["RsUnitMeasurementInch"]);
            languageDictionary.Add(ExpanderState.Expanded, (string)Application.Current.Resources["RsExpanderStateExpanded"]);
            languageDictionary.Add(ExpanderState.Collapsed, (string)Application.Current.Resources["RsExpanderStateCollapsed"]);
            languageDictionary.Add(ViewPerspective.PhysicalViewOnly, (string)Application.Current.Resources["RsViewPerspectivePhysicalViewOnly"]);
            languageDictionary.Add(ViewPerspective.Hybrid, (string)Application.Current.Resources["RsViewPerspectiveHybrid"]);
            languageDictionary.Add(ViewPerspective.SourceViewOnly, (string)Application.Current.Resources["RsViewPerspectiveSourceViewOnly"]);
            languageDictionary.Add(AdjustmentMode.Translate, (string)Application.Current.Resources["RsAdjustmentModeTranslate"]);
            languageDictionary.Add(AdjustmentMode.Free, (string)Application.Current.Resources["RsAdjustmentModeFree"]);
            languageDictionary.Add(AdjustmentMode.Zoom, (string)Application.Current.Resources["RsAdjustmentModeZoom"]);
        }

        /// <summary>
        /// Convert from model value to language resource
        /// </summary>
        /// <param name="value">value loaded from model</param>
        /// <param name="targetType">type of the property on the target</param>
        /// <param name="parameter">array with language resource parameters</param>
        /// <param name="culture">culture(not used)</param>
        /// <returns>model value binding to language resource value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string returnValue;

            // A null value is handed back unchanged.
            if (value == null)
            {
                return value;
            }

            if (value is List<string>)
            {
                // Works on a copy so the bound source list is left as is. Items without an entry
                // keep their text: ["Inactive", "1920x1080@60"] becomes [the RsInactive text,
                // "1920x1080@60"].
                List<string> stringList = new List<string>(value as List<string>);
                for (int i = 0; i < stringList.Count; i++)
                {
                    if (languageDictionary.TryGetValue(stringList[i], out returnValue))
                    {
                        stringList[i] = returnValue;
                    }
                }

                return stringList;
            }

            // A string with no entry is returned unchanged, so unknown values still display.
            if (value is string)
            {
                string stringValue = (string)value;
                if (!languageDictionary.TryGetValue(stringValue, out returnValue))
                {
                    return value;
                }

                return returnValue;
            }

            if (value is List<UnitMeasurement>)
            {
                List<UnitMeasurement> list = value as List<UnitMeasurement>;
                // The list is pre-sized with empty strings so that each index can be assigned in
                // the loop, and the output keeps the input's length and order.
                List<string> unitMeasurementList = Enumerable.Repeat(string.Empty, list.Count).ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    returnValue = Views.Utils.UnitMeasurementToString(list[i], true);
                    // An empty helper result falls back to the enum name, for example "Inch" for
                    // UnitMeasurement.Inch.
                    unitMeasurementList[i] = string.IsNullOrEmpty(returnValue) ? list[i].ToString() : returnValue;
                }

                return unitMeasurementList;
            }

            // Single enum values follow the same helper-then-name rule as the lists, without
            // touching the dictionary.
            if (value is UnitMeasurement)
            {
                UnitMeasurement unitValue = (UnitMeasurement)value;
                returnValue = Views.Utils.UnitMeasurementToString(unitValue, true);

                if (!string.IsNullOrEmpty(returnValue))
                {
                    return returnValue;
                }

                return unitValue.ToString();
            }

            if (value is List<ExpanderState>)
            {
                List<ExpanderState> list = value as List<ExpanderState>;
                List<string> expanderStateList = Enumerable.Repeat(string.Empty, list.Count).ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    returnValue = Views.Utils.ExpanderStateToString(list[i]);
                    // Same fallback as for units: the enum member name is used when the helper
                    // gives nothing.
                    expanderStateList[i] = string.IsNullOrEmpty(returnValue) ? list[i].ToString() : returnValue;
                }

                return expanderStateList;
            }

            if (value is ExpanderState)
            {
                ExpanderState expanderValue = (ExpanderState)value;
                returnValue = Views.Utils.ExpanderStateToString(expanderValue);

                if (!string.IsNullOrEmpty(returnValue))
                {
                    return returnValue;
                }

                return expanderValue.ToString();
            }

            if (value is List<ViewPerspective>)
            {
                List<ViewPerspective> list = value as List<ViewPerspective>;
                List<string> viewPerspectiveList = Enumerable.Repeat(string.Empty, list.Count).ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    returnValue = Views.Utils.ViewPerspectiveToString(list[i]);
                    // Each perspective goes through its own helper, with the member name as
                    // fallback.
                    viewPerspectiveList[i] = string.IsNullOrEmpty(returnValue) ? list[i].ToString() : returnValue;
                }

                return viewPerspectiveList;
            }

            if (value is ViewPerspective)
            {
                ViewPerspective viewPerspectiveValue = (ViewPerspective)value;
                returnValue = Views.Utils.ViewPerspectiveToString(viewPerspectiveValue);

                if (!string.IsNullOrEmpty(returnValue))
                {
                    return returnValue;
                }

                return viewPerspectiveValue.ToString();
            }

            if (value is List<AdjustmentMode>)
            {
                List<AdjustmentMode> list = value as List<AdjustmentMode>;
                List<string> adjustmentModeList = Enumerable.Repeat(string.Empty, list.Count).ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    returnValue = Views.Utils.AdjustmentModeToString(list[i]);
                    // Each adjustment mode goes through its own helper, with the member name as
                    // fallback.
                    adjustmentModeList[i] = string.IsNullOrEmpty(returnValue) ? list[i].ToString() : returnValue;
                }

                return adjustmentModeList;
            }

            if (value is AdjustmentMode)
            {
                AdjustmentMode adjustmentModeValue = (AdjustmentMode)value;
                returnValue = Views.Utils.AdjustmentModeToString(adjustmentModeValue);

                if (!string.IsNullOrEmpty(returnValue))
                {
                    return returnValue;
                }

                return adjustmentModeValue.ToString();
            }

            // Any other type, including lists of other element types, passes through unconverted.
            return value;
        }

        /// <summary>
        /// Convert from language resource to model value
        /// </summary>
        /// <param name="value">Language resource value</param>
        /// <param name="targetType">type of the binding source property</param>
        /// <param name="parameter">Use parameter value to check if the language must convert to a resources or not</param>
        /// <param name="culture">culture(not used)</param>
        /// <returns>model value binding to language resource</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must parse as a bool ("True" or "False", in any case), or a
            // FormatException leaves ConvertBack.
            bool bolParameter = false;
            if (parameter != null)
            {
                bolParameter = bool.Parse(parameter.ToString());
            }

            if (!bolParameter)
            {
                // Reverse lookup by text. If the text matches an entry, that entry's key is
                // returned, so a localized Zoom text gives AdjustmentMode.Zoom, while the
                // localized Inactive text gives the string "Inactive". If several entries share
                // the text, the first one the dictionary enumerates wins. If nothing matches, the
                // default pair's null key makes this return the input text itself. A value that is
                // not a string throws InvalidCastException.
                return languageDictionary.FirstOrDefault(languageElement => languageElement.Value.Equals((string)value)).Key ?? (string)value;
            }

            // With the parameter true, the value is compared without a cast, and no match gives
            // null instead of the input. This lets callers tell unknown text apart from a known
            // key.
            return languageDictionary.FirstOrDefault(languageElement => languageElement.Value.Equals(value)).Key ?? null;
        }
    }
}
