/*
 * Shows an element only when the bound orientation equals the Orientation set on this converter,
 * and collapses it otherwise, so one element can appear for just one orientation.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

namespace RaldaZa.Views.Controls.Ruler.Converter
{
    public class OrientationToVisibilityConverter : IValueConverter
    {
        public Orientation Orientation { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value of any other type, such as an int, compares unequal and gives Collapsed.
            if (value.Equals(this.Orientation))
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
