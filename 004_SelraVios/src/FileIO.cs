/*
 * File helpers rooted at a WallDesigns folder under Constants.HOME_FOLDER_PATH. They build log
 * paths, address design files by a bare name with ".json" appended, and move unsupported designs
 * into a subfolder. Files made through Create or Copy get their permissions set with
 * Utils.SetEveryoneAccessOnFile. Saves go through TaskSyncHelper.RunAsync, so each one is queued
 * behind the task that helper is already tracking.
 */
namespace SelraVio
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;
    using System.Threading.Tasks;

    public static class FileIO
    {
        public static string GetPowerwallUILogFileAbsolutePath()
        {
            return Path.Combine(GetDesignsInfoPath(), "Logs", "PowerwallUILog.log");
        }

        public static string GetServiceinterfaceLogFileAbsolutePath()
        {
            return Path.Combine(GetDesignsInfoPath(), "Logs", "ServiceLog.log");
        }

        public static string GetRuntimeLogFileAbsolutePath()
        {
            return Path.Combine(GetDesignsInfoPath(), "Logs", "RuntimeLog.log");
        }

        public static string GetDesignsInfoPath()
        {
            return Path.Combine(Constants.HOME_FOLDER_PATH, "WallDesigns");
        }

        public static string GetUnsupportedDesignsInfoPath()
        {
            return Path.Combine(GetDesignsInfoPath(), Constants.UNSUPPORTED_DESIGN_VERSIONS_FOLDER);
        }

        /// <summary>
        /// Only the designs folder itself is searched, not its subfolders. A null or empty pattern
        /// returns every file, and Directory.GetFiles throws if the folder does not exist.
        /// </summary>
        public static string[] GetDirectoryFiles(string searchPattern = null)
        {
            string filesDirectory = GetDesignsInfoPath();
            if (!String.IsNullOrEmpty(searchPattern))
            {
                return Directory.GetFiles(filesDirectory, searchPattern);
            }

            return Directory.GetFiles(filesDirectory);
        }

        public static void Create(String fileName)
        {
            // An existing file is left untouched, so permissions are set only on files created
            // here. Closing the stream releases the handle so a writer can open the file next.
            if (!File.Exists(fileName))
            {
                File.Create(fileName).Close();
                Utils.SetEveryoneAccessOnFile(fileName);
            }
        }

        public static void Copy(String sourceFileName, String destinationFileName, Boolean overwrite)
        {
            File.Copy(sourceFileName, destinationFileName, overwrite);
            Utils.SetEveryoneAccessOnFile(destinationFileName);
        }

        /// <summary>
        /// Reads "&lt;name&gt;.json" from the designs folder; a missing file gives an empty string
        /// rather than an exception. After a failed read it sleeps one second and tries again, up
        /// to 10 attempts, and returns the empty string once they are used up.
        /// </summary>
        public static String Load(String textFile)
        {
            String fileContent = String.Empty;
            String fullFilenamePath = GetDesignsInfoPath();

            int retryTimes = 10;

            while (retryTimes > 0)
            {
                try
                {
                    if (!File.Exists(Path.Combine(fullFilenamePath, textFile + ".json")))
                    {
                        return String.Empty;
                    }

                    using (StreamReader reader = new StreamReader(Path.Combine(fullFilenamePath, textFile + ".json")))
                    {
                        fileContent += reader.ReadToEnd();
                        reader.Close();
                    }

                    return fileContent;
                }
                catch (Exception ex)
                {
                    if (retryTimes == 0)
                    {
                        throw ex;
                    }
                }

                retryTimes--;
                Thread.Sleep(1000);
            }

            return fileContent;
        }

        public static Task SaveAsync(String fileContent, String textFile, Boolean overwrite = false)
        {
            return TaskSyncHelper.RunAsync(async () =>
            {
                // Task.Yield makes the rest of the body run asynchronously, so no file work
                // happens inside the caller's call to SaveAsync.
                await Task.Yield();

                String fullFilenamePath = GetDesignsInfoPath();

                // The folder is created if needed, so the first save works on a fresh install.
                Directory.CreateDirectory(fullFilenamePath);
                String fileName = Path.Combine(fullFilenamePath, textFile + ".json");
                // Without overwrite, an existing file is kept and the save does nothing, with no
                // error.
                if (!overwrite && File.Exists(fileName))
                {
                    return;
                }

                // Create runs first so a new file gets its permissions before content is written.
                // StreamWriter with append false then replaces any earlier content.
                Create(fileName);

                using (StreamWriter writer = new StreamWriter(fileName, false))
                {
                    writer.Write(fileContent);
                    writer.Close();
                }
            });
        }

        public static Boolean Exists(String textFile)
        {
            String fullFilenamePath = GetDesignsInfoPath();

            // Checking for a file also creates the designs folder as a side effect.
            Directory.CreateDirectory(fullFilenamePath);
            return File.Exists(Path.Combine(fullFilenamePath, textFile + ".json"));
        }

        public static Boolean Delete(String textFile)
        {
            String fullFilenamePath = GetDesignsInfoPath();

            try
            {
                // Returns false both for a missing file and for an IOException. Other exceptions,
                // such as access errors, propagate.
                if (!File.Exists(Path.Combine(fullFilenamePath, textFile + ".json")))
                {
                    return false;
                }

                File.Delete(Path.Combine(fullFilenamePath, textFile + ".json"));

                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public static String ReadFileToString(String file)
        {
            return File.ReadAllText(file);
        }

        public static void WriteFileToString(String filename, String file)
        {
            File.WriteAllText(filename, file);
        }

        public static Boolean MoveToUnsupportedDesignsFolder(String fileName)
        {
            try
            {
                String oldPath = GetDesignsInfoPath();
                String newPath = GetUnsupportedDesignsInfoPath();

                String oldLocation = Path.Combine(oldPath, fileName + ".json");
                String newLocation = Path.Combine(newPath, fileName + ".json");

                if (!File.Exists(oldLocation))
                {
                    return false;
                }

                // Create folder if it does not exist
                if (!Directory.Exists(newPath))
                {
                    Directory.CreateDirectory(newPath);
                }

                // Any file of the same name already in the unsupported folder is deleted first,
                // because File.Move does not overwrite. The result is false if the source is
                // missing or an IOException occurs.
                if (File.Exists(newLocation))
                {
                    File.Delete(newLocation);
                }

                File.Move(oldLocation, newLocation);

                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
