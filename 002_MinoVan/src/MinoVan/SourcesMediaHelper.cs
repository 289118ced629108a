using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using SelraVio;
using SelraVio.JsonObjects;
using ServiceStack;
using ServiceStack.Text;


namespace MinoVan
{
    /// <summary>
    /// This class is used to retrieve the default and user sources media
    /// </summary>
    public class SourcesMediaHelper
    {
        #region Constructor

        static string defaultSourcesMediaFile;
        static string userSourcesMediaFile;
        
        static SourcesMediaHelper()
        {
            defaultSourcesMediaFile = Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "SourcesMedia.json");
            userSourcesMediaFile = Path.Combine(SelraVio.Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings", "UserSourcesMedia.json");
            // First create user file on startup
            string settingsFolder = Path.Combine(SelraVio.Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings");
            if (!File.Exists(userSourcesMediaFile))
            {
                if (!Directory.Exists(settingsFolder))
                {
                    Directory.CreateDirectory(settingsFolder);
                }
                SelraVio.FileIO.Create(userSourcesMediaFile);
            }
            // Then create user medias images
            string medicaMediaFolder = Path.Combine(SelraVio.Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings", "UserSourceMediaImages");
            if (!Directory.Exists(medicaMediaFolder))
            {
                Directory.CreateDirectory(medicaMediaFolder);
            }
        }

        #endregion

        #region Local SourcesMedia

        /// <summary>
        /// Get all sources media, default and user's
        /// </summary>
        /// <returns>the list of source media in SourceMediaBase format</returns>
        public static List<SourceMediaBase> GetAllSourcesMedia()
        {
            // First user sources media
            var txt = SelraVio.FileIO.ReadFileToString(userSourcesMediaFile);
            var userSourcesMedia = txt.FromJson<SourcesMediaProvider>() ?? new SourcesMediaProvider();
            // Then default sources media and give back all of them
            txt = SelraVio.FileIO.ReadFileToString(defaultSourcesMediaFile);
            var defaultSourcesMedia = txt.FromJson<SourcesMediaProvider>() ?? new SourcesMediaProvider();

            return ConvertToSourcesMediaList(defaultSourcesMedia.SourcesMedia.Concat(userSourcesMedia.SourcesMedia).ToList());
        }

        /// <summary>
        /// Convert json sources medias to our sources medias
        /// </summary>
        /// <param name="jsonSourcesMedia">json sources media list</param>
        /// <returns>converted sources media list</returns>
        private static List<SourceMediaBase> ConvertToSourcesMediaList(List<SourceMedia> jsonSourcesMedia)
        {
            List<SourceMediaBase> sourcesMedia = new List<SourceMediaBase>();

            if (jsonSourcesMedia != null)
            {
                foreach (SourceMedia jsonSourceMedia in jsonSourcesMedia)
                {
                    sourcesMedia.Add(new SourceMediaBase(jsonSourceMedia.Name, jsonSourceMedia.Path));
                }
            }

            return sourcesMedia;
        }
        #endregion

    }
}
