#pragma warning disable 1591

using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelraVio
{
    namespace JsonObjects
    {

        #region QH2 API 600 objects

        /// <summary>
        /// Information about the endpoint itself (Version, ProductType, FirmwareVersion, FpgaVersion)
        /// </summary>
        public class Info
        {
            public int Version { get; set; }
            public string ProductType { get; set; }
            public string FirmwareVersion { get; set; }
            public string FpgaVersion { get; set; }
            public string HardwareRevision { get; set; }
            public string PartList { get; set; }
            public string InputConnectorType { get; set; }
            public string OutputConnectorType { get; set; }
            public int OutputCount { get; set; }
            public double Temperature { get; set; }
            public string SerialNumber { get; set; }
            public string ModelName { get; set; }
            public string Manufacturer { get; set; }
        }

        /// <summary>
        ///  Input source (description and id)
        /// </summary>
        public class InputSourceInfo
        {
            public string Description { get; set; }
            public string ID { get; set; }
        }


        /// <summary>
        ///  List of input sources and current input source selection
        /// </summary>
        public class InputSourcesInfo
        {
            public string CurrentSelection { get; set; }
            public List<InputSourceInfo> InputSourceList { get; set; }
        }

        /// <summary>
        ///  Output status (output index, active, connected, width, height, refresh rate, CP, audio)
        /// </summary>
        public class OutputStatus
        {
            public int Version { get; set; }
            public int OutputIndex { get; set; }
            public bool Active { get; set; }
            public bool Connected { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            /// <summary>
            /// The _mHz suffix marks millihertz, so 60 Hz travels as 60000. This field is an int,
            /// like VideoMode.RefreshRate_mHz.
            /// </summary>
            public int RefreshRate_mHz { get; set; }
            public string Edid { get; set; }
            public bool CopyProtection { get; set; }
            public bool Audio { get; set; }
            public int AudioDelay { get; set; }
        }

        /// <summary>
        ///  Input Source video mode (width, height, refresh rate, color format)
        /// </summary>
        public class VideoMode
        {
            public int Width { get; set; }
            public int Height { get; set; }
            public int RefreshRate_mHz { get; set; }
            public string ColorFormat { get; set; }
        }

        /// <summary>
        /// Input object
        /// </summary>
        public class Input
        {
            public int Version { get; set; }
            public bool Active { get; set; }
            public bool CopyProtectedSource { get; set; }
            public VideoMode VideoMode { get; set; }

        }

        /// <summary>
        /// Endpoint configuration object
        /// </summary>
        public class Config
        {
            /// <summary>
            /// JSON Protocol version (Integer)
            /// </summary>
            public int Version { get; set; }

            /// <summary>
            /// CP support requested
            /// </summary>
            public bool CopyProtectionSupport { get; set; }

            /// <summary>
            /// Preset InputEDID requested
            /// </summary>
            public bool UsePresetInputEdid { get; set; }

            /// <summary>
            /// MAC address of the endpoint (read only)
            /// </summary>
            public string MacAddress { get; set; }

            /// <summary>
            /// DHCP configuration requested
            /// </summary>
            public bool DHCP { get; set; }

            /// <summary>
            /// IP address assigned to the endpoint
            /// </summary>
            public string IpAddress { get; set; }

            /// <summary>
            /// Subnet Mask assigned to the endpoint
            /// </summary>
            public string SubnetMask { get; set; }

            /// <summary>
            /// Gateway address assigned to the endpoint
            /// </summary>
            public string Gateway { get; set; }

            /// <summary>
            /// Automatic DNS configuration requested
            /// </summary>
            public bool AutomaticDNS { get; set; }

            /// <summary>
            /// DNS address assigned to the endpoint
            /// </summary>
            public string DNS { get; set; }

            /// <summary>
            /// Friendly name of the endpoint
            /// </summary>
            public string FriendlyName { get; set; }
        }

        /// <summary>
        ///  Network configuration (DHCP, IP address, subnet mask, gateway, DNS)
        /// </summary>
        public class NetworkConfig
        {
            public int Version { get; set; }
            public bool DHCP { get; set; }
            public string IpAddress { get; set; }
            public string SubnetMask { get; set; }
            public string Gateway { get; set; }
            public string DNS { get; set; }
        }

        /// <summary>
        ///  Output count value (int)
        /// </summary>
        public class OutputCountValue
        {
            public int OutputCount { get; set; }
        }

        /// <summary>
        ///  Reference input mode (width, height, refresh rate)
        /// </summary>
        public class RefInputMode
        {
            public int RefInputWidth { get; set; }
            public int RefInputHeight { get; set; }
            public int RefInputRefresh_mHz { get; set; }
        }

        /// <summary>
        ///  Configuration Preset object
        /// </summary>
        public class Preset
        {
            public int Version { get; set; }
            public string PresetName { get; set; }
            public int BackgroundColor { get; set; }

            /// <summary>
            /// Reference input mode associated with the preset
            /// </summary>
            public RefInputMode RefInputMode { get; set; }

            /// <summary>
            /// Input Edid associated with the preset
            /// </summary>
            public string InputEdid { get; set; }

            /// <summary>
            /// Output configurations associated with the preset
            /// </summary>
            public List<OutputConfig> OutputConfig { get; set; }

            /// <summary>
            /// Global View associated with the preset
            /// </summary>
            public GlobalView GlobalView { get; set; }
        }

        /// <summary>
        /// Current running preset 
        /// </summary>
        public class CurrentPresetName
        {
            /// <summary>
            /// Current config preset
            /// </summary>
            public string CurrentPreset { get; set; }
        }

        /// <summary>
        ///  Screen Mode object (rotation, width, height, refresh rate)
        /// </summary>
        public class ScreenMode
        {
            public int Rotation { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            /// <summary>
            /// Refresh_mHz is a double here, while every other _mHz field in these objects is an
            /// int. Keep the type when mapping between ScreenMode and the other refresh fields.
            /// </summary>
            public double Refresh_mHz { get; set; }
        }

        /// <summary>
        ///  Destination rectangle (left, top, right, bottom)
        /// </summary>
        public class Destination
        {
            public int Left { get; set; }
            public int Top { get; set; }
            public int Right { get; set; }
            public int Bottom { get; set; }
        }

        /// <summary>
        ///  Source rectangle (left, top, right, bottom)
        /// </summary>
        public class Source
        {
            public int Left { get; set; }
            public int Top { get; set; }
            public int Right { get; set; }
            public int Bottom { get; set; }
        }

        /// <summary>
        ///  Bezel compensation rectangle (left, top, right, bottom)
        /// </summary>
        public class Bezel
        {
            public int Left { get; set; }
            public int Top { get; set; }
            public int Right { get; set; }
            public int Bottom { get; set; }
        }

        /// <summary>
        /// Layout and timing for one output inside a Preset, identified by OutputIndex. AudioDelay
        /// is int? here, so it can stay null. OutputStatus.AudioDelay is a plain int and always
        /// holds a number, 0 when unset. The timing fields below only describe a mode; nothing in
        /// this class relates them to ScreenMode.
        /// </summary>
        public class OutputConfig
        {
            /// <summary>
            /// Output index associated with the output configuration
            /// </summary>
            public int OutputIndex { get; set; }

            /// <summary>
            /// Screen Mode associated with the output configuration
            /// </summary>
            public ScreenMode ScreenMode { get; set; }

            /// <summary>
            /// Destination rectangle associated with the output configuration
            /// </summary>
            public Destination Destination { get; set; }

            /// <summary>
            /// Source rectangle associated with the output configuration
            /// </summary>
            public Source Source { get; set; }

            /// <summary>
            /// Bezel compensation associated with the output configuration
            /// </summary>
            public Bezel Bezel { get; set; }

            /// <summary>
            /// Audio associated with the output configuration
            /// </summary>
            public bool Audio { get; set; }

            /// <summary>
            /// Audio delay associated with the output configuration
            /// </summary>
            public int? AudioDelay { get; set; }

            /// <summary>
            /// Force Output Mode associated with the output configuration
            /// </summary>
            public bool ForceOutputMode { get; set; }

            /// <summary>
            /// HActive mode requested
            /// </summary>
            public int HActive { get; set; }

            /// <summary>
            /// VActive mode requested
            /// </summary>
            public int VActive { get; set; }

            /// <summary>
            /// Pixel Clock (in kHz) mode requested
            /// </summary>
            public int PixelClock_kHz { get; set; }

            /// <summary>
            /// HFPorch mode requested
            /// </summary>
            public int HFPorch { get; set; }

            /// <summary>
            /// HSync mode requested
            /// </summary>
            public int HSync { get; set; }

            /// <summary>
            /// HBPorch mode requested
            /// </summary>
            public int HBPorch { get; set; }

            /// <summary>
            /// VFPorch mode requested
            /// </summary>
            public int VFPorch { get; set; }

            /// <summary>
            /// VSync mode requested
            /// </summary>
            public int VSync { get; set; }

            /// <summary>
            /// VBPorch mode requested
            /// </summary>
            public int VBPorch { get; set; }

            /// <summary>
            /// HSync polarity mode requested
            /// </summary>
            public int HSyncPolarity { get; set; }

            /// <summary>
            /// VSync polarity mode requested
            /// </summary>
            public int VSyncPolarity { get; set; }            
        }

        /// <summary>
        /// Global View object
        /// </summary>
        public class GlobalView
        {
            /// <summary>
            /// Device associated with the preset's global view
            /// </summary>
            public int DeviceID { get; set; }

            /// <summary>
            /// State of the global view
            /// </summary>
            public bool Enabled { get; set; }

            /// <summary>
            /// Top position of the global view
            /// </summary>
            public int Top { get; set; }

            /// <summary>
            /// Left position position of the global view
            /// </summary>
            public int Left { get; set; }
        }

        #endregion

        #region Design API objects

        /// <summary>
        /// Carries two plain ints, so any version check against this object is a numeric
        /// comparison.
        /// </summary>
        public class ApiVersion
        {
            public int APIVersion { get; set; }
            public int MinimumVersion { get; set; }

        }

        public class UserSettings
        {
            /// <summary>
            /// The property name starts with a lower-case letter, and serializers that use member
            /// names write it exactly as spelled. Renaming it changes the stored field name.
            /// </summary>
            public List<OutputDetailTimings> outputDetailTimings { get; set; }

            /// <summary>
            /// The list starts empty rather than null, so a freshly built UserSettings can be added
            /// to without a null check.
            /// </summary>
            public UserSettings() => outputDetailTimings = new List<OutputDetailTimings>();
        }
        /// <summary>
        /// One named output timing. In a consistent set, the refresh follows from the clock and the
        /// total line and frame sizes. For example, 1920+88+44+148 = 2200 and 1080+4+5+36 = 1125.
        /// Then 148500 kHz / (2200 × 1125) = 60 Hz, stored as Refresh_mHz 60000.
        /// </summary>
        public class OutputDetailTimings
        {
            public string Name { get; set; }
            public bool IsDefault { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public int Refresh_mHz { get; set; }
            public int HActive { get; set; }
            public int VActive { get; set; }
            /// <summary>
            /// The clock is in kHz, so 148.5 MHz is stored as 148500.
            /// </summary>
            public int PixelClock_kHz { get; set; }
            public int HFPorch { get; set; }
            public int HSync { get; set; }
            public int HBPorch { get; set; }
            public int VFPorch { get; set; }
            public int VSync { get; set; }
            public int VBPorch { get; set; }
            public int HSyncPolarity { get; set; }
            public int VSyncPolarity { get; set; }
        }

        public class ApiSettings
        {
            public List<string> ManufacturerNameList { get; set; }
        }

        public class ExcludedMonitorIDs
        {
            public List<string> MonitorIdList { get; set; }
            /// <summary>
            /// Starts with an empty list, so a new instance never holds a null list until something
            /// assigns one.
            /// </summary>
            public ExcludedMonitorIDs() =>
            MonitorIdList = new List<string>();
        }

        /// <summary>
        /// The two strings match the Manufacturer and Model pair that MonitorInfo joins with " - "
        /// to form its Id.
        /// </summary>
        public class MonitorId
        {
            public string Manufacturer { get; set; }
            public string Model { get; set; }
        }

        /// <summary>
        /// The DataMember attributes here sit on a class without DataContract. Missing monitor
        /// fields are filled by OnDeserializing, not by the attributes.
        /// </summary>
        public class MainSettings
        {
            public string LastDesignName { get; set; }

            [DataMember(IsRequired = false)]
            public string DefaultMonitorManufacturer { get; set; }

            [DataMember(IsRequired = false)]
            public string DefaultMonitorModel { get; set; }

            /// <summary>
            /// Called with a field name and its read value. A null value for a known field is
            /// replaced by a default, which is both stored on this object and returned. Any other
            /// value, or any other field name, comes back unchanged. Names match ignoring case in
            /// the invariant culture. fieldName must not be null, since Equals is called on it.
            /// </summary>
            public object OnDeserializing(string fieldName, object value)
            {
                if (fieldName.Equals("DefaultMonitorManufacturer", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    // "Generic" and "Default HD" are the same names the parameterless MonitorInfo
                    // constructor sets. Keep both places in step, or the default monitor here will
                    // not match that object's Id.
                    DefaultMonitorManufacturer = "Generic";
                    return DefaultMonitorManufacturer;
                }
                else if (fieldName.Equals("DefaultMonitorModel", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    DefaultMonitorModel = "Default HD";
                    return DefaultMonitorModel;
                }
                // Non-null values are never overridden, even if they are empty strings.
                return value;
            }
        }

        /// <summary>
        /// With DataContract, only members marked DataMember are serialized, each under its
        /// property name.
        /// </summary>
        [DataContract]
        public class UIPreferences
        {
            /// <summary>
            /// IsRequired = true makes DataContractSerializer reject input that lacks this member.
            /// Adding a new required member breaks loading of files written before it existed.
            /// </summary>
            [DataMember(IsRequired = true)]
            public bool OnStartUp_DeviceListPanel_IsCollapsed { get; set; }

            [DataMember(IsRequired = true)]
            public bool OnDeviceCreation_Ask_DefaultPresetsList { get; set; }

            [DataMember(IsRequired = true)]
            public List<string> OnDeviceCreation_DefaultPresetsList { get; set; }

            [DataMember(IsRequired = true)]
            public bool OnStartUp_DeviceConfigPanel_IsCollapsed { get; set; }

            /// <summary>
            /// This is the one optional member, so input without it still loads. OnDeserializing
            /// supplies true when it arrives as null.
            /// </summary>
            [DataMember(IsRequired = false)]
            public bool OnStartUp_BackgroundMediaListPanel_IsCollapsed { get; set; }

            [DataMember(IsRequired = true)]
            public string PhysicalViewUnitMeasurement { get; set; }

            /// <summary>
            /// The nullable type lets a null reach OnDeserializing, which replaces it with 300
            /// (width) or 200 (height).
            /// </summary>
            [DataMember(IsRequired = true)]
            public double? DefaultPhysicalViewWidth { get; set; }

            [DataMember(IsRequired = true)]
            public double? DefaultPhysicalViewHeight { get; set; }

            [DataMember(IsRequired = true)]
            public string DefaultDesignNamePrefix { get; set; }

            [DataMember(IsRequired = true)]
            public string DefaultExpanderState { get; set; }

            [DataMember(IsRequired = true)]
            public string DefaultViewPerspective { get; set; }

            [DataMember(IsRequired = true)]
            public string DefaultDeviceNamePrefix { get; set; }
            
            [DataMember(IsRequired = true)]
            public bool? SnappingOnWallElementsEnabled { get; set; }

            [DataMember(IsRequired = true)]
            public bool? IsLeftPanelOverCanvas { get; set; }

            [DataMember(IsRequired = true)]
            public bool? LiveModeOffShowThisPopupAgain { get; set; }

            /// <summary>
            /// This works the same way as MainSettings.OnDeserializing. Each field that arrives as
            /// null gets the default below, set on this object and returned. Unknown names and
            /// non-null values pass through.
            /// </summary>
            public object OnDeserializing(string fieldName, object value)
            {
                if (fieldName.Equals("OnStartUp_BackgroundMediaListPanel_IsCollapsed", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    // The property is a non-nullable bool, so a missing value would otherwise read
                    // as false. This hook makes the default true instead.
                    OnStartUp_BackgroundMediaListPanel_IsCollapsed = true;
                    return OnStartUp_BackgroundMediaListPanel_IsCollapsed;
                }
                else if (fieldName.Equals("PhysicalViewUnitMeasurement", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    // Enum values are kept as their member names through ToString(). Renaming
                    // UnitMeasurement, ExpanderState or ViewPerspective members changes the text
                    // stored and read back.
                    PhysicalViewUnitMeasurement = UnitMeasurement.Centimeter.ToString();
                    return PhysicalViewUnitMeasurement;
                }
                else if (fieldName.Equals("DefaultPhysicalViewWidth", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    // Only the numbers 300 and 200 are set here. Nothing in this method ties them
                    // to a unit.
                    DefaultPhysicalViewWidth = 300d;
                    return DefaultPhysicalViewWidth;
                }
                else if (fieldName.Equals("DefaultPhysicalViewHeight", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    DefaultPhysicalViewHeight = 200d;
                    return DefaultPhysicalViewHeight;
                }
                else if (fieldName.Equals("DefaultDesignNamePrefix", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    // The trailing space is part of the prefix, so anything appended after it
                    // stays separated, as in "New Design 1".
                    DefaultDesignNamePrefix = "New Design ";
                    return DefaultDesignNamePrefix;
                }
                else if (fieldName.Equals("DefaultExpanderState", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    DefaultExpanderState = ExpanderState.Collapsed.ToString();
                    return DefaultExpanderState;
                }
                else if (fieldName.Equals("DefaultViewPerspective", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    DefaultViewPerspective = ViewPerspective.PhysicalViewOnly.ToString();
                    return DefaultViewPerspective;
                }
                else if (fieldName.Equals("DefaultDeviceNamePrefix", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    DefaultDeviceNamePrefix = "New Device ";
                    return DefaultDeviceNamePrefix;
                }
                else if (fieldName.Equals("SnappingOnWallElementsEnabled", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    SnappingOnWallElementsEnabled = true;
                    return SnappingOnWallElementsEnabled;
                }
                else if (fieldName.Equals("IsLeftPanelOverCanvas", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    // The property is bool?, whose default is null, so false has to be assigned
                    // explicitly for the returned value to be non-null.
                    IsLeftPanelOverCanvas = false;
                    return IsLeftPanelOverCanvas;
                }
                else if (fieldName.Equals("LiveModeOffShowThisPopupAgain", System.StringComparison.InvariantCultureIgnoreCase) && value == null)
                {
                    LiveModeOffShowThisPopupAgain = true;
                    return LiveModeOffShowThisPopupAgain;
                }
                // Reached for non-null values and for field names not listed above.
                return value;
            }
        }

        public class SourcesMediaProvider
        {
            public List<SourceMedia> SourcesMedia { get; set; }

            /// <summary>
            /// The list starts empty, so a new provider holds no media and no null list.
            /// </summary>
            public SourcesMediaProvider() => SourcesMedia = new List<SourceMedia>();
        }
        public class SourceMedia
        {
            public string Name { get; set; }

            public string Path { get; set; }

            /// <summary>
            /// Each new SourceMedia gets this fixed name and path until a caller or deserializer
            /// overwrites them.
            /// </summary>
            public SourceMedia()
            {
                Name = "Default_Source";
                Path = "default_input.jpg";
            }
        }
        public class DeviceLocatingStatus
        {
            public bool Locating { get; set; }
        }
        public class DeviceButtonsLockStatus
        {
            public bool ButtonsLocked { get; set; }
        }
        public class DeviceDisplayInfoShowingStatus
        {
            public bool DisplayInfo { get; set; }
        }
        /// <summary>
        /// Pairs an EDID string with the connector type it belongs to.
        /// </summary>
        public class EdidInfo
        {
            public InputConnectorType InputConnectorType { get; set; }
            public string EdidValue { get; set; }
        }

        /// <summary>
        /// FriendlyName and refInputMode are required, and input missing either is rejected. The
        /// other members may be absent.
        /// </summary>
        [DataContract]
        public class InputSetting
        {
            [DataMember(IsRequired = true)]
            public string FriendlyName { get; set; }

            /// <summary>
            /// With no Name given on DataMember, the contract uses the property name as spelled,
            /// lower-case "r" included.
            /// </summary>
            [DataMember(IsRequired = true)]
            public RefInputMode refInputMode { get; set; }

            [DataMember(IsRequired = false)]
            public string Edid { get; set; }

            [DataMember(IsRequired = false)]
            public bool IsAudioEnabled { get; set; }

            [DataMember(IsRequired = false)]
            public bool IsDefault { get; set; }

            [DataMember(IsRequired = false)]
            public List<EdidInfo> EdidInfoList { get; set; }
        }
        #endregion
    }
}
