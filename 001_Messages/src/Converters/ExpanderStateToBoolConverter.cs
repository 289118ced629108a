using SelraVio;
using System;
using System.Globalization;
using System.Windows.Data;

namespace RaldaZa.Converters
{
    /// <summary>
    /// ExpanderStateToBoolConverter
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class ExpanderStateToBoolConverter : IValueConverter
    {
        /// <summary>
        /// convert expander value to bool
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays false for null, unknown names or non-enum input.
            bool returnValue = false;

            try
            {
                // Enum.Parse accepts the enum value itself or its name as a string; any other
                // state maps to false.
                returnValue = (ExpanderState)Enum.Parse(typeof(ExpanderState), value.ToString()) == ExpanderState.Expanded;
                return returnValue;
            }
            catch (Exception)
            {
                return returnValue;
            }
        }

        /// <summary>
        /// convert bool to expander value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-bool input falls back to Collapsed through the failed cast.
            ExpanderState returnValue = ExpanderState.Collapsed;

            try
            {
                returnValue = (bool)value ? ExpanderState.Expanded : ExpanderState.Collapsed;
                return returnValue;
            }
            catch (Exception)
            {
                return returnValue;
            }
        }
    }
}
