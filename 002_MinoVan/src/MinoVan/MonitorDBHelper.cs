/*
 * Maintains an in-memory monitor catalogue built from three sources: a read-only defaults CSV
 * beside the executable, a user CSV, and a JSON list of excluded default IDs in the home settings
 * folder. The static constructor makes sure the user files exist, loads the defaults once and
 * builds the merged list. Each public mutation rewrites the user CSV, the exclusion JSON or both,
 * then calls ReloadMonitorDB, which replaces the shared monitorDB list. A default entry is deleted
 * or replaced by adding its ID to the exclusion list, and a user row overrides any default with
 * the same ID. Every CSV uses '|' as delimiter and the same 17-column header.
 */
using CsvHelper;
using CsvHelper.Configuration;
using SelraVio;
using SelraVio.JsonObjects;
using ServiceStack.Text;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CsvReader = CsvHelper.CsvReader;
using CsvWriter = CsvHelper.CsvWriter;

namespace MinoVan
{
	public static class MonitorDBHelper
	{
        #region Private Fields.

        /// <summary>
        /// Path of the shipped defaults CSV, resolved next to the executing assembly; this class
        /// only reads it.
        /// </summary>
        private static readonly string defaultMonitorDBFile;
        /// <summary>
        /// User CSV holding added, edited and renamed monitors; in ReloadMonitorDB its rows take
        /// precedence over defaults with the same Id.
        /// </summary>
        private static readonly string userMonitorDBFile;
        /// <summary>
        /// JSON file of ExcludedMonitorIDs naming default monitors to leave out of the merged list,
        /// because they were deleted or replaced by a user row.
        /// </summary>
        private static readonly string userExcludedMonitorListFile;
        /// <summary>
        /// Default entries parsed from defaultMonitorDBFile; assigned only in the static
        /// constructor, so a change to that file shows only after a restart.
        /// </summary>
        private static List<MonitorInfo> matroxMonitorInfoList;
        /// <summary>
        /// Merged, sorted catalogue returned by GetMonitorDB; ReloadMonitorDB assigns a new list
        /// here rather than changing the existing one.
        /// </summary>
        private static List<MonitorInfo> monitorDB;

        /// <summary>
        /// Equals the 17 header fields written by AddMonitorInfo and EditUserMonitorDB.
        /// </summary>
        private const int MonitorDBColumnsCount = 17;

        #endregion 

        #region Constructor.
        /// <summary>
        /// Order matters: paths are set first, then the files are created so later reads and the
        /// Append and Truncate opens find them. The defaults are loaded before ReloadMonitorDB
        /// because the merge iterates matroxMonitorInfoList. An exception thrown here, for example
        /// from directory creation, surfaces as a TypeInitializationException on first use of the
        /// class.
        /// </summary>
        static MonitorDBHelper()
        {
            defaultMonitorDBFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "MonitorDB.csv");
            userMonitorDBFile = Path.Combine(Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings", "UserMonitorDB.csv");
            userExcludedMonitorListFile = Path.Combine(Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings", "ExcludedMonitors.json");

            var settingsFolder = Path.Combine(Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings");
            if (!File.Exists(userMonitorDBFile))
            {
                if (!Directory.Exists(settingsFolder))
                {
                    Directory.CreateDirectory(settingsFolder);
                }
                // The new user CSV is empty; AddMonitorInfo writes the header on its first append,
                // and GetMonitorInfoListFromDBFile yields an empty list for an empty file.
                FileIO.Create(userMonitorDBFile);
            }
            if (!File.Exists(userExcludedMonitorListFile))
            {
                if (!Directory.Exists(settingsFolder))
                {
                    Directory.CreateDirectory(settingsFolder);
                }
                // Readers of this empty file rely on the `?? new ExcludedMonitorIDs()` fallback if
                // deserialization returns null.
                FileIO.Create(userExcludedMonitorListFile);
            }

            matroxMonitorInfoList = GetMatroxPowerWallMonitorInfoList();
            // ReloadMonitorDB already assigns monitorDB itself; this assignment also stores the
            // empty list it returns on failure.
            monitorDB = ReloadMonitorDB();
        }
        #endregion

        /// <summary>
        /// Returns the shared list itself, not a copy. Each mutation replaces the field, so a
        /// reference taken earlier keeps the old contents.
        /// </summary>
        public static List<MonitorInfo> GetMonitorDB()
        {
            return monitorDB;
        }

        public static bool AddMonitorInfo(MonitorInfo monitorInfo)
        {
            // Rejects a monitor whose manufacturer and model both match a merged entry ignoring
            // case: "acme"/"X1" against "ACME"/"x1" returns false. Otherwise it appends one row,
            // removes the Id from the exclusion list and reloads. Any exception returns false,
            // even after the row was written.
            try
            {
                // Check if this monitor already exists.
                var firstMonitor = GetMonitorDB().FirstOrDefault(monitor => 
                (monitor.Manufacturer.Equals(monitorInfo.Manufacturer, StringComparison.InvariantCultureIgnoreCase) &&
                monitor.Model.Equals(monitorInfo.Model, StringComparison.InvariantCultureIgnoreCase)));
                if (firstMonitor != null)
                {
                    return false;
                }

                // Set CSV configuration.
                var csvConfiguration = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    Delimiter = "|"
                };

                // FileMode.Append places the stream at the end while Length still reports the
                // existing size, so the header is written only when the file is empty, as it is
                // right after the constructor creates it.
                using (FileStream fileStream = System.IO.File.Open(userMonitorDBFile, FileMode.Append))
                using (StreamWriter streamWriter = new StreamWriter(fileStream))
                using (CsvWriter csv = new CsvWriter(streamWriter, csvConfiguration))
                {
                    // If new monitor DB or empty monitor DB file.
                    if(fileStream.Length == 0)
                    {
                        csv.WriteField("Manufacturer");
                        csv.WriteField("Model");
                        csv.WriteField("Screen Width (mm)");
                        csv.WriteField("Screen Height (mm)");
                        csv.WriteField("Left Bezel (mm)");
                        csv.WriteField("Right Bezel (mm)");
                        csv.WriteField("Top Bezel (mm)");
                        csv.WriteField("Bottom Bezel (mm)");
                        csv.WriteField("Resolution Width");
                        csv.WriteField("Resolution Height");
                        csv.WriteField("Refresh Rate (Hz)");
                        csv.WriteField("Case Width (mm)");
                        csv.WriteField("Case Height (mm)");
                        csv.WriteField("Screen Pixel Density (ppi)");
                        csv.WriteField("Screen Aspect Ratio");
                        csv.WriteField("Screen Diagonal Size (mm)");
                        csv.WriteField("Type");
                        csv.NextRecord();
                    }
                    

                    csv.WriteField(monitorInfo.Manufacturer);
                    csv.WriteField(monitorInfo.Model);
                    csv.WriteField(monitorInfo.ScreenWidthInMm);
                    csv.WriteField(monitorInfo.ScreenHeightInMm);
                    csv.WriteField(monitorInfo.LeftBezelInMm);
                    csv.WriteField(monitorInfo.RightBezelInMm);
                    csv.WriteField(monitorInfo.TopBezelInMm);
                    csv.WriteField(monitorInfo.BottomBezelInMm);
                    csv.WriteField(monitorInfo.ResolutionWidth);
                    csv.WriteField(monitorInfo.ResolutionHeight);
                    csv.WriteField(monitorInfo.RefreshRateInHz);
                    csv.WriteField(monitorInfo.CaseWidthInMm);
                    csv.WriteField(monitorInfo.CaseHeightInMm);
                    csv.WriteField(monitorInfo.ScreenPixelDensity);
                    // The aspect ratio is stored as "numerator:denominator", so 16 and 9 become
                    // "16:9"; GetMonitorInfoListFromDBFile splits it on ':'.
                    csv.WriteField(monitorInfo.ScreenAspectRatioNumerator + ":" + monitorInfo.ScreenAspectRatioDenominator);
                    csv.WriteField(monitorInfo.ScreenDiagonalSizeInMm);
                    // The Type column is always "Monitor"; the reader never reads it.
                    csv.WriteField("Monitor");
                    csv.NextRecord();
                }

                // Keeps the exclusion file to defaults that are still hidden. The new user row
                // shows either way, because exclusions filter only default entries in
                // ReloadMonitorDB.
                var excludedMonitorList = (JsonSerializer.DeserializeFromString<ExcludedMonitorIDs>(FileIO.ReadFileToString(userExcludedMonitorListFile)) ?? new ExcludedMonitorIDs());
                if(excludedMonitorList.MonitorIdList.Exists(monitorId => monitorId.Equals(monitorInfo.Id, StringComparison.InvariantCultureIgnoreCase)))
                {
                    excludedMonitorList.MonitorIdList.RemoveAll(monitorId => monitorId.Equals(monitorInfo.Id, StringComparison.InvariantCultureIgnoreCase));
                    string serializedJSON = JsonSerializer.SerializeToString(excludedMonitorList);
                    FileIO.WriteFileToString(userExcludedMonitorListFile, serializedJSON);
                }

                // The return value is not needed because ReloadMonitorDB assigns monitorDB itself.
                ReloadMonitorDB();
            }
            catch(Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Edits a certain monitor. Internally, the function deletes and then adds the monitor.
        /// </summary>
        /// <param name="monitorId">Id of the monitor to be overwritten.</param>
        /// <param name="monitorInfo">New monitor info.</param>
        /// <returns>True if successful.</returns>
        public static bool EditMonitorInfo(string monitorId, MonitorInfo monitorInfo)
        {
            // Captured before deletion so the old entry can be restored if the add fails; it is
            // null when monitorId is unknown, and then nothing is restored.
            var originalMonitorInfo = GetMonitorDB().FirstOrDefault(monitor => monitor.Id.Equals(monitorId, StringComparison.InvariantCultureIgnoreCase));

            // Deletion comes first; otherwise the duplicate check in AddMonitorInfo would reject
            // an edit that keeps the same manufacturer and model.
            if (!DeleteMonitorInfoList(new List<string> { monitorId }))
            {
                return false;
            }

            if (!AddMonitorInfo(monitorInfo))
            {
                if (originalMonitorInfo != null)
                {
                    // Restoring writes the original as a user row even if it was a default, and
                    // AddMonitorInfo drops its Id from the exclusions, so it shows again. This
                    // call's result is ignored and false is returned either way.
                    AddMonitorInfo(originalMonitorInfo);
                }
                return false;
            }

            return true;
        }

        public static bool DeleteMonitorInfoList(List<string> monitorIdList)
        {
            // Works in two passes. Matching user rows are removed and the user CSV is rewritten,
            // then each Id found among the defaults is added to the exclusion list so that the
            // default does not come back on reload. A default overridden by a user row is
            // therefore removed in both ways. Ids found in neither source change nothing.
            try
            {
                // Get the list of user monitor infos.
                var userMonitorList = GetUserMonitorInfoList();

                // Remove the ones to be deleted.
                foreach(var monitorId in monitorIdList)
                {
                    // DEFAULT_MONITOR_ID is skipped in both passes, so that entry can never be
                    // deleted.
                    if(monitorId.Equals(Constants.DEFAULT_MONITOR_ID, StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    if(userMonitorList.Exists(monitor => monitor.Id.Equals(monitorId, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        userMonitorList.RemoveAll(monitor => monitor.Id.Equals(monitorId, StringComparison.InvariantCultureIgnoreCase));
                    }
                }

                // Rewrites the whole user CSV from the filtered list; the header is written even
                // when the list is empty.
                EditUserMonitorDB(userMonitorList);

                var excludedMonitorList = (JsonSerializer.DeserializeFromString<ExcludedMonitorIDs>(FileIO.ReadFileToString(userExcludedMonitorListFile)) ?? new ExcludedMonitorIDs());

                foreach (var monitorId in monitorIdList)
                {
                    // Make sure it's not Generic monitor.
                    if (monitorId.Equals(Constants.DEFAULT_MONITOR_ID, StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    // If the monitor we are deleting was a default monitor.
                    if (matroxMonitorInfoList.Exists(monitor => monitor.Id.Equals(monitorId, StringComparison.InvariantCultureIgnoreCase)) &&
                        !excludedMonitorList.MonitorIdList.Exists(excludedMonitorId => excludedMonitorId.Equals(monitorId, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        excludedMonitorList.MonitorIdList.Add(monitorId);
                    }
                }

                // The JSON is rewritten even when no Id was added.
                var serializedJSON = JsonSerializer.SerializeToString(excludedMonitorList);
                FileIO.WriteFileToString(userExcludedMonitorListFile, serializedJSON);

                // Reload.
                ReloadMonitorDB();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Renames by rewriting user rows and hiding the matching defaults behind renamed user
        /// copies. Only "Generic" is refused, ignoring case. The filters below use case-sensitive
        /// string.Equals, so "acme" does not match "Acme". There is no try/catch, so file or parse
        /// exceptions reach the caller instead of giving false.
        /// </summary>
        public static bool RenameMonitorManufacturer(string oldName, string newName)
        {
            // Make sure we don't rename "Generic".
            if(oldName.Equals("Generic", StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            var userMonitorList = GetUserMonitorInfoList();
            List<string> modifiedUserMonitorIdList = new List<string>(); // Will be used to keep track of which list of the user DB monitors which got modified.
            List<MonitorInfo> modifiedUserMonitorList = new List<MonitorInfo>(); // Will hold the modified list of user DB monitors.

            // Get the current list of excluded default monitors, we will iteratively update it.
            ExcludedMonitorIDs excludedMonitorList = (JsonSerializer.DeserializeFromString<ExcludedMonitorIDs>(FileIO.ReadFileToString(userExcludedMonitorListFile)) ?? new ExcludedMonitorIDs());

            // Iteratively check all monitors with the same manufacturer.
            foreach (var userMonitorInfo in userMonitorList.Where(info => info.Manufacturer.Equals(oldName)))
            {
                modifiedUserMonitorIdList.Add(userMonitorInfo.Id);
                MonitorInfo newUserMonitorInfo = userMonitorInfo.Clone();
                newUserMonitorInfo.Manufacturer = newName;

                MonitorInfo matchingDefaultMonitorInfo = matroxMonitorInfoList.FirstOrDefault(info => info.Id.Equals(newUserMonitorInfo.Id));

                // If no default match.
                if(matchingDefaultMonitorInfo == null)
                {
                    modifiedUserMonitorList.Add(newUserMonitorInfo);
                }
                else
                {
                    // If new monitor is the same as a matching default monitor.
                    if (matchingDefaultMonitorInfo.Equals(newUserMonitorInfo))
                    {
                        excludedMonitorList.MonitorIdList.Remove(newUserMonitorInfo.Id);
                    }
                    // Otherwise we need to exclude the default monitor and add the edited monitor info to the user monitors DB,
                    else
                    {
                        // Otherwise the default is hidden and the renamed row is kept as a user
                        // row.
                        excludedMonitorList.MonitorIdList.Add(newUserMonitorInfo.Id);
                        modifiedUserMonitorList.Add(newUserMonitorInfo);
                    }
                }
            }

            // Iteratively check all default monitors with the same manufacturer (or, equivalently, all excluded monitors with the same original manufacturer).
            foreach (var defaultMonitorInfo in matroxMonitorInfoList.Where(info => info.Manufacturer.Equals(oldName)))
            {
                // Exclude the default monitor being renamed.
                if (excludedMonitorList.MonitorIdList.Contains(defaultMonitorInfo.Id))
                {
                    continue;
                }
                excludedMonitorList.MonitorIdList.Add(defaultMonitorInfo.Id);
                if (modifiedUserMonitorIdList.Contains(defaultMonitorInfo.Id))
                {
                    continue;
                }

                MonitorInfo newUserMonitorInfo = defaultMonitorInfo.Clone();
                newUserMonitorInfo.Manufacturer = newName;

                // The lookup uses the unrenamed default's Id, so it finds defaultMonitorInfo
                // itself; the clone differs from it only in Manufacturer.
                MonitorInfo matchingDefaultMonitorInfo = matroxMonitorInfoList.FirstOrDefault(info => info.Id.Equals(defaultMonitorInfo.Id));
                
                // If no default match.
                if (matchingDefaultMonitorInfo == null)
                {
                    modifiedUserMonitorList.Add(newUserMonitorInfo);
                }
                else
                {
                    // If new monitor is the same as a matching default monitor.
                    if (matchingDefaultMonitorInfo.Equals(newUserMonitorInfo))
                    {
                        excludedMonitorList.MonitorIdList.Remove(newUserMonitorInfo.Id);
                    }
                    // Otherwise we need to exclude the default monitor and add the edited monitor info to the user monitors DB,
                    else
                    {
                        excludedMonitorList.MonitorIdList.Add(newUserMonitorInfo.Id);
                        modifiedUserMonitorList.Add(newUserMonitorInfo);
                    }
                }
            }

            // We need to remove all user monitors with the old manufacturer (or an old monitor ID being of the form 'oldName - model'), since we are going to include the modified ones in the next step.
            foreach(var monitorId in modifiedUserMonitorIdList)
            {
                // Removes rows by the pre-rename Ids gathered in the first loop, compared
                // case-sensitively, before the renamed rows are appended.
                userMonitorList.RemoveAll(info => info.Id.Equals(monitorId));
            }

            // Add the modified monitors.
            userMonitorList.AddRange(modifiedUserMonitorList);

            // Edit the user DB file.
            EditUserMonitorDB(userMonitorList);

            // Update the excluded monitor JSON file.
            var excludedMonitorListJson = JsonSerializer.SerializeToString(excludedMonitorList);
            // The exclusion JSON is written after the user CSV, and the reload reads both.
            FileIO.WriteFileToString(userExcludedMonitorListFile, excludedMonitorListJson);

            ReloadMonitorDB();

            return true;
        }

        /// <summary>
        /// Overwrites the user CSV with the header plus one row per entry, in list order; any
        /// exception returns false.
        /// </summary>
        private static bool EditUserMonitorDB(List<MonitorInfo> monitorInfoList)
        {
            try
            {

                // CSv configuration.
                var csvConfiguration = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    Delimiter = "|"
                };

                // FileMode.Truncate needs the file to exist, which the static constructor ensures.
                using (FileStream fileStream = System.IO.File.Open(userMonitorDBFile, FileMode.Truncate))
                using (StreamWriter streamWriter = new StreamWriter(fileStream))
                using (CsvWriter csv = new CsvWriter(streamWriter, csvConfiguration))
                {
                    // Write header.
                    csv.WriteField("Manufacturer");
                    csv.WriteField("Model");
                    csv.WriteField("Screen Width (mm)");
                    csv.WriteField("Screen Height (mm)");
                    csv.WriteField("Left Bezel (mm)");
                    csv.WriteField("Right Bezel (mm)");
                    csv.WriteField("Top Bezel (mm)");
                    csv.WriteField("Bottom Bezel (mm)");
                    csv.WriteField("Resolution Width");
                    csv.WriteField("Resolution Height");
                    csv.WriteField("Refresh Rate (Hz)");
                    csv.WriteField("Case Width (mm)");
                    csv.WriteField("Case Height (mm)");
                    csv.WriteField("Screen Pixel Density (ppi)");
                    csv.WriteField("Screen Aspect Ratio");
                    csv.WriteField("Screen Diagonal Size (mm)");
                    csv.WriteField("Type");
                    csv.NextRecord();

                    // Write field.
                    foreach (var monitorInfo in monitorInfoList)
                    {
                        // Field order must match the header written above and the row layout in
                        // AddMonitorInfo.
                        csv.WriteField(monitorInfo.Manufacturer);
                        csv.WriteField(monitorInfo.Model);
                        csv.WriteField(monitorInfo.ScreenWidthInMm);
                        csv.WriteField(monitorInfo.ScreenHeightInMm);
                        csv.WriteField(monitorInfo.LeftBezelInMm);
                        csv.WriteField(monitorInfo.RightBezelInMm);
                        csv.WriteField(monitorInfo.TopBezelInMm);
                        csv.WriteField(monitorInfo.BottomBezelInMm);
                        csv.WriteField(monitorInfo.ResolutionWidth);
                        csv.WriteField(monitorInfo.ResolutionHeight);
                        csv.WriteField(monitorInfo.RefreshRateInHz);
                        csv.WriteField(monitorInfo.CaseWidthInMm);
                        csv.WriteField(monitorInfo.CaseHeightInMm);
                        csv.WriteField(monitorInfo.ScreenPixelDensity);
                        // The same "16:9" form that the reader splits on ':'.
                        csv.WriteField(monitorInfo.ScreenAspectRatioNumerator + ":" + monitorInfo.ScreenAspectRatioDenominator);
                        csv.WriteField(monitorInfo.ScreenDiagonalSizeInMm);
                        csv.WriteField("Monitor");
                        csv.NextRecord();
                    }
                }
            }
            catch(Exception)
            {
                return false;
            }

            return true;
        }

        private static List<MonitorInfo> GetUserMonitorInfoList()
        {
            return GetMonitorInfoListFromDBFile(userMonitorDBFile);
        }

        /// <summary>
        /// Entries read from the defaults file get IsUserMonitorInfo false because that path
        /// differs from userMonitorDBFile.
        /// </summary>
        private static List<MonitorInfo> GetMatroxPowerWallMonitorInfoList()
        {
            return GetMonitorInfoListFromDBFile(defaultMonitorDBFile);
        }

        /// <summary>
        /// Parses a '|'-delimited file by header name, so column order does not matter when
        /// reading, and the Type column is ignored. A row that fails conversion is skipped, and any
        /// other failure, such as a missing file, yields an empty list. The result is sorted by
        /// Manufacturer, then Model.
        /// </summary>
        private static List<MonitorInfo> GetMonitorInfoListFromDBFile(string monitorDBFile)
        {
            try
            {
                List<MonitorInfo> monitorInfoList = new List<MonitorInfo>();

                // CSV configuration.
                var csvConfiguration = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    Delimiter = "|"
                };

                using (StreamReader streamReader = new StreamReader(monitorDBFile))
                using (CsvReader csv = new CsvReader(streamReader, csvConfiguration))
                {
                    // The first Read loads the header row, and ReadHeader registers its names so
                    // GetField can look up fields by name.
                    csv.Read(); // Read column header names.
                    csv.ReadHeader();
                    while (csv.Read())
                    {
                        MonitorInfo monitorInfo;
                        try
                        {
                            // The aspect ratio is split on ':', so "16:9" gives 16 and 9. A value
                            // without ':' or with non-numeric parts throws, and the catch below
                            // skips that row.
                            monitorInfo = new MonitorInfo
                            {
                                Manufacturer = csv.GetField<string>("Manufacturer"),
                                Model = csv.GetField<string>("Model"),
                                ScreenWidthInMm = csv.GetField<double>("Screen Width (mm)"),
                                ScreenHeightInMm = csv.GetField<double>("Screen Height (mm)"),
                                LeftBezelInMm = csv.GetField<double>("Left Bezel (mm)"),
                                RightBezelInMm = csv.GetField<double>("Right Bezel (mm)"),
                                TopBezelInMm = csv.GetField<double>("Top Bezel (mm)"),
                                BottomBezelInMm = csv.GetField<double>("Bottom Bezel (mm)"),
                                ResolutionWidth = csv.GetField<int>("Resolution Width"),
                                ResolutionHeight = csv.GetField<int>("Resolution Height"),
                                RefreshRateInHz = csv.GetField<int>("Refresh Rate (Hz)"),
                                CaseWidthInMm = csv.GetField<double>("Case Width (mm)"),
                                CaseHeightInMm = csv.GetField<double>("Case Height (mm)"),
                                ScreenPixelDensity = csv.GetField<int>("Screen Pixel Density (ppi)"),
                                ScreenAspectRatioNumerator = Convert.ToInt32(csv.GetField<string>("Screen Aspect Ratio").ToString().Split(':')[0]),
                                ScreenAspectRatioDenominator = Convert.ToInt32(csv.GetField<string>("Screen Aspect Ratio").ToString().Split(':')[1]),
                                ScreenDiagonalSizeInMm = csv.GetField<double>("Screen Diagonal Size (mm)")
                            };
                        }
                        catch (Exception)
                        {
                            // Skip rows that cannot be parsed.
                            continue;
                        }

                        // Set whether the monitor info is custom.
                        monitorInfo.IsUserMonitorInfo = monitorDBFile.Equals(userMonitorDBFile);

                        // Each entry is flagged as user-defined only when its source path equals
                        // userMonitorDBFile exactly.
                        monitorInfoList.Add(monitorInfo);
                    }
                }

                // Sort the list.
                monitorInfoList = monitorInfoList.OrderBy(x => x.Manufacturer).ThenBy(y => y.Model).ToList();

                return monitorInfoList;
            }
            catch (Exception)
            {
                // An unreadable file or a header failure gives an empty list instead of an
                // exception.
                return new List<MonitorInfo>();
            }

        }

        private static List<MonitorInfo> ReloadMonitorDB()
        {
            // Merges the lists: user rows first, then each default whose Id is neither excluded
            // nor already used by a user row. For example, an excluded default "A" is hidden, and
            // a default "B" with a user row of the same Id is replaced by that row. On exception
            // it returns an empty list and leaves monitorDB as it was.
            try
            {
                // Get custom monitor infos.
                List<MonitorInfo> monitorInfoList = GetUserMonitorInfoList();

                // Read list of excluded monitors (there we deleted/edited/renamed default monitors).
                ExcludedMonitorIDs excludedMonitorList = (JsonSerializer.DeserializeFromString<ExcludedMonitorIDs>(FileIO.ReadFileToString(userExcludedMonitorListFile)) ?? new ExcludedMonitorIDs());

                // Uses the defaults cached at startup; the defaults file is not read again here.
                foreach (MonitorInfo monitorInfo in matroxMonitorInfoList)
                {
                    // Only add the defaults if they're not there just yet.
                    if(!excludedMonitorList.MonitorIdList.Exists(monitorId => monitorId.Equals(monitorInfo.Id, StringComparison.CurrentCultureIgnoreCase))
                        && !monitorInfoList.Exists(monitor => monitor.Id.Equals(monitorInfo.Id, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        monitorInfoList.Add(monitorInfo);
                    }
                }

                // Sort the list.
                monitorInfoList = monitorInfoList.OrderBy(x => x.Manufacturer).ThenBy(y => y.Model).ToList();

                // Replaces the shared list rather than changing it, so callers holding the old
                // reference are unaffected.
                monitorDB = monitorInfoList;

                return monitorInfoList;
            }
            catch (Exception)
            {
                return new List<MonitorInfo>();
            }
        }

    }
}
