/*
 * Lazily created single instance holding the main settings from a JSON file under the home folder.
 * The constructor creates the folder and file when missing, then deserializes the file, using a
 * new MainSettings when that gives null. Getters read only the in-memory object, so later edits to
 * the file go unseen.
 */
using System.IO;

using SelraVio;
using SelraVio.JsonObjects;
using ServiceStack.Text;

namespace MinoVan
{
	/// <summary>
	/// Keeps the main settings (last design name, default monitor) in HOME/WallDesigns/Settings/MainSettings.json.
	/// </summary>
	public class MainSettingsHelper
	{
		private static MainSettingsHelper instance = null;
		private readonly string mainSettingsFile;
		private readonly MainSettings mainSettings;

		private MainSettingsHelper()
		{
			string settingsFolder = Path.Combine(Constants.HOME_FOLDER_PATH, Constants.DESIGNS_FOLDER, Constants.SETTINGS_FOLDER);
			mainSettingsFile = Path.Combine(settingsFolder, Constants.MAIN_SETTINGS_FILE_NAME);

			// Only a missing file is created; an existing one, even empty, is read as it is.
			if (!File.Exists(mainSettingsFile))
			{
				if (!Directory.Exists(settingsFolder))
				{
					Directory.CreateDirectory(settingsFolder);
				}
				FileIO.Create(mainSettingsFile);
			}

			mainSettings = JsonSerializer.DeserializeFromString<MainSettings>(FileIO.ReadFileToString(mainSettingsFile)) ?? new MainSettings();
		}

		public static MainSettingsHelper GetInstance()
		{
			if (instance == null)
			{
				instance = new MainSettingsHelper();
			}
			return instance;
		}

		public string GetLastDesignName()
		{
			return mainSettings.LastDesignName;
		}

		public void SetLastDesignName(string designName)
		{
			mainSettings.LastDesignName = designName;
			Save();
		}

		public string GetDefaultMonitorManufacturer()
		{
			return mainSettings.DefaultMonitorManufacturer;
		}

		public void SetDefaultMonitorManufacturer(string manufacturer)
		{
			mainSettings.DefaultMonitorManufacturer = manufacturer;
			Save();
		}

		public string GetDefaultMonitorModel()
		{
			return mainSettings.DefaultMonitorModel;
		}

		public void SetDefaultMonitorModel(string model)
		{
			mainSettings.DefaultMonitorModel = model;
			Save();
		}

		private void Save()
		{
			// Serializes the whole settings object, so each setter rewrites every field, not only
			// the one it changed.
			FileIO.WriteFileToString(mainSettingsFile, JsonSerializer.SerializeToString(mainSettings));
		}
	}
}
