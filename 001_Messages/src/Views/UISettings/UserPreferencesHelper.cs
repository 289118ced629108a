/*
 * Keeps one process-wide set of UI preferences in memory and mirrors it to a JSON file in the
 * user's settings folder, using ServiceStack.Text for serialization. The first GetInstance call
 * builds the only helper, whose constructor loads the user file and writes it straight back; if
 * that file is missing, it is first seeded from a template beside the executing assembly. The
 * single-value getters check their field and, if it is missing, blank, non-positive or
 * unparseable, replace it with a fixed default and save before returning. Every setter overwrites
 * its field and saves the whole object at once, so the file matches memory after each change.
 */
using SelraVio;
using SelraVio.JsonObjects;
using ServiceStack.Text;
using System;
using System.IO;

namespace RaldaZa.Views.UISettings
{
    public class UserPreferencesHelper
    {

        #region Singleton

        /// <summary>
        /// Created lazily by GetInstance and then shared by all callers for the life of the
        /// process.
        /// </summary>
        private static UserPreferencesHelper instance = null;
        private static readonly object instanceLock = new object();

        public static UserPreferencesHelper GetInstance()
        {
            // The lock makes the null check and the construction atomic, so two threads cannot
            // both construct the helper and each load and save the file.
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new UserPreferencesHelper();
                }
                return instance;
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Only GetPreferences rebuilds this when it is null; the other getters and setters use it
        /// without a null check, so it must already be set when they are called.
        /// </summary>
        private UIPreferences preferences;
        /// <summary>
        /// This template beside the assembly is read only when the user file does not exist yet.
        /// </summary>
        private static string defaultUserPreferencesFilePath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "UIPreferences.json");
        /// <summary>
        /// Every save goes to this path, under the same folder that LoadPreferences creates.
        /// </summary>
        private static string userPreferencesFilePath = Path.Combine(Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings", "UIPreferences.json");
        #endregion

        #region Methods

        #region Getters

        /// <summary>
        /// When preferences is null, this builds and saves a full default set; otherwise it runs
        /// the single-value getters only for their repair-and-save side effects and discards their
        /// results.
        /// </summary>
        public UIPreferences GetPreferences()
        {
            if (preferences == null)
            {
                // LiveModeOffShowThisPopupAgain and IsLeftPanelOverCanvas are left unset here;
                // they get their defaults the first time their own getters run.
                preferences = new UIPreferences();
                preferences.PhysicalViewUnitMeasurement = Enum.GetName(typeof(UnitMeasurement), UnitMeasurement.Meter);
                preferences.DefaultPhysicalViewWidth = 300;
                preferences.DefaultPhysicalViewHeight = 200;
                preferences.DefaultDesignNamePrefix = "New Design ";
                preferences.DefaultExpanderState = Enum.GetName(typeof(ExpanderState), ExpanderState.Expanded);
                preferences.DefaultViewPerspective = Enum.GetName(typeof(ViewPerspective), ViewPerspective.PhysicalViewOnly);
                preferences.DefaultDeviceNamePrefix = "New Device ";
                preferences.SnappingOnWallElementsEnabled = true;

                SavePreferences();
                return preferences;
            }
            // The default view perspective and the live-mode popup flag are not part of this pass,
            // so they are repaired only when their own getters are called.
            GetPhysicalViewUnitMeasurement();
            GetDefaultPhysicalViewWidth();
            GetDefaultPhysicalViewHeight();
            GetDefaultDesignNamePrefix();
            GetDefaultExpanderState();
            GetDefaultDeviceNamePrefix();

            GetSnappingOnWallElementsEnabled();

            GetLeftPanelOverCanvas();

            return preferences;
        }

        public UnitMeasurement GetPhysicalViewUnitMeasurement()
        {
            // A null or blank name is replaced before parsing, because Enum.Parse throws on an
            // empty string.
            if (String.IsNullOrWhiteSpace(preferences.PhysicalViewUnitMeasurement))
            {
                preferences.PhysicalViewUnitMeasurement = Enum.GetName(UnitMeasurement.Meter.GetType(), UnitMeasurement.Meter);
                SavePreferences();
            }
            try
            {
                // Enum.Parse is case-sensitive here: "Meter" parses, but "meter" throws
                // ArgumentException and falls through to the reset below.
                return (UnitMeasurement)Enum.Parse(typeof(UnitMeasurement), preferences.PhysicalViewUnitMeasurement);
            }
            catch (ArgumentException)
            {
                // Resets to the Meter name, saves it, and parses that known-good name, so the
                // method always returns a value instead of throwing.
                preferences.PhysicalViewUnitMeasurement = Enum.GetName(UnitMeasurement.Meter.GetType(), UnitMeasurement.Meter);
                SavePreferences();
                return (UnitMeasurement)Enum.Parse(typeof(UnitMeasurement), preferences.PhysicalViewUnitMeasurement);
            }
        }

        public double GetDefaultPhysicalViewWidth()
        {
            // Covers a field absent from the JSON as well as bad values: a stored 0 or -50 becomes
            // 300 and is written back.
            if (preferences.DefaultPhysicalViewWidth == null || preferences.DefaultPhysicalViewWidth <= 0)
            {
                preferences.DefaultPhysicalViewWidth = 300;
                SavePreferences();
            }
            return preferences.DefaultPhysicalViewWidth.Value;
        }

        public double GetDefaultPhysicalViewHeight()
        {
            // Same repair as the width, with a default height of 200.
            if (preferences.DefaultPhysicalViewHeight == null || preferences.DefaultPhysicalViewHeight <= 0)
            {
                preferences.DefaultPhysicalViewHeight = 200;
                SavePreferences();
            }
            return preferences.DefaultPhysicalViewHeight.Value;
        }

        public string GetDefaultDesignNamePrefix()
        {
            // A prefix of only spaces counts as blank and is replaced by "New Design ", trailing
            // space included.
            if (String.IsNullOrWhiteSpace(preferences.DefaultDesignNamePrefix))
            {
                preferences.DefaultDesignNamePrefix = "New Design ";
                SavePreferences();
            }
            return preferences.DefaultDesignNamePrefix;
        }

        public ExpanderState GetDefaultExpanderState()
        {
            if (String.IsNullOrWhiteSpace(preferences.DefaultExpanderState))
            {
                preferences.DefaultExpanderState = Enum.GetName(ExpanderState.Expanded.GetType(), ExpanderState.Expanded);
                SavePreferences();
            }
            try
            {
                // Same parse-and-reset pattern as GetPhysicalViewUnitMeasurement, with Expanded as
                // the fallback.
                return (ExpanderState)Enum.Parse(typeof(ExpanderState), preferences.DefaultExpanderState);
            }
            catch (ArgumentException)
            {
                preferences.DefaultExpanderState = Enum.GetName(ExpanderState.Expanded.GetType(), ExpanderState.Expanded);
                SavePreferences();
                return (ExpanderState)Enum.Parse(typeof(ExpanderState), preferences.DefaultExpanderState);
            }
        }

        public ViewPerspective GetDefaultViewPerspective()
        {
            if (String.IsNullOrWhiteSpace(preferences.DefaultViewPerspective))
            {
                preferences.DefaultViewPerspective = Enum.GetName(ViewPerspective.PhysicalViewOnly.GetType(), ViewPerspective.PhysicalViewOnly);
                SavePreferences();
            }
            try
            {
                // Same parse-and-reset pattern, with PhysicalViewOnly as the fallback.
                return (ViewPerspective)Enum.Parse(typeof(ViewPerspective), preferences.DefaultViewPerspective);
            }
            catch (ArgumentException)
            {
                preferences.DefaultViewPerspective = Enum.GetName(ViewPerspective.PhysicalViewOnly.GetType(), ViewPerspective.PhysicalViewOnly);
                SavePreferences();
                return (ViewPerspective)Enum.Parse(typeof(ViewPerspective), preferences.DefaultViewPerspective);
            }
        }

        public string GetDefaultDeviceNamePrefix()
        {
            if (String.IsNullOrWhiteSpace(preferences.DefaultDeviceNamePrefix))
            {
                preferences.DefaultDeviceNamePrefix = "New Device ";
                SavePreferences();
            }
            return preferences.DefaultDeviceNamePrefix;
        }

        public bool GetSnappingOnWallElementsEnabled()
        {
            // Null means the flag was never stored, so snapping defaults to on.
            if (preferences.SnappingOnWallElementsEnabled == null)
            {
                preferences.SnappingOnWallElementsEnabled = true;
                SavePreferences();
            }
            return preferences.SnappingOnWallElementsEnabled.Value;
        }

        public bool GetLiveModeOffShowThisPopupAgain()
        {
            // A popup flag that was never stored defaults to true, so the popup shows.
            if (preferences.LiveModeOffShowThisPopupAgain == null)
            {
                preferences.LiveModeOffShowThisPopupAgain = true;
                SavePreferences();
            }
            return preferences.LiveModeOffShowThisPopupAgain.Value;
        }

        #endregion

        #region Setters

        public void SetPhysicalViewUnitMeasurement(UnitMeasurement newPhysicalViewUnitMeasurement)
        {
            // The enum's name is stored, which is the same form the getter later passes to
            // Enum.Parse.
            preferences.PhysicalViewUnitMeasurement = newPhysicalViewUnitMeasurement.ToString();
            SavePreferences();
        }

        public bool GetLeftPanelOverCanvas()
        {
            // Unlike the other flags, this one defaults to false.
            if (preferences.IsLeftPanelOverCanvas == null)
            {
                preferences.IsLeftPanelOverCanvas = false;
                SavePreferences();
            }
            return preferences.IsLeftPanelOverCanvas.Value;
        }


        public void SetLeftPanelOverCanvas(bool isLeftPanelOverCanvas)
        {
            preferences.IsLeftPanelOverCanvas = isLeftPanelOverCanvas;
            SavePreferences();
        }

        /// <summary>
        /// Setters do not validate: a width of 0 is saved as is and only replaced with 300 on the
        /// next GetDefaultPhysicalViewWidth call.
        /// </summary>
        public void SetDefaultPhysicalViewWidth(double newWidth)
        {
            preferences.DefaultPhysicalViewWidth = newWidth;
            SavePreferences();
        }

        public void SetDefaultPhysicalViewHeight(double newHeight)
        {
            preferences.DefaultPhysicalViewHeight = newHeight;
            SavePreferences();
        }

        /// <summary>
        /// A null or blank prefix is stored as given and replaced with the default by the getter
        /// the next time it is read.
        /// </summary>
        public void SetDefaultDesignNamePrefix(string newDefaultDesignNamePrefix)
        {
            preferences.DefaultDesignNamePrefix = newDefaultDesignNamePrefix;
            SavePreferences();
        }

        public void SetDefaultExpanderState(ExpanderState newDefaultExpanderState)
        {
            preferences.DefaultExpanderState = newDefaultExpanderState.ToString();
            SavePreferences();
        }

        public void SetDefaultViewPerspective(ViewPerspective newDefaultViewPerspective)
        {
            preferences.DefaultViewPerspective = newDefaultViewPerspective.ToString();
            SavePreferences();
        }

        public void SetDefaultDeviceNamePrefix(String newDefaultDeviceNamePrefix)
        {
            preferences.DefaultDeviceNamePrefix = newDefaultDeviceNamePrefix;
            SavePreferences();
        }

        public void SetSnappingOnWallElementsEnabled(bool newSnappingOnWallElementsEnabled)
        {
            preferences.SnappingOnWallElementsEnabled = newSnappingOnWallElementsEnabled;
            SavePreferences();
        }

        public void SetLiveModeOffShowThisPopupAgain(bool LiveModeOffShowThisPopupAgain)
        {
            preferences.LiveModeOffShowThisPopupAgain = LiveModeOffShowThisPopupAgain;
            SavePreferences();
        }

        /// <summary>
        /// Replaces the whole shared object, so later getters and saves all work on the instance
        /// passed in.
        /// </summary>
        public void SetPreferences(UIPreferences preferences)
        {
            this.preferences = preferences;
            SavePreferences();
        }


        #endregion

        #region Helpers
        /// <summary>
        /// Private so that GetInstance is the only way to create the helper; it loads first and
        /// then saves what was loaded back to the user file.
        /// </summary>
        private UserPreferencesHelper()
        {
            LoadPreferences();
            SavePreferences();
        }

        private void LoadPreferences()
        {
            // Must stay the same folder as the one in userPreferencesFilePath, or the copy below
            // would target a folder that does not exist.
            String settingsFolder = Path.Combine(Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings");

            if (!File.Exists(userPreferencesFilePath))
            {
                if (!Directory.Exists(settingsFolder))
                {
                    Directory.CreateDirectory(settingsFolder);
                }
                // Seeds the user file from the template, creating the settings folder first if
                // needed.
                FileIO.Copy(defaultUserPreferencesFilePath, userPreferencesFilePath, false);
            }

            string preferencesJson = FileIO.ReadFileToString(userPreferencesFilePath);

            // With no JSON read, an empty object is used; its null fields are filled in later by
            // the getters.
            if (preferencesJson == null)
            {
                preferences = new UIPreferences();
            }
            else
            {
                preferences = JsonSerializer.DeserializeFromString<UIPreferences>(preferencesJson);
            }
        }

        private void SavePreferences()
        {
            // The whole object is serialized and written on every save, so each change rewrites
            // the full file.
            string preferencesJson = JsonSerializer.SerializeToString(preferences);
            FileIO.WriteFileToString(userPreferencesFilePath, preferencesJson);
        }


        #endregion

        #endregion

    }
}
