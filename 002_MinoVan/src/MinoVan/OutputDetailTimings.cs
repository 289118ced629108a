/*
 * Looks up and stores named display timing presets in a JSON file beside the running assembly.
 * Every public method reads and deserializes that file afresh, so nothing is cached and a change
 * written by one call is seen by the next. Matching a live output config either returns the name
 * of an existing preset with identical values or builds a unique name, appends a preset under that
 * name, and writes the whole file back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SelraVio;
using SelraVio.JsonObjects;
using ServiceStack.Text;

namespace MinoVan {
    public static class OutputDetailTimings {
        /// <summary>
        /// Resolved once, from the folder that holds the executing assembly rather than the working
        /// directory.
        /// </summary>
        private static string outputTimingsFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "OutputTimings.json");

        /// <summary>
        /// Returns names in file order but leaves out the three entries named "2732x1536@60",
        /// "3200x2400@60" and "3840x2160@60".
        /// </summary>
        public static List<string> GetOutputDetailTimingNames() {
            UserSettings userSettings = JsonSerializer.DeserializeFromString<UserSettings>(FileIO.ReadFileToString(outputTimingsFile));
            List<string> namesBuffer = new List<string>();
            foreach(SelraVio.JsonObjects.OutputDetailTimings outputDetailTimings in userSettings.outputDetailTimings)
                if(outputDetailTimings.Name != "2732x1536@60" && outputDetailTimings.Name != "3200x2400@60" && outputDetailTimings.Name != "3840x2160@60")
                    namesBuffer.Add(outputDetailTimings.Name);
            return namesBuffer;
        }

        /// <summary>
        /// Compares names with surrounding whitespace trimmed on both sides. When nothing matches,
        /// it returns a new object named "Unknown" with every other field left at its default, so
        /// callers get a value rather than null.
        /// </summary>
        public static SelraVio.JsonObjects.OutputDetailTimings GetDetailTimingsFromName(string detailTimingsName) {
            UserSettings userSettings = JsonSerializer.DeserializeFromString<UserSettings>(FileIO.ReadFileToString(outputTimingsFile));
            foreach(SelraVio.JsonObjects.OutputDetailTimings outputDetailTimings in userSettings.outputDetailTimings)
                if(detailTimingsName.Trim() == outputDetailTimings.Name.Trim())
                    return outputDetailTimings;
            return new SelraVio.JsonObjects.OutputDetailTimings() {Name = "Unknown"};
        }

        /// <summary>
        /// A preset counts as a match only if all fourteen compared fields are equal. With no
        /// match, this lookup also writes a new preset to the file.
        /// </summary>
        public static string GetDetailTimingsNameFromValues(OutputConfig outputConfig) {
            string autoName;
            UserSettings userSettings = JsonSerializer.DeserializeFromString<UserSettings>(FileIO.ReadFileToString(outputTimingsFile));
            foreach(SelraVio.JsonObjects.OutputDetailTimings outputDetailTimingsBuffer in userSettings.outputDetailTimings) {
                if(outputDetailTimingsBuffer.Width == outputConfig.ScreenMode.Width && outputDetailTimingsBuffer.Height == outputConfig.ScreenMode.Height && outputDetailTimingsBuffer.Refresh_mHz == outputConfig.ScreenMode.Refresh_mHz && outputDetailTimingsBuffer.HActive == outputConfig.HActive && outputDetailTimingsBuffer.VActive == outputConfig.VActive && outputDetailTimingsBuffer.PixelClock_kHz == outputConfig.PixelClock_kHz && outputDetailTimingsBuffer.HFPorch == outputConfig.HFPorch && outputDetailTimingsBuffer.HSync == outputConfig.HSync && outputDetailTimingsBuffer.HBPorch == outputConfig.HBPorch && outputDetailTimingsBuffer.VFPorch == outputConfig.VFPorch && outputDetailTimingsBuffer.VSync == outputConfig.VSync && outputDetailTimingsBuffer.VBPorch == outputConfig.VBPorch && outputDetailTimingsBuffer.HSyncPolarity == outputConfig.HSyncPolarity && outputDetailTimingsBuffer.VSyncPolarity == outputConfig.VSyncPolarity)
                    return outputDetailTimingsBuffer.Name;
            }
            // Builds the new name from the screen mode, with the refresh rate cast to int.
            autoName = GenerateOutputName(outputConfig.ScreenMode.Width, outputConfig.ScreenMode.Height, (int)outputConfig.ScreenMode.Refresh_mHz);
            AddDetailTimingsFromOutputConfig(outputConfig, autoName);
            return autoName;
        }

        /// <summary>
        /// Copies the config's screen mode and timing fields into a new preset, casting the refresh
        /// rate to int, and hands it to AddDetailTimings for the file write.
        /// </summary>
        public static void AddDetailTimingsFromOutputConfig(OutputConfig outputConfig, string name) {
            SelraVio.JsonObjects.OutputDetailTimings aD = new SelraVio.JsonObjects.OutputDetailTimings() {
                Name = name,
                Width = outputConfig.ScreenMode.Width,
                Height = outputConfig.ScreenMode.Height,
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
            };
            AddDetailTimings(aD);
        }

        /// <summary>
        /// Reads, appends and rewrites the whole file, so any entry already under the same name
        /// stays and a second copy is added.
        /// </summary>
        public static void AddDetailTimings(SelraVio.JsonObjects.OutputDetailTimings detailTimings) {
            string jsonOutput = FileIO.ReadFileToString(outputTimingsFile);
            UserSettings userSettings = JsonSerializer.DeserializeFromString<UserSettings>(jsonOutput);
            userSettings.outputDetailTimings.Add(detailTimings);
            jsonOutput = JsonSerializer.SerializeToString<UserSettings>(userSettings);
            FileIO.WriteFileToString(outputTimingsFile, jsonOutput);
        }

        /// <summary>
        /// The refresh rate is in millihertz and is cut to whole hertz by integer division: 1920,
        /// 1080 and 59940 give "U_1920x1080@59".
        /// </summary>
        private static string GenerateOutputName(int outputWidth, int outputHeight, int refreshRate_mHz) {
            string outputName = "U_" + outputWidth.ToString() + "x" + outputHeight.ToString() + "@" + (refreshRate_mHz / 1000).ToString();
            int nameSuffix = 1;

            string testName = outputName;
            UserSettings userSettings = JsonSerializer.DeserializeFromString<UserSettings>(FileIO.ReadFileToString(outputTimingsFile));
            // The name check ignores case.
            bool nameExists = userSettings.outputDetailTimings.Exists((i) => i.Name.Equals(testName, StringComparison.InvariantCultureIgnoreCase));
            // If "U_1920x1080@59" is taken, this tries "U_1920x1080@59_1", then "_2", and so on.
            // The lambda captures testName, so each check sees the newly assigned candidate.
            while(nameExists) {
                testName = outputName + "_" + nameSuffix;
                nameExists = userSettings.outputDetailTimings.Exists((i) => i.Name.Equals(testName, StringComparison.InvariantCultureIgnoreCase));
                nameSuffix++;
            }
            return testName;
        }
    }
}
