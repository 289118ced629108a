using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SelraVio;

namespace RaldaZa.Views
{
    /// <summary>
    /// Helpers of the views: visual tree search, wait cursor, images and display texts of the SelraVio enums.
    /// </summary>
    public static class Utils
    {
        #region Visual Tree

        /// <summary>
        /// Finds the first visual child of type T of an element (depth first).
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            return FindChildren<T>(parent).FirstOrDefault();
        }

        /// <summary>
        /// Finds all visual children of type T of an element, in the order of the visual tree (depth first).
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            return Components.DeviceMenuPanel.FindVisualChildren<T>(parent);
        }

        /// <summary>
        /// Finds the nearest visual parent of type T of an element.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as T;
        }

        #endregion

        #region Cursor

        /// <summary>
        /// Shows the wait cursor until the application is idle again.
        /// </summary>
        public static void ShowApplicationWaitCursorUntilIdle()
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                return;
            }

            dispatcher.Invoke(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
                dispatcher.BeginInvoke(new Action(() => Mouse.OverrideCursor = null), DispatcherPriority.ApplicationIdle);
            });
        }

        #endregion

        #region Images

        /// <summary>
        /// Gives the absolute path of an image: the path itself when it is an existing absolute path, else the file in the
        /// application's image folder or in the user's source media images folder; unknown_input.png when none exists.
        /// </summary>
        public static string GetImageResourceAbsolutePath(string fileName)
        {
            string imageFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.RESOURCE_IMAGE_FOLDER);
            string unknownImage = Path.GetFullPath(Path.Combine(imageFolder, Constants.UNKNOWN_SOURCE_MEDIA_PATH));

            if (string.IsNullOrEmpty(fileName))
            {
                return unknownImage;
            }

            if (Path.IsPathRooted(fileName) && File.Exists(fileName))
            {
                return fileName;
            }

            string candidate = Path.Combine(imageFolder, fileName);
            if (File.Exists(candidate))
            {
                return Path.GetFullPath(candidate);
            }

            candidate = Path.Combine(Constants.HOME_FOLDER_PATH, Constants.DESIGNS_FOLDER, Constants.SETTINGS_FOLDER,
                Constants.USER_SOURCE_MEDIA_IMAGES_FOLDER, Path.GetFileName(fileName));
            if (File.Exists(candidate))
            {
                return candidate;
            }

            return unknownImage;
        }

        #endregion

        #region Unit Measurement

        /// <summary>
        /// Rounds a value in millimeters to the precision shown in the given unit (two decimals).
        /// </summary>
        public static double RoundValueAtUnitMeasurement(double valueInMm, UnitMeasurement unitMeasurement)
        {
            double valueInUnit = UnitMeasurementHelper.ConvertToUnitMeasurement(valueInMm, UnitMeasurement.Millimeter, unitMeasurement);
            return UnitMeasurementHelper.ConvertToUnitMeasurement(Math.Round(valueInUnit, 2), unitMeasurement, UnitMeasurement.Millimeter);
        }

        /// <summary>
        /// Display text of a unit: its language resource (full name) or its symbol.
        /// </summary>
        public static string UnitMeasurementToString(UnitMeasurement unitMeasurement, bool isFullName)
        {
            if (isFullName)
            {
                return GetLanguageResource("RsUnitMeasurement" + unitMeasurement);
            }

            switch (unitMeasurement)
            {
                case UnitMeasurement.Meter:
                    return "m";
                case UnitMeasurement.Centimeter:
                    return "cm";
                case UnitMeasurement.Millimeter:
                    return "mm";
                case UnitMeasurement.Inch:
                    return "in";
                default:
                    return unitMeasurement.ToString();
            }
        }

        #endregion

        #region Enum Display Texts

        /// <summary>
        /// Display text of an expander state.
        /// </summary>
        public static string ExpanderStateToString(ExpanderState expanderState)
        {
            return GetLanguageResource("RsExpanderState" + expanderState);
        }

        /// <summary>
        /// Display text of a view perspective.
        /// </summary>
        public static string ViewPerspectiveToString(ViewPerspective viewPerspective)
        {
            return GetLanguageResource("RsViewPerspective" + viewPerspective);
        }

        /// <summary>
        /// Display text of an adjustment mode.
        /// </summary>
        public static string AdjustmentModeToString(AdjustmentMode adjustmentMode)
        {
            return GetLanguageResource("RsAdjustmentMode" + adjustmentMode);
        }

        private static string GetLanguageResource(string key)
        {
            return Application.Current?.TryFindResource(key) as string;
        }

        #endregion
    }
}
