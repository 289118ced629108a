/*
 * Keeps a catalogue of display output timings drawn from two JSON files. One is a defaults file
 * beside the executing assembly; the other is a per-user file under the home folder's
 * WallDesigns/Settings, which the static constructor makes sure exists. Every query re-reads both
 * files and lists defaults before user entries, so nothing is cached and a default wins over a
 * user entry that matches the same lookup. Writes touch only the user file: each one reads it,
 * replaces or extends its timing list and serializes the whole object back. Public methods
 * translate between the stored OutputDetailTimings form, the OutputSetting form callers use, and
 * live OutputConfig values.
 */
using SelraVio;
using SelraVio.JsonObjects;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace MinoVan
{
    public static class OutputDetailTimingsHelper
    {
        #region Constructor

        /// <summary>
        /// Path of the bundled defaults file; the code here only reads it.
        /// </summary>
        static string defaultOutputTimingsFile;
        /// <summary>
        /// Path of the per-user file that every add, delete and rename rewrites.
        /// </summary>
        static string userOutputTimingsFile;
        /// <summary>
        /// Runs once before first use of any member, so later reads can use userOutputTimingsFile
        /// without checking for it; the settings folder is created first so the file has a
        /// directory to go in.
        /// </summary>
        static OutputDetailTimingsHelper()
        {
            defaultOutputTimingsFile = Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "OutputTimings.json");
            userOutputTimingsFile = Path.Combine(SelraVio.Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings", "UserOutputTimings.json");

            string settingsFolder = Path.Combine(SelraVio.Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings");
            // An existing user file is left as it is, so earlier user entries survive restarts.
            if (!File.Exists(userOutputTimingsFile))
            {
                if (!Directory.Exists(settingsFolder))
                {
                    Directory.CreateDirectory(settingsFolder);
                }
                SelraVio.FileIO.Create(userOutputTimingsFile);
            }
        }

        #endregion

        #region CRUD

        /// <summary>
        /// Merges both lists in file order, defaults before user entries; a name present in both
        /// files appears twice, since Concat merges nothing.
        /// </summary>
        static List<OutputDetailTimings> GetAllJsonDetailTimings()
        {
            List<OutputDetailTimings> userOutputDetailTimings = GetUserJsonDetailTimings();

             return GetDefaultJsonDetailTimings().Concat(userOutputDetailTimings).ToList();
        }

        /// <summary>
        /// Reads only the user file; when FromJson gives null, a new UserSettings is used instead.
        /// </summary>
        static List<OutputDetailTimings> GetUserJsonDetailTimings()
        {
            var txt = SelraVio.FileIO.ReadFileToString(userOutputTimingsFile);
            var userSettings = txt.FromJson<UserSettings>() ?? new UserSettings();

            return userSettings.outputDetailTimings.ToList();
        }

        /// <summary>
        /// Same parsing as the user reader, applied to the defaults file, which also keeps its list
        /// under UserSettings.outputDetailTimings.
        /// </summary>
        static List<OutputDetailTimings> GetDefaultJsonDetailTimings()
        {
            var txt = SelraVio.FileIO.ReadFileToString(defaultOutputTimingsFile);
            var userSettings = txt.FromJson<UserSettings>() ?? new UserSettings();

            return userSettings.outputDetailTimings.ToList();
        }

        /// <summary>
        /// Get converted detail timings default and user's
        /// </summary>
        /// <returns>list of detail timings in OutputSetting format</returns>
        public static List<OutputSetting> GetAllDetailTimings()
        {
            List<OutputDetailTimings> outputDetailTimings = GetAllJsonDetailTimings();
            List<OutputSetting> outputSettings = new List<OutputSetting>();
            // Order is kept: one OutputSetting per stored entry, defaults first, then user
            // entries.
            foreach (OutputDetailTimings setting in outputDetailTimings)
            {
                outputSettings.Add(ConvertToOutputSetting(setting));
            }
            return outputSettings;
        }

        /// <summary>
        /// Convert OutputDetailTimings (displaydevice settings to OutputSetting format)
        /// </summary>
        /// <param name="jsonSetting">output setting in json format to be converted</param>
        /// <returns>converted output setting</returns>
        static OutputSetting ConvertToOutputSetting(OutputDetailTimings jsonSetting)
        {
            // Lets GetOutputSetting pass a failed Find straight through and return null.
            if (jsonSetting == null) return null;
            // Copies fields one to one, with Name becoming FriendlyName and Width, Height and
            // Refresh_mHz becoming the Output fields; no value is recomputed.
            var outputSetting = new OutputSetting()
            {
                FriendlyName = jsonSetting.Name,
                IsDefault = jsonSetting.IsDefault,
                OutputWidth = jsonSetting.Width,
                OutputHeight = jsonSetting.Height,
                OutputRefresh_mHz = jsonSetting.Refresh_mHz,
                HActive = jsonSetting.HActive,
                VActive = jsonSetting.VActive,
                PixelClock_kHz = jsonSetting.PixelClock_kHz,
                HFPorch = jsonSetting.HFPorch,
                HSync = jsonSetting.HSync,
                HBPorch = jsonSetting.HBPorch,
                VFPorch = jsonSetting.VFPorch,
                VSync = jsonSetting.VSync,
                VBPorch = jsonSetting.VBPorch,
                HSyncPolarity = jsonSetting.HSyncPolarity,
                VSyncPolarity = jsonSetting.VSyncPolarity,
            };
            return outputSetting;
        }
        /// <summary>
        /// Get all valid names of detail timings
        /// </summary>
        /// <returns>list of names, from default names from file stored and user names</returns>
        public static List<string> GetOutputDetailTimingNames()
        {
            List<OutputSetting> allOutputDetailTimings = GetAllDetailTimings();
            List<string> names = new List<string>();
            // Three names are left out of this list even when a file holds them, but
            // GetDetailTimingsFromName and GetOutputSetting still find them, because they search
            // the unfiltered list.
            foreach (OutputSetting detailTiming in allOutputDetailTimings)
            {
                // Workaround until supported for real
                if (detailTiming.FriendlyName == "2732x1536@60" || 
                    detailTiming.FriendlyName == "3200x2400@60" ||
                    detailTiming.FriendlyName == "3840x2160@60")
                {
                    continue;
                }

                names.Add(detailTiming.FriendlyName);
            }

            // Unknown is always appended last, matching the placeholder name
            // GetDetailTimingsFromName returns when nothing matches.
            names.Add("Unknown");
            return names;
        }

        /// <summary>
        /// A null name skips the search. Matching trims both sides but is case-sensitive, unlike
        /// the case-insensitive lookups elsewhere in this class.
        /// </summary>
        public static OutputDetailTimings GetDetailTimingsFromName(string detailTimingsName)
        {
            List<OutputDetailTimings> allOutputDetailTimings = GetAllJsonDetailTimings();

            if (detailTimingsName != null)
            {
                foreach (OutputDetailTimings outputDetailTiming in allOutputDetailTimings)
                {
                    // For example, " 1920x1080@60 " matches a stored "1920x1080@60", but
                    // "1920X1080@60" does not.
                    if (detailTimingsName.Trim() == outputDetailTiming.Name.Trim())
                    {
                        return outputDetailTiming;
                    }
                }
            }

            // No match yields a new entry named Unknown with every other field at its default
            // value, not null.
            return new OutputDetailTimings { Name = "Unknown" };
        }

        /// <summary>
        /// Returns the name of the first stored entry whose screen mode and all timing fields equal
        /// the config's. With no match the call also writes: it builds a U_ name and appends the
        /// config's timings to the user file. A second call with the same config then finds that
        /// saved entry and returns the same name.
        /// </summary>
        public static string GetDetailTimingsNameFromValues(SelraVio.JsonObjects.OutputConfig outputConfig)
        {
            List<OutputDetailTimings> allOutputDetailTimings = GetAllJsonDetailTimings();

            foreach (OutputDetailTimings outputDetailTiming in allOutputDetailTimings)
            {
                if (outputDetailTiming.Width == outputConfig.ScreenMode.Width &&
                    outputDetailTiming.Height == outputConfig.ScreenMode.Height &&
                    outputDetailTiming.Refresh_mHz == outputConfig.ScreenMode.Refresh_mHz &&
                    outputDetailTiming.HActive == outputConfig.HActive &&
                    outputDetailTiming.VActive == outputConfig.VActive &&
                    outputDetailTiming.PixelClock_kHz == outputConfig.PixelClock_kHz &&
                    outputDetailTiming.HFPorch == outputConfig.HFPorch &&
                    outputDetailTiming.HSync == outputConfig.HSync &&
                    outputDetailTiming.HBPorch == outputConfig.HBPorch &&
                    outputDetailTiming.VFPorch == outputConfig.VFPorch &&
                    outputDetailTiming.VSync == outputConfig.VSync &&
                    outputDetailTiming.VBPorch == outputConfig.VBPorch &&
                    outputDetailTiming.HSyncPolarity == outputConfig.HSyncPolarity &&
                    outputDetailTiming.VSyncPolarity == outputConfig.VSyncPolarity)
                {
                    return outputDetailTiming.Name;
                }
            }

            // Width, height and refresh are cast to int before naming; for example, 1920, 1080 and
            // 60000 mHz give U_1920x1080@60, or U_1920x1080@60_1 if that name is taken.
            string unknownDetailTimings = GenerateOutputName((int)outputConfig.ScreenMode.Width, (int)outputConfig.ScreenMode.Height, (int)outputConfig.ScreenMode.Refresh_mHz);

            AddDetailTimingsFromOutputConfig(outputConfig, unknownDetailTimings);

            return unknownDetailTimings;
        }

        public static void AddDetailTimingsFromOutputConfig(SelraVio.JsonObjects.OutputConfig outputConfig, string name)
        {
            AddUserDetailTimings(new OutputDetailTimings()
            {
                Name = name,
                Width = (int)outputConfig.ScreenMode.Width,
                Height = (int)outputConfig.ScreenMode.Height,
                Refresh_mHz = (int)outputConfig.ScreenMode.Refresh_mHz,
                HActive = outputConfig.HActive,
                VActive = outputConfig.VActive,
                PixelClock_kHz = outputConfig.PixelClock_kHz,
                HFPorch = outputConfig.HFPorch,
                HSync = outputConfig.HSync,
                HBPorch = outputConfig.HBPorch,
                VFPorch = outputConfig.VFPorch,
                VSync = outputConfig.VSync,
                VBPorch = outputConfig.VBPorch,
                HSyncPolarity = outputConfig.HSyncPolarity,
                VSyncPolarity = outputConfig.VSyncPolarity
            });
        }
        /// <summary>
        /// Add user's output setting
        /// </summary>
        /// <param name="outputSetting">new output setting to be added</param>
        public static PowerWallStatus AddUserOutputSetting(OutputSetting outputSetting)
        {
            // Null input fails before any file is read.
            if (outputSetting == null)
            {
                return PowerWallStatus.Failure;
            }

            // Convert cvtr to timing
            MinoVan.Settings.Timings timing = MinoVan.Settings.DisplayDeviceHelper.CalculateCVTRv1Timings((uint)outputSetting.OutputWidth, (uint)outputSetting.OutputHeight, (uint)outputSetting.OutputRefresh_mHz / 1000);

            //Convert OutputSetting format to OutputDetailTiming json format
            OutputDetailTimings detailTimings = new OutputDetailTimings();
            // Only the name and the output width and height come from the caller. Every timing
            // field is taken from CalculateCVTRv1Timings, whose refresh argument is whole hertz
            // because the cast to uint comes before the division by 1000; 59940 mHz is passed as
            // 59.
            detailTimings.Name = outputSetting.FriendlyName;
            detailTimings.IsDefault = false;
            detailTimings.Width = (int)outputSetting.OutputWidth;
            detailTimings.Height = (int)outputSetting.OutputHeight;
            // The stored refresh is the computed refresh times 1000, truncated to int, so it can
            // differ from the caller's OutputRefresh_mHz.
            detailTimings.Refresh_mHz = (int)(timing.VerticalRefresh * 1000);
            detailTimings.HActive = (int) timing.Width;
            detailTimings.VActive = (int) timing.Height;
            // PixelClock is scaled by 1000 and truncated to int in the same way.
            detailTimings.PixelClock_kHz = (int)(timing.PixelClock * 1000);
            detailTimings.HFPorch = (int) timing.HorizentalFrontPorch;
            detailTimings.HSync = (int) timing.HorizentalSync;
            detailTimings.HBPorch = (int) timing.HorizentalBackPorch;
            detailTimings.VFPorch = (int) timing.VerticalFrontPorch;
            detailTimings.VSync = (int) timing.VerticalSync;
            detailTimings.VBPorch = (int) timing.VerticalBlackPorch;
            // Polarities are stored as 1 for true and 0 for false.
            detailTimings.HSyncPolarity = timing.HorizentalSyncPolarity ? 1 : 0;
            detailTimings.VSyncPolarity = timing.VerticalSyncPolarity ? 1 : 0;

            //if detailtiming exists drop, if not add
            if (GetAllJsonDetailTimings().Exists(j => j.Name.Equals(detailTimings.Name, StringComparison.InvariantCultureIgnoreCase)))
            {
                // A name already used by a default or user entry, compared without case, is
                // refused and nothing is written.
                return PowerWallStatus.AlreadyExists;
            }
            AddUserDetailTimings(detailTimings);
            return PowerWallStatus.Success;
        }

        /// <summary>
        /// Delete user's output settings
        /// </summary>
        /// <param name="outputSettingListName">names of output settings to be deleted</param>
        public static PowerWallStatus DeleteUserOutputSetting(List<string> outputSettingListName)
        {
            // Removes the first case-insensitive match for each requested name. Names with no user
            // entry, including names found only in the defaults file, are skipped and the result
            // is still Success.
            List<OutputDetailTimings> detailTimings = GetUserJsonDetailTimings();

            foreach (string outputSettingName in outputSettingListName)
            {
                OutputDetailTimings timings = detailTimings.Find(s => s.Name.Equals(outputSettingName, StringComparison.InvariantCultureIgnoreCase));
                if (timings != null)
                {
                    detailTimings.Remove(timings);
                }
            }
            // The user file is read again, and only the outputDetailTimings property of that fresh
            // object is replaced before the whole object is serialized back.
            var txt = SelraVio.FileIO.ReadFileToString(userOutputTimingsFile);
            var userSettings = txt.FromJson<UserSettings>() ?? new UserSettings();

            userSettings.outputDetailTimings = detailTimings;
            string newJson = userSettings.SerializeToString();
            SelraVio.FileIO.WriteFileToString(userOutputTimingsFile, newJson);
            return PowerWallStatus.Success;
        }
        /// <summary>
        /// Add a user detail timings json format
        /// </summary>
        /// <param name="detailTimings">new detail timings to be added</param>
        public static void AddUserDetailTimings(OutputDetailTimings detailTimings)
        {
            // Reads, appends and rewrites the whole user file with no duplicate check.
            // AddUserOutputSetting checks names itself, and GetDetailTimingsNameFromValues gets a
            // unique name from GenerateOutputName.
            var txt = SelraVio.FileIO.ReadFileToString(userOutputTimingsFile);
            var userSettings = txt.FromJson<UserSettings>() ?? new UserSettings();

            userSettings.outputDetailTimings.Add(detailTimings);

            txt = userSettings.SerializeToString();
            SelraVio.FileIO.WriteFileToString(userOutputTimingsFile, txt);
        }
        #endregion

        /// <summary>
        /// Automatically generate unique output name
        /// </summary>
        /// <param name="outputWidth">output width</param>
        /// <param name="outputHeight">output height</param>
        /// <param name="refreshRate_mHz">frequency refresh</param>
        /// <returns>output setting name</returns>
        static string GenerateOutputName(int outputWidth, int outputHeight, int refreshRate_mHz)
        {
            // Refresh is cut to whole hertz by integer division, so 59940 gives @59.
            string defaultName = "U_" + outputWidth + "x" + outputHeight + "@" + (refreshRate_mHz / 1000);
            int i = 1;
            string name = defaultName;
            var detailTimings = GetAllJsonDetailTimings();
            // The lambda reads the current value of name on each pass, so suffixes run _1, _2 and
            // so on until no default or user entry matches without case.
            while (detailTimings.Exists(j => j.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase)))
            {
                name = defaultName + "_" + i;
                i++;
            }
            return name;
        }

        /// <summary>
        /// Rename a user output setting
        /// </summary>
        /// <param name="oldName">old output setting name</param>
        /// <param name="newName">new output setting name</param>
        public static PowerWallStatus RenameOutputSetting(string oldName, string newName)
        {
            // Only user entries can be renamed; a name found only in the defaults gives Failure.
            List<OutputDetailTimings> detailTimings = GetUserJsonDetailTimings();

            OutputDetailTimings oldDetailTiming = detailTimings.Find(s => s.Name.Equals(oldName, StringComparison.InvariantCultureIgnoreCase));
            if (oldDetailTiming == null)
                return PowerWallStatus.Failure;

            // The clash check looks at user entries only, without case. Renaming abc to ABC counts
            // as a clash because the old entry is still in the list under abc.
            if (detailTimings.Exists(s => s.Name.Equals(newName, StringComparison.InvariantCultureIgnoreCase)))
            {
                return PowerWallStatus.AlreadyExists;
            }

            // The found entry is changed in place inside detailTimings, and that list is then
            // written as the whole user list.
            oldDetailTiming.Name = newName;
            var txt = SelraVio.FileIO.ReadFileToString(userOutputTimingsFile);
            var userSettings = txt.FromJson<UserSettings>() ?? new UserSettings();
            
            userSettings.outputDetailTimings = detailTimings;
            txt = userSettings.SerializeToString();
            SelraVio.FileIO.WriteFileToString(userOutputTimingsFile, txt);
            return PowerWallStatus.Success;
        }
        /// <summary>
        /// Edit output setting information
        /// </summary>
        /// <param name="oldOutputSettingName">output setting name before edit</param>
        /// <param name="newOutputSettingInfo">new info output setting name</param>
        public static PowerWallStatus EditOutputSettingInfo(string oldOutputSettingName, OutputSetting newOutputSettingInfo)
        {
            // The old user entry is captured before deletion so it can be put back; it is null
            // when the name is not a user entry.
            OutputDetailTimings backupDetailTimings = GetUserJsonDetailTimings().Find(s => s.Name.Equals(oldOutputSettingName, StringComparison.InvariantCultureIgnoreCase));

            PowerWallStatus editResolutionStatus = DeleteUserOutputSetting(new List<string>() { oldOutputSettingName });

            if (editResolutionStatus != PowerWallStatus.Success)
            {
                return editResolutionStatus;
            }

            // The replacement goes through AddUserOutputSetting, so its timings are recomputed and
            // its name must be free among defaults and the remaining user entries; reusing the
            // same name works because the old entry is already gone.
            editResolutionStatus = AddUserOutputSetting(newOutputSettingInfo);

            // In case of error, we add the old version back
            if (editResolutionStatus != PowerWallStatus.Success)
            {
                if (backupDetailTimings != null)
                {
                    // The restored entry is appended, so it ends up at the end of the user list
                    // rather than in its former position.
                    AddUserDetailTimings(backupDetailTimings);
                }
                return editResolutionStatus;
            }

            return PowerWallStatus.Success;
        }

        public static OutputSetting GetOutputSetting(string name)
        {
            List<OutputDetailTimings> detailTimings = GetAllJsonDetailTimings();
            // Case-insensitive lookup over defaults, then user entries; no match returns null.
            OutputDetailTimings outputDetailTiming = detailTimings.Find(j => j.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));

            return ConvertToOutputSetting(outputDetailTiming);
        }
        
    }
}
