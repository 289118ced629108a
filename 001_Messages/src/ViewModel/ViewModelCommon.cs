using System;
using System.Net;
using SelraVio;
using RaldaZa.Model.DataLink;
using System.Collections.Generic;
using System.Linq;
using RaldaZa.Messages;
using RaldaZa.Model;
using GalaSoft.MvvmLight.Ioc;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using QH2GOLogger;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// Common validation helpers for the view models.
    /// </summary>
    class ViewModelCommon
    {
        /// <summary>
        /// Determines whether <paramref name="ipAddress"/> is valid
        /// </summary>
        /// <param name="ipAddress">IP address string</param>
        /// <returns>
        /// <c>true</c> if <paramref name="ipAddress"/> is valid; otherwise, <c>false</c>
        /// </returns>
        public static bool IsIPv4Valid(string ipAddress)
        {
            // IsNullOrWhiteSpace already covers empty strings, so a blank or whitespace-only
            // address is rejected before splitting.
            if ((string.IsNullOrEmpty(ipAddress) || string.IsNullOrWhiteSpace(ipAddress))) { return false; }

            string[] ipParts = ipAddress.Split('.');
            // IPAddress.TryParse also accepts short forms such as "10.1", which becomes 10.0.0.1.
            // Requiring four dot-separated parts rejects those.
            if (ipParts.Length != 4) { return false; }

            IPAddress ip = null;
            // The return value is ignored; on failure ip is left null, and the check below relies
            // on that.
            IPAddress.TryParse(ipAddress, out ip);
            if (ip == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines whether a WallDesign on PwOS has a valid configuration for project file saving.
        /// </summary>
        /// <param name="wallDesign">The wall design.</param>
        /// <returns>
        ///   <c>true</c> if configuration is valid; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsWallDesignValid(WallDesign wallDesign)
        {
            // Validate detail timings to ensure they are in the list of valid timings

            // get the list of all valid output detail timings
            List<String> outputDetailTimings = SettingsServiceInterface.GetValidOutputDetailTimingsNames();


            // return false if any output uses an invalid detail timing
            return wallDesign.BackgroundMedias
                .SelectMany(media => media.Devices)
                    .SelectMany(deviceConfig => deviceConfig.DeviceConfigList)
                        .SelectMany(outputConfig => outputConfig.OutputConfigList)
                            .Where(output => !outputDetailTimings.Contains(output.DetailTimingsName))
                                .ToList().Any() ? false : true;

        }

        /// <summary>
        /// Determines whether the given active device contains specified display mode configuration file or not.
        /// </summary>
        /// <param name="activeDevice">The active device.</param>
        /// <returns>
        ///   <c>true</c> if all the configuration for the activeDevice is valid; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSelectedDeviceValid(Device activeDevice)
        {
            // get the list of all valid output detail timings
            List<String> outputDetailTimings = SettingsServiceInterface.GetValidOutputDetailTimingsNames();

            // Starts true, so a device with no configs or no outputs counts as valid.
            bool isActiveDeviceValid = true;

            foreach (DeviceConfig deviceConfig in activeDevice.DeviceConfigList)
            {
                foreach (OutputConfig outputConfig in deviceConfig.OutputConfigList)
                {
                    // String equality here is exact and case-sensitive. The loop keeps scanning
                    // after the first mismatch, but the result stays false.
                    if (!outputDetailTimings.Contains(outputConfig.DetailTimingsName))
                    {
                        isActiveDeviceValid = false;
                    }
                }
            }

            return isActiveDeviceValid;
        }
    }
}
