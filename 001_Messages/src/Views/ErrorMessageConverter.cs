using SelraVio;
using System.Windows;

namespace RaldaZa.Views
{
    /// <summary>
    /// Implements an error message converter class
    /// </summary>
    public static class ErrorMessageConverter
    {
        /// <summary>
        /// Converts error messages for an input setting according to the PowerWall status
        /// </summary>
        /// <param name="pWStatus">the powerwall status</param>
        /// <returns>the resource string of the corresponding error message</returns>
        public static string ConvertInputSettingErrorMessage(PowerWallStatus pWStatus)
        {
            // Every status without its own case falls back to the generic input configuration
            // message, so a new status needs a case here to get a specific text.
            switch (pWStatus)
            {
                case PowerWallStatus.AlreadyExists:
                    // The cast expects each resource under these keys to be a string; any other
                    // resource type throws.
                    return (string)Application.Current.Resources["RsInputAlreadyExistsError"];
                case PowerWallStatus.PixelClockError:
                    return (string)Application.Current.Resources["RsInputSettingPixelClockError"];
                case PowerWallStatus.DeleteError:
                    return (string)Application.Current.Resources["RsInputSettingDeleteError"];
                case PowerWallStatus.Used:
                    return (string)Application.Current.Resources["RsInputIsUsedError"];
                default:
                    return (string)Application.Current.Resources["RsInputSettingConfigurationErrorMessage"];
            }
        }

        /// <summary>
        /// Converts error messages for an output setting according to the PowerWall status
        /// </summary>
        /// <param name="pWStatus">the powerwall status</param>
        /// <returns>the resource string of the corresponding error message</returns>
        public static string ConvertOutputSettingErrorMessage(PowerWallStatus pWStatus)
        {
            // Unlike the input variant there is no PixelClockError case, so that status shows the
            // generic output configuration message.
            switch (pWStatus)
            {
                case PowerWallStatus.AlreadyExists:
                    return (string)Application.Current.Resources["RsOutputAlreadyExistsError"];
                case PowerWallStatus.DeleteError:
                    return (string)Application.Current.Resources["RsOutputSettingDeleteError"];
                case PowerWallStatus.Used:
                    return (string)Application.Current.Resources["RsOutputIsUsedError"];
                default:
                    return (string)Application.Current.Resources["RsOutputConfigurationError"];
            }
        }
    }
}
