/*
 * Central fixed values shared across the application: folder and file names for designs, settings,
 * logs and monitor data, CSV header titles, default monitor and output geometry, numeric limits
 * for validation, unit conversion factors and regular expressions for checking input. Values
 * declared const are copied into each caller at compile time. The static readonly ones, such as
 * the home folder path, are computed when the class is first used.
 */
using System;
using System.ServiceProcess;

namespace SelraVio
{
    public static class Constants
    {
        #region Constants
        public const string WALL_DESIGN_EXTENSION = ".json";
        public const string DESIGNS_FOLDER = "WallDesigns";
        public const string SETTINGS_FOLDER = "Settings";
        public const string USER_SOURCE_MEDIA_IMAGES_FOLDER = "UserSourceMediaImages";
        public const string LOG_FOLDER = "Logs";

        public const string METHOD_ENTERING_MSG = "Entered";
        public const string METHOD_EXITING_MSG = "Exited";
        public const string CRASH_CALL_STACK_MSG = "Application crashed. Call stack";

        public const string RUNTIME_LOG_FILE_NAME = "RuntimeLog.log";
        public const string SERVICE_LOG_FILE_NAME = "ServiceLog.log";
        public const string POWERWAL_UI_LOG_FILE_NAME = "PowerwallUILog.log";

        public const string POWERWALL_SERVICE_LOGGER_NAME = "PowerwallServiceLogger";
        public const string POWERWALL_RUNTIME_LOGGER_NAME = "PowerwallRuntimeLogger";

        public const string MAIN_SETTINGS_FILE_NAME = "MainSettings.json";
        public const string DEFAULT_MONITOR_DB_FILE_NAME = "MonitorDB.csv";
        public const string USER_MONITOR_DB_FILE_NAME = "UserMonitorDB.csv";
        public const string USER_EXCLUDED_MONITOR_LIST_FILE_NAME = "ExcludedMonitors.json";

        /// <summary>
        /// Column header titles for the monitor database CSV files named above.
        /// </summary>
        public const string CSV_COL_TITLE_MANUFACTURER = "Manufacturer";
        public const string CSV_COL_TITLE_MODEL = "Model";
        public const string CSV_COL_TITLE_SCREEN_WIDTH_MM = "Screen Width (mm)";
        public const string CSV_COL_TITLE_SCREEN_HEIGHT_MM = "Screen Height (mm)";
        public const string CSV_COL_TITLE_LEFT_BEZEL_MM = "Left Bezel (mm)";
        public const string CSV_COL_TITLE_RIGHT_BEZEL_MM = "Right Bezel (mm)";
        public const string CSV_COL_TITLE_TOP_BEZEL_MM = "Top Bezel (mm)";
        public const string CSV_COL_TITLE_BOTTOM_BEZEL_MM = "Bottom Bezel (mm)";
        public const string CSV_COL_TITLE_RESOLUTION_WIDTH = "Resolution Width";
        public const string CSV_COL_TITLE_RESOLUTION_HEIGHT = "Resolution Height";
        public const string CSV_COL_TITLE_REFRESH_RATE_HZ = "Refresh Rate (Hz)";
        public const string CSV_COL_TITLE_CASE_WIDTH_MM = "Case Width (mm)";
        public const string CSV_COL_TITLE_CASE_HEIGHT_MM = "Case Height (mm)";
        public const string CSV_COL_TITLE_SCREEN_PIXEL_DENSITY_PPI = "Screen Pixel Density (ppi)";
        public const string CSV_COL_TITLE_SCREEN_ASPECT_RATIO = "Screen Aspect Ratio";
        public const string CSV_COL_TITLE_SCREEN_DIAGONAL_MM = "Screen Diagonal Size (mm)";
        public const string CSV_COL_TITLE_TYPE = "Type";
        public const string CSV_COL_TITLE_TYPE_VALUE = "Monitor";

        public const string DEFAULT_MONITOR_MANUFACTURER = "Generic";
        public const string DEFAULT_MONITOR_MODEL = "Default HD";
        /// <summary>
        /// Evaluates to "Generic - Default HD" at compile time.
        /// </summary>
        public const string DEFAULT_MONITOR_ID = DEFAULT_MONITOR_MANUFACTURER + " - " + DEFAULT_MONITOR_MODEL;

        /// <summary>
        /// The default monitor figures agree with one another. sqrt(527² + 296²) ≈ 604.4 mm gives
        /// the 604 mm diagonal. 1920 px across 527 mm (about 20.75 in) gives about 92.5 ppi, stored
        /// as 92. With every bezel at zero, the case size equals the screen size.
        /// </summary>
        public const double DEFAULT_MONITOR_SCREEN_WIDTH_IN_MM = 527.00;
        public const double DEFAULT_MONITOR_SCREEN_HEIGHT_IN_MM = 296.00;
        public const double DEFAULT_MONITOR_LEFT_BEZEL_IN_MM = 0.00;
        public const double DEFAULT_MONITOR_RIGHT_BEZEL_IN_MM = 0.00;
        public const double DEFAULT_MONITOR_TOP_BEZEL_IN_MM = 0.00;
        public const double DEFAULT_MONITOR_BOTTOM_BEZEL_IN_MM = 0.00;
        public const int DEFAULT_MONITOR_RESOLUTION_WIDTH = 1920;
        public const int DEFAULT_MONITOR_RESOLUTION_HEIGHT = 1080;

        public const int MONITOR_BORDER_MARGIN = 10;
        public const double CANVAS_IMAGE_RESOLUTION = 4200.00;

        public const int DEFAULT_MONITOR_REFRESH_RATE = 60;
        public const double DEFAULT_MONITOR_CASE_WIDTH_IN_MM = 527.00;
        public const double DEFAULT_MONITOR_CASE_HEIGHT_IN_MM = 296.00;
        public const int DEFAULT_MONITOR_SCREEN_PIXEL_DENSITY = 92;
        public const int DEFAULT_MONITOR_SCREEN_ASPECT_RATIO_NUMERATOR = 16;
        public const int DEFAULT_MONITOR_SCREEN_ASPECT_RATIO_DENOMINATOR = 9;
        public const int DEFAULT_MONITOR_SCREEN_DIAGONAL_SIZE_IN_MM = 604;

        /// <summary>
        /// The limits in the other units are the millimetre limits converted: the cm values are the
        /// mm values divided by 10, the m values divided by 1000 and the inch values divided by
        /// 25.4, e.g. 999999.99 / 25.4 ≈ 39370.078.
        /// </summary>
        public const double MIN_FLOAT_UNIT_MEASUREMENT_VALUE_IN_MM = -99999.99;
        public const double MIN_FLOAT_UNIT_MEASUREMENT_VALUE_IN_CM = -9999.999;
        public const double MIN_FLOAT_UNIT_MEASUREMENT_VALUE_IN_M = -99.99999000000001;
        public const double MIN_FLOAT_UNIT_MEASUREMENT_VALUE_IN_INCH = -3937.007480314961;
        public const double MAX_FLOAT_UNIT_MEASUREMENT_VALUE_IN_MM = 999999.99;
        public const double MAX_FLOAT_UNIT_MEASUREMENT_VALUE_IN_CM = 99999.999;
        public const double MAX_FLOAT_UNIT_MEASUREMENT_VALUE_IN_M = 999.99999;
        public const double MAX_FLOAT_UNIT_MEASUREMENT_VALUE_IN_INCH = 39370.07834645669;

        public const string DEFAULT_DEVICE_NAME_PREFIX = "New Device ";
        public const string DEFAULT_DESIGN_NAME_PREFIX = "New Design ";
        public const string DEFAULT_DEVICE_CONFIGURATION_NAME = "Config";
        /// <summary>
        /// Six configurations per device by default, with the count allowed from 1 to 32.
        /// </summary>
        public const int DEFAULT_DEVICE_CONFIG_COUNT = 6;
        public const int DEFAULT_MIN_DEVICE_CONFIG_COUNT = 1;
        public const int DEFAULT_MAX_DEVICE_CONFIG_COUNT = 32;
        /// <summary>
        /// Device limits for a multi-device design and for a single-device design.
        /// </summary>
        public const int MAX_MULTI_DESIGN_DEVICE_COUNT = 16;
        public const int MAX_SINGLE_DESIGN_DEVICE_COUNT = 1;
        public const int MIN_DESIGN_NAME_LENGTH = 1;
        /// <summary>
        /// Matches the {1,64} length bound in REGEX_VALID_DESIGN_NAME.
        /// </summary>
        public const int MAX_DESIGN_NAME_LENGTH = 64;
        public const int MAX_DEVICE_AND_PRESET_NAME_LENGTH = 32;
        public const int UI_CANVAS_DEFAULT_CORNER_OFFSET = 10;
        public const int UI_CANVAS_SCALING_FACTOR = 6;
        public const int MONITOR_BORDER_THICKNESS_DPI = 1;
        public const int UI_CANVAS_SNAP_RANGE = 10;
        public const int UI_CANVAS_ZOOM_FACTOR = 1;
        public const int UI_CANVAS_ZOOM_FACTOR_MIN = 1;
        /// <summary>
        /// Zoom runs from 1 to 15 and starts at 1.
        /// </summary>
        public const int UI_CANVAS_ZOOM_FACTOR_MAX = 15;
        public const int DEFAULT_SOURCE_RECTANGLE_WIDTH = 1920;
        public const int DEFAULT_SOURCE_RECTANGLE_HEIGHT = 1080;
        public const int DEFAULT_DESTINATION_RECTANGLE_WIDTH = 1920;
        public const int DEFAULT_DESTINATION_RECTANGLE_HEIGHT = 1080;
        public const int DEFAULT_SOURCE_HEIGHT = 2160;
        public const int DEFAULT_SOURCE_WIDTH = 3840;
        public const int MAX_SOURCE_WIDTH_OR_HEIGHT = 8192;
        public const int DEFAULT_BEZEL_CONFIG_VALUE = 0;
        public const int DEFAULT_OUTPUT_REFRESH = 60;
        public const int DEFAULT_OUTPUT_HEIGHT = 1080;
        public const int DEFAULT_OUTPUT_WIDTH = 1920;
        public const int DEFAULT_REFRESH_RATE_HZ = 60;
        public const int MIN_REFRESH_RATE_HZ = 1;
        /// <summary>
        /// Refresh rates range from 1 to 240 Hz, with 60 as the default.
        /// </summary>
        public const int MAX_REFRESH_RATE_HZ = 240;
        public const string UI_DEFAULT_SKIN = "Skin.xaml";
        public const string UI_DEFAULT_ICONS = "Icons.xaml";
        public const string UI_DEFAULT_LANGUAGE = "LanguageResource.xaml";
        public const bool UI_SHOW_TOOLTIPS = true;
        public const string DEFAULT_DEVICE_CONFIGS_FILE = "DefaultDeviceConfigs.json";
        public const string INPUT_SETTINGS_FILE = "InputSettings.json";
        public const string USER_INPUT_SETTINGS_FILE = "UserInputSettings.json";
        public const string OUTPUT_DETAIL_TIMINGS_FILE = "OutputTimings.json";
        public const string USER_OUTPUT_DETAIL_TIMINGS_FILE = "UserOutputTimings.json";
        public const string API_SETTINGS_FILE = "ApiSettings.json";
        public const string UI_PREFERENCES_FILE = "UIPreferences.json";
        /// <summary>
        /// Mode names follow the width x height @ refresh form that REGEX_DISPLAY_MODE parses, e.g.
        /// 1920x1080@60.
        /// </summary>
        public const string DEFAULT_OUTPUT_DETAIL_TIMINGS_NAME = "1920x1080@60";

        public const string DEFAULT_INPUT_SETTING_NAME = "3840x2160@60";
        public const string DEFAULT_OUTPUT_SETTING_NAME = "3840x2160@60";

        public const bool DEFAULT_DEVICE_COPY_PROTECTION_SUPPORT = true;
        public const bool DEFAULT_DEVICE_USE_PRESET_INPUT_EDID = false;

        public const string UNKNOWN = "Unknown";
        public const string INACTIVE = "Inactive";
        public const string CUSTOM = "Custom";
        public const string EDID_DEFAULT_VALUE = "0";
        public const string MANUFACTURER_NAME_DEFAULT = "Matrox Graphics Inc";
        public const string SOURCES_MEDIA_FILE = "SourcesMedia.json";
        public const string USER_SOURCES_MEDIA_FILE = "UserSourcesMedia.json";
        public const string DEFAULT_SOURCE_MEDIA_NAME = "Default_Source";
        public const string DEFAULT_SOURCE_MEDIA_PATH = "default_input.jpg";
        public const string UNKNOWN_SOURCE_MEDIA_PATH = "unknown_input.png";
        public const string DEFAULT_SOURCE_MEDIA_PINK_GIRL_NAME = "Pink girl";
        public const string DEFAULT_SOURCE_MEDIA_PINK_NAME = "Pink";
        public const string DEFAULT_SOURCE_MEDIA_PINK_FILENAME = "pink.jpg";
        public const string DEFAULT_SOURCE_MEDIA_PINK_GIRL_FILENAME = "pink_girl.jpg";

        public const UnitMeasurement DEFAULT_PHYSICAL_VIEW_UNIT_MEASUREMENT = UnitMeasurement.Centimeter;
        public const int DEFAULT_PHYSICAL_WALL_WIDTH = 300;
        public const int DEFAULT_PHYSICAL_WALL_HEIGHT = 200;

        public const ExpanderState DEFAULT_EXPANDER_STATE = ExpanderState.Collapsed;
        public const ViewPerspective DEFAULT_VIEW_PERSPECTIVE = ViewPerspective.PhysicalViewOnly;
        public const bool DEFAULT_SNAPPING_ON_WALL_ELEMENTS_ENABLED = true;
        public const bool DEFAULT_IS_LEFT_PANEL_OVER_CANVAS = false;
        public const bool DEFAULT_LIVE_MODE_OFF_SHOW_POPUP = true;

        public const double MAX_PHYSICAL_WALL_WIDTH_DPI = 4000;
        public const double MAX_PHYSICAL_WALL_HEIGHT_DPI = 4000;

        /// <summary>
        /// 20000 mm, the same value as MAX_INPUT_WIDTH_OR_HEIGHT_IN_MM.
        /// </summary>
        public const double MAX_PHYSICAL_WALL_WIDTH_OR_HEIGHT_IN_MM = 20000.00;

        /// <summary>
        /// 192 by 108 cm keeps the 16:9 shape of the 1920x1080 defaults.
        /// </summary>
        public const int DEFAULT_INPUT_WIDTH_IN_CM = 192;
        public const int DEFAULT_INPUT_HEIGHT_IN_CM = 108;

        /// <summary>
        /// 0.0087719... is 1/114, the reciprocal of the maximum, so ratios from 1:114 to 114:1 are
        /// accepted; the _TEXT strings give the same bounds as text.
        /// </summary>
        public const double MIN_INPUT_ASPECT_RATIO = 0.008771929824561403;
        public const double MAX_INPUT_ASPECT_RATIO = 114;
        public const string MIN_INPUT_ASPECT_RATIO_TEXT = "1/114";
        public const string MAX_INPUT_ASPECT_RATIO_TEXT = "114/1";

        /// <summary>
        /// The per-unit sizes are the millimetre values converted: 250 mm is 25 cm, 0.25 m and 250
        /// / 25.4 ≈ 9.843 in; 20000 mm is about 787.40 in.
        /// </summary>
        public const double MIN_INPUT_WIDTH_OR_HEIGHT_IN_MM = 250;
        public const double MIN_INPUT_WIDTH_OR_HEIGHT_IN_CM = 25;
        public const double MIN_INPUT_WIDTH_OR_HEIGHT_IN_M = 0.25;
        public const double MIN_INPUT_WIDTH_OR_HEIGHT_IN_INCH = 9.84251968503937;
        public const double MAX_INPUT_WIDTH_OR_HEIGHT_IN_MM = 20000.00;
        public const double MAX_INPUT_WIDTH_OR_HEIGHT_IN_CM = 2000.00;
        public const double MAX_INPUT_WIDTH_OR_HEIGHT_IN_M = 20.00;
        public const double MAX_INPUT_WIDTH_OR_HEIGHT_IN_INCH = 787.4015748031496;

        public const int DEFAULT_BACKGROUND_MEDIA_ASPECT_RATIO_X = 16;
        public const int DEFAULT_BACKGROUND_MEDIA_ASPECT_RATIO_Y = 9;

        /// <summary>
        /// Scales physical units to canvas units: 1 m maps to 200, 1 cm to 2 and 1 mm to 0.2, so
        /// all three agree on 200 per metre.
        /// </summary>
        public const double METER_TO_DPI_FACTOR = 200.0;
        public const double CENTIMETER_TO_DPI_FACTOR = 2.0;
        public const double MILLIMETER_TO_DPI_FACTOR = 0.2;

        /// <summary>
        /// Accepts a lone minus sign so that partly typed negatives pass. Beyond that it accepts 0,
        /// a negative number of up to five digits or a positive number of up to six digits, with no
        /// leading zeros.
        /// </summary>
        public const string REGEX_6_CHARS_INTEGER_STRING = "^(-|0|-[1-9][0-9]{0,4}|[1-9][0-9]{0,5})$";
        public const string REGEX_6_CHARS_POSITIVE_INTEGER_STRING = "^(0|[1-9][0-9]{0,5})$";
        /// <summary>
        /// Same shape as the integer patterns, with up to two decimal places. A trailing point such
        /// as "12." is also accepted while typing.
        /// </summary>
        public const string REGEX_9_CHARS_FLOAT_STRING = @"^(-|0|-[0-9](\.[0-9]{0,2})?|-[1-9][0-9]{0,4}(\.[0-9]{0,2})?|[0-9](\.[0-9]{0,2})?|[1-9][0-9]{0,5}(\.[0-9]{0,2})?)$";
        public const string REGEX_9_CHARS_POSITIVE_FLOAT_STRING = @"^(0|[0-9](\.[0-9]{0,2})?|[1-9][0-9]{0,5}(\.[0-9]{0,2})?)$";
        /// <summary>
        /// Case-insensitive. Rejects the reserved device names such as CON, NUL, COM1 or LPT1, with
        /// or without an extension, and any name starting with a dot. Otherwise it allows 1 to 64
        /// characters, excluding control characters and the listed punctuation.
        /// </summary>
        public const string REGEX_VALID_DESIGN_NAME = @"(?i)^(?!^(PRN|AUX|NUL|CON|COM\d|LPT\d|\..*)(\..+)?$)[^\x00-\x1f\\?*:\"";|/<>!@#$%^&()+]{1,64}$";
        /// <summary>
        /// A name must start with a word character or hyphen and may contain spaces after that; the
        /// lookbehind rejects a trailing space.
        /// </summary>
        public const string REGEX_GENERIC_VALID_NAME = @"^[\w-][\w-\x20]*(?<!\x20)$";
        /// <summary>
        /// Also allows @ after the first character, so names like 3840x2160@60 pass.
        /// </summary>
        public const string REGEX_VALID_INPUT_OUTPUT_SETTING_NAME = @"^[\w-][\w-\x20@]*(?<!\x20)$";
        public const string REGEX_DISPLAY_MODE = @"^(\d+)x(\d+)@(\d+)|" + INACTIVE + "|" + UNKNOWN + "$";
        public const string CANVAS_IMAGE_FILE_NAME = "canvasImage.jpg";


        public static readonly string DEVICE_ROUTE_PREFIX = "Device/";
        public static readonly string GET_DEVICE_API_ROUTE = DEVICE_ROUTE_PREFIX + "/APIVersion";

        public static readonly string HTTP_PREFIX = "http://";
        public static readonly string HTTPs_PREFIX = "https://";

        public static readonly int DEVICE_API_PORT_NUMBER = 9080;

        public const string SERVICE_BASE_URL = "http://localhost:8090/";

        /// <summary>
        /// Resolved at type initialisation to the machine-wide application data folder.
        /// </summary>
        public static readonly string HOME_FOLDER_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString();
        public static readonly string UNSUPPORTED_DESIGN_VERSIONS_FOLDER = "Unsupported Designs";
        public static readonly string RESOURCE_IMAGE_FOLDER = "Resources/Images";

        /// <summary>
        /// Rounded to 5.08 and stored as decimal, which is 2.54 cm per inch times the 2.0
        /// centimetre factor.
        /// </summary>
        public static readonly decimal INCH_TO_DPI_FACTOR = (decimal)Math.Round(5.08001016002032, 2);

        public static readonly string FONT_FAMILY_NAME = "Times New Roman";
        public static readonly double HEADER_FONT_SIZE = 20;
        public static readonly double NORMAL_FONT_SIZE = 10;

        public const string PW_VERSION = "2.0";

        /// <summary>
        /// The Local\ prefix places the named event and mutex in the current session's kernel
        /// object namespace.
        /// </summary>
        public const string APPLICATION_RUNNING_EVENT_NAME = "Local\\Solvitra.PowerWall.AlreadyRunning.Event";
        public const string APPLICATION_RUNNING_MUTEX_NAME = "Local\\Solvitra.PowerWall.SingleInstance.Run";

        public const string MONITOR_SCREEN_BACKGROUND_FILLER_COLOR = "DarkGray";

        public const int MAX_MULTIDESIGN_BACKGROUND_MEDIA_COUNT = 16;
        public const int MIN_RESOLUTION_SIZE = 256;
        /// <summary>
        /// Resolution dimensions range from 256 to 7680 pixels; output width and height have lower
        /// caps of 2048 and 1365.
        /// </summary>
        public const int MAX_RESOLUTION_SIZE = 7680;
        public const int MAX_OUTPUT_WIDTH_RESOLUTION_SIZE = 2048;
        public const int MAX_OUTPUT_HEIGHT_RESOLUTION_SIZE = 1365;
        /// <summary>
        /// Bezel sizes range from 0 to 500 mm; case and screen sizes range from 0 to 3000 mm.
        /// </summary>
        public const double MIN_BEZEL_VALUE_IN_MM = 0;
        public const double MAX_BEZEL_VALUE_IN_MM = 500;
        public const double MIN_SCREEN_CASE_IN_MM = 0;
        public const double MAX_SCREEN_CASE_IN_MM = 3000;
        public const double MIN_SCREEN_SIZE_IN_MM = 0;
        public const double MAX_SCREEN_SIZE_IN_MM = 3000;
        /// <summary>
        /// Monitor aspect ratio, pixel density and refresh rate each accept values from 1 to 5000.
        /// </summary>
        public const int MIN_MONITOR_ASPECT_RATIO = 1;
        public const int MAX_MONITOR_ASPECT_RATIO = 5000;
        public const int MIN_MONITOR_PIXEL_DENSITY = 1;
        public const int MAX_MONITOR_PIXEL_DENSITY = 5000;
        public const int MIN_MONITOR_REFRESH_RATE = 1;
        public const int MAX_MONITOR_REFRESH_RATE = 5000;
        #endregion
    }
}
