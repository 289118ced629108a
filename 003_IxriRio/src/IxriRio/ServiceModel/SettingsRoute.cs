using System.Collections.Generic;
using SelraVio;
using ServiceStack;

namespace IxriRio.ServiceModel
{
    /// <summary>
    /// Request DTOs of SettingsService. Monitor ids ("Manufacturer - Model") and setting names go in the body or the query, not in the path.
    /// </summary>
    public class SettingsRoute
    {
        [Route("/GetDefaultMonitorInfo", "GET")]
        public class GetDefaultMonitorInfo
        {
        }

        /// <summary>Body: the MonitorInfo.</summary>
        [Route("/SetDefaultMonitorInfo", "PUT")]
        public class SetDefaultMonitorInfo : MonitorInfo
        {
        }

        [Route("/GetOutputDetailTimings", "GET")]
        public class GetOutputDetailTimings
        {
        }

        [Route("/GetOutputDetailTimingsNames", "GET")]
        public class GetOutputDetailTimingsNames
        {
        }

        [Route("/GetMonitorDB", "GET")]
        public class GetMonitorDB
        {
        }

        /// <summary>Query: MonitorId.</summary>
        [Route("/GetMonitorInDesignContextList", "GET")]
        public class GetMonitorInDesignContextList
        {
            /// <summary>
            /// An id in "Manufacturer - Model" form, e.g. "Generic - Default HD"
            /// (DEFAULT_MONITOR_ID). It is sent in the query, not the path.
            /// </summary>
            public string MonitorId { get; set; }
        }

        /// <summary>Body: the MonitorInfo.</summary>
        [Route("/AddMonitorInfo", "POST")]
        public class AddMonitorInfo : MonitorInfo
        {
        }

        /// <summary>Body: the InputSetting.</summary>
        [Route("/AddInputSetting", "POST")]
        public class AddInputSetting : InputSetting
        {
        }

        /// <summary>Body: the list of InputSetting.</summary>
        [Route("/DeleteInputSetting", "POST")]
        public class DeleteInputSetting : List<InputSetting>
        {
        }

        /// <summary>Body: the InputSetting and OriginalInputSettingName.</summary>
        [Route("/EditInputSettingInfo", "PUT")]
        public class EditInputSettingInfo : InputSetting
        {
            /// <summary>
            /// The name the setting had before this edit. The inherited fields carry the edited
            /// values, so this name is what identifies the stored entry.
            /// </summary>
            public string OriginalInputSettingName { get; set; }
        }

        /// <summary>Body: the OutputSetting.</summary>
        [Route("/AddOutputSetting", "POST")]
        public class AddOutputSetting : OutputSetting
        {
        }

        /// <summary>Body: the list of OutputSetting.</summary>
        [Route("/DeleteOutputSetting", "POST")]
        public class DeleteOutputSetting : List<OutputSetting>
        {
        }

        /// <summary>Body: the OutputSetting and OriginalOutputSettingName.</summary>
        [Route("/EditOutputSettingInfo", "PUT")]
        public class EditOutputSettingInfo : OutputSetting
        {
            /// <summary>
            /// Same rule as EditInputSettingInfo: this is the name before the edit, and the
            /// inherited fields hold the new values.
            /// </summary>
            public string OriginalOutputSettingName { get; set; }
        }

        /// <summary>Body: OldOutputSettingName, NewOutputSettingName.</summary>
        [Route("/RenameOutputSetting", "PUT")]
        public class RenameOutputSetting
        {
            /// <summary>
            /// Both names travel in the body. Neither one is part of the route.
            /// </summary>
            public string OldOutputSettingName { get; set; }
            public string NewOutputSettingName { get; set; }
        }

        /// <summary>Body: the MonitorInfo and MonitorId (the id before the edit).</summary>
        [Route("/EditMonitorInfo", "PUT")]
        public class EditMonitorInfo : MonitorInfo
        {
            /// <summary>
            /// The id before the edit. Editing the manufacturer or model changes the "Manufacturer
            /// - Model" id, so the inherited fields cannot name the entry that is being replaced.
            /// </summary>
            public string MonitorId { get; set; }
        }

        /// <summary>Query: MonitorIdList=["a","b"].</summary>
        [Route("/DeleteMonitorInfoList", "DELETE")]
        public class DeleteMonitorInfoList
        {
            /// <summary>
            /// A DELETE carries the ids in the query as a list such as ["a","b"]. An empty or
            /// missing list names no monitor.
            /// </summary>
            public List<string> MonitorIdList { get; set; }
        }

        /// <summary>Body: OldMonitorManufacturer, NewMonitorManufacturer.</summary>
        [Route("/RenameMonitorManufacturer", "PUT")]
        public class RenameMonitorManufacturer
        {
            /// <summary>
            /// These are manufacturer names, not monitor ids, so no model part is sent.
            /// </summary>
            public string OldMonitorManufacturer { get; set; }
            public string NewMonitorManufacturer { get; set; }
        }

        /// <summary>Body: OldInputSettingName, NewInputSettingName.</summary>
        [Route("/RenameInputSetting", "PUT")]
        public class RenameInputSetting
        {
            /// <summary>
            /// These are setting names such as "3840x2160@60". They are not ids, and they travel in
            /// the body.
            /// </summary>
            public string OldInputSettingName { get; set; }
            public string NewInputSettingName { get; set; }
        }

        [Route("/GetInputSettings", "GET")]
        public class GetInputSettings
        {
        }

        /// <summary>Body: the InputSetting.</summary>
        [Route("/EditInputSetting", "PUT")]
        public class EditInputSetting : InputSetting
        {
        }

        [Route("/GetDefaultDeviceConfigurations", "GET")]
        public class GetDefaultDeviceConfigurations
        {
        }

        [Route("/GetSourcesMedia", "GET")]
        public class GetSourcesMedia
        {
        }
    }
}
