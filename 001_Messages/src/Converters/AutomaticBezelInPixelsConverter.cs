using SelraVio;
using System;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace RaldaZa.Converters
{
    /// <summary>
    /// Convert automatically values from bezels in pixels depending
    /// main screen width and height (in pixels, mm and number of monitors).
    /// This converter needs three values: monitor information,
    /// screen size in pixels and bezel type
    /// </summary>
    public class AutomaticBezelInPixelsConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Any failure becomes 0: too few values, a bezel name that is not a BezelType, null
            // monitor info, or a size that does not parse.
            try
            {
                MonitorInfo monitorInfo = values[0] as MonitorInfo;
                string sizeInPixels = values[1].ToString();
                // Enum.Parse throws on a name that is not a BezelType; the catch below turns that
                // into 0.
                BezelType bezelType = (BezelType)Enum.Parse(typeof(BezelType), values[2].ToString());
                double value = 0;

                // Matches sizes such as "1920x1080@60". "Inactive" and "Unknown" also match, and
                // then width and height stay 0, so every bezel comes out 0.
                Match match = Regex.Match(sizeInPixels, @"^(\d+)x(\d+)@(\d+)|Inactive|Unknown$");
                if (match.Success)
                {
                    int widthInPixels = 0;
                    int heightInPixels = 0;
                    // Group 0 is the whole match; groups 1 and 2 are only filled for the WxH@R
                    // form.
                    if (match.Groups[0].Value != "Inactive" && match.Groups[0].Value != "Unknown")
                    {
                        widthInPixels = int.Parse(match.Groups[1].Value);
                        heightInPixels = int.Parse(match.Groups[2].Value);
                    }

                    switch (bezelType)
                    {
                        case BezelType.Left:
                            // Millimetres are scaled by pixels per millimetre, e.g. a 5 mm bezel
                            // on a 1920 px, 480 mm wide screen gives 5 * 1920 / 480 = 20 px.
                            value = Math.Round(monitorInfo.LeftBezelInMm * widthInPixels / monitorInfo.ScreenWidthInMm);
                            break;

                        case BezelType.Top:
                            value = Math.Round(monitorInfo.TopBezelInMm * heightInPixels / monitorInfo.ScreenHeightInMm);
                            break;

                        case BezelType.Right:
                            value = Math.Round(monitorInfo.RightBezelInMm * widthInPixels / monitorInfo.ScreenWidthInMm);
                            break;

                        case BezelType.Bottom:
                            value = Math.Round(monitorInfo.BottomBezelInMm * heightInPixels / monitorInfo.ScreenHeightInMm);
                            break;
                    }
                }

                return value;
            }
            catch (Exception)
            {
                return 0;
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
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // One-way converter: pixel bezels are never written back to the monitor information.
            throw new NotSupportedException();
        }
    }
}
