/*
 * Keeps input settings in two JSON lists: a default file beside the assembly that is never written
 * here, and a user file under the home folder. It converts between their stored form and the
 * InputSetting objects the app uses. Every lookup re-reads both files and searches defaults first,
 * then user entries. Adds, renames and deletes rewrite only the user file, and adding first builds
 * DVI and HDMI descriptors from computed timings. Editing is a delete followed by an add, and the
 * old setting is re-added if the add fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using SelraVio;
using JsonObjects = SelraVio.JsonObjects;
using MinoVan.Settings;
using ServiceStack.Text;

namespace MinoVan
{
	public static class InputSettingsHelper
	{
		private static string defaultInputSettingsFile;
		private static string userInputSettingsFile;

		static InputSettingsHelper()
		{
			defaultInputSettingsFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "InputSettings.json");
			userInputSettingsFile = Path.Combine(Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings", "UserInputSettings.json");

			string folderPath = Path.Combine(Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings");

			// The user file and its folder are created only when the file is missing, so existing
			// user settings survive across runs.
			if (!File.Exists(userInputSettingsFile))
			{
				if (!Directory.Exists(folderPath))
				{
					Directory.CreateDirectory(folderPath);
				}
				FileIO.Create(userInputSettingsFile);
			}
		}

		public static List<InputSetting> GetAllInputSettings()
		{
			List<JsonObjects.InputSetting> jsonSettings = GetAllJsonInputSettings();
			List<InputSetting> settingList = new List<InputSetting>();

			foreach (var jsonSetting in jsonSettings)
			{
				settingList.Add(ConvertToInputSetting(jsonSetting));
			}
			return settingList;
		}

		public static string GetInputSettingNameFromValues(JsonObjects.RefInputMode refInputMode, string edid)
		{
			// A setting matches when the EDID appears in its per-connector list or in its single
			// legacy Edid field, and width, height and refresh in mHz all match exactly. When
			// nothing matches, the name "Custom" is reported.
			var inputSetting = GetAllJsonInputSettings().Find(j => ((j.EdidInfoList != null && j.EdidInfoList.Exists(x => x.EdidValue == edid)) || (j.Edid != null && j.Edid == edid))
											&& j.refInputMode.RefInputWidth == refInputMode.RefInputWidth
											&& j.refInputMode.RefInputHeight == refInputMode.RefInputHeight
											&& j.refInputMode.RefInputRefresh_mHz == refInputMode.RefInputRefresh_mHz);
			if (inputSetting != null)
			{
				return inputSetting.FriendlyName;
			}
			return "Custom";
		}

		public static string GetInputSettingEdid(InputSetting inputSetting, InputConnectorType inputConnectorType)
		{
			// Looks for a setting that has an EDID for the given connector and the same mode,
			// audio flag and default flag, then returns that connector's EDID. "0" is returned
			// when none matches.
			var inputSet = GetAllJsonInputSettings().Find(j => j.EdidInfoList != null && j.EdidInfoList.Exists(x => x.InputConnectorType == inputConnectorType)
												&& j.refInputMode.RefInputWidth == inputSetting.RefInputWidth
												&& j.refInputMode.RefInputHeight == inputSetting.RefInputHeight
												&& j.IsAudioEnabled == inputSetting.IsAudioEnabled
												&& j.IsDefault == inputSetting.IsDefault
												&& j.refInputMode.RefInputRefresh_mHz == inputSetting.RefInputRefresh_mHz);
			if (inputSet != null)
			{
				return inputSet.EdidInfoList.First(j => j.InputConnectorType == inputConnectorType).EdidValue;
			}
			return "0";
		}

		public static InputSetting GetInputSetting(string name)
		{
			// The name match ignores case. An unknown name gives null, because
			// ConvertToInputSetting passes null through.
			return ConvertToInputSetting(GetAllJsonInputSettings().Find(j => j.FriendlyName.Equals(name, StringComparison.InvariantCultureIgnoreCase)));
		}

		public static bool SetInputSetting(InputSetting setting)
		{
			return false;
		}

		public static PowerWallStatus AddInputSetting(InputSetting inputSetting)
		{
			if (inputSetting == null)
			{
				return PowerWallStatus.Failure;
			}

			// The refresh is cast, then integer-divided, so 59940 mHz becomes 59 Hz before the
			// timings are computed. A computed pixel clock above 600 is rejected before any
			// descriptor is built.
			Timings timings = DisplayDeviceHelper.CalculateCVTRv1Timings((uint)inputSetting.RefInputWidth, (uint)inputSetting.RefInputHeight, (uint)inputSetting.RefInputRefresh_mHz / 1000);
			if(timings.PixelClock > 600)
			{
				return PowerWallStatus.PixelClockError;
			}

			string dVIEdid = DisplayDeviceHelper.GetDisplayDeviceDescriptor(InputConnectorType.DVI, (uint)inputSetting.RefInputWidth, (uint)inputSetting.RefInputHeight, inputSetting.IsAudioEnabled, timings);
			string hDMIEdid = DisplayDeviceHelper.GetDisplayDeviceDescriptor(InputConnectorType.HDMI, (uint)inputSetting.RefInputWidth, (uint)inputSetting.RefInputHeight, inputSetting.IsAudioEnabled, timings);
			// Both connector descriptors are required. If either is null or empty, the add fails
			// and nothing is written.
			if (string.IsNullOrEmpty(dVIEdid) || string.IsNullOrEmpty(hDMIEdid))
			{
				return PowerWallStatus.Failure;
			}

			//Edit the Information(Timings) to match QH2GO Specifications
			inputSetting.EdidInfoList.Add(new EdidInfo() { InputConnectorType = InputConnectorType.DVI, EdidValue = dVIEdid });
			inputSetting.EdidInfoList.Add(new EdidInfo() { InputConnectorType = InputConnectorType.HDMI, EdidValue = hDMIEdid });
			// Together with the two list additions, this changes the caller's object in place,
			// even when it later turns out to be a duplicate. The refresh becomes the timing's
			// vertical refresh times 1000, and that value, not the one passed in, is what the
			// duplicate check and the stored record use.
			inputSetting.RefInputRefresh_mHz = (int)(timings.VerticalRefresh * 1000);

			// The duplicate check covers both default and user settings.
			if (InputSettingExists(inputSetting))
			{
				return PowerWallStatus.AlreadyExists;
			}
			AddJsonInputSetting(ConvertToJsonInputSetting(inputSetting));

			return PowerWallStatus.Success;
		}

		public static bool InputSettingExists(InputSetting inputSetting)
		{
			// A setting counts as existing when its name matches ignoring case, or when width,
			// height, audio flag and refresh all match. So two differently named settings with the
			// same mode still collide.
			if(GetAllJsonInputSettings().Exists(j => j.FriendlyName.Equals(inputSetting.FriendlyName, StringComparison.InvariantCultureIgnoreCase) ||
											  ( j.refInputMode.RefInputWidth == inputSetting.RefInputWidth
											 && j.refInputMode.RefInputHeight == inputSetting.RefInputHeight
											 && j.IsAudioEnabled == inputSetting.IsAudioEnabled
											 && j.refInputMode.RefInputRefresh_mHz == inputSetting.RefInputRefresh_mHz
											 )))
			{
				return true;
			}
			return false;
		}

		public static PowerWallStatus DeleteUserInputSetting(List<string> inputSettingsNames)
		{
			// Only the user file is edited, so default settings cannot be deleted here. Names not
			// found are skipped, the file is rewritten either way, and Success is returned.
			var settingsList = GetUserJsonInputSettings();
			foreach(var inputSetting in inputSettingsNames)
			{
				var setting = settingsList.Find(s => s.FriendlyName.Equals(inputSetting, StringComparison.InvariantCultureIgnoreCase));
				if(setting != null)
				{
					settingsList.Remove(setting);
				}
			}
			string settingsString = JsonSerializer.SerializeToString(settingsList);
			FileIO.WriteFileToString(userInputSettingsFile, settingsString);
			return PowerWallStatus.Success;
		}

		public static PowerWallStatus RenameInputSetting(string oldName, string newName)
		{
			var settingsList = GetUserJsonInputSettings();
			// Both lookups ignore case and search only user settings. A missing old name gives
			// Failure and a taken new name gives AlreadyExists, and in both cases the file is left
			// unchanged.
			var setting = settingsList.Find(s => s.FriendlyName.Equals(oldName, StringComparison.InvariantCultureIgnoreCase));
			if(setting == null)
			{
				return PowerWallStatus.Failure;
			}
			if(settingsList.Exists(s => s.FriendlyName.Equals(newName, StringComparison.InvariantCultureIgnoreCase)))
			{
				return PowerWallStatus.AlreadyExists;
			}
			setting.FriendlyName = newName;
			string settingsString = JsonSerializer.SerializeToString(settingsList);
			FileIO.WriteFileToString(userInputSettingsFile, settingsString);
			return PowerWallStatus.Success;
		}

		public static PowerWallStatus EditInputSettingInfo(string oldInputSettingName, InputSetting newInputSettingInfo)
		{
			// Captured before the delete so it can be restored later. It is looked up across both
			// default and user settings.
			var oldInputSetting = GetInputSetting(oldInputSettingName);
			var deleteStatus = DeleteUserInputSetting( new List<string> { oldInputSettingName });
			if(deleteStatus != PowerWallStatus.Success)
			{
				return deleteStatus;
			}

			var addStatus = AddInputSetting(newInputSettingInfo);
			if(addStatus != PowerWallStatus.Success)
			{
				// Restoring goes through AddInputSetting, so the old setting's descriptors and
				// refresh are recomputed; a null old setting just yields Failure there. The status
				// of the failed new add is what gets returned.
				AddInputSetting(oldInputSetting);
				return addStatus;
			}
		
			return PowerWallStatus.Success;
		}

		private static void AddJsonInputSetting(JsonObjects.InputSetting inputSetting)
		{
			// Read-modify-write of the whole user list, with the new entry appended at the end.
			var inputSettings = GetUserJsonInputSettings();
			inputSettings.Add(inputSetting);
			string settingString = JsonSerializer.SerializeToString(inputSettings);
			FileIO.WriteFileToString(userInputSettingsFile, settingString);
		}

		/// <summary>
		/// Method to automate the Setting Name Generation. Will check if the name is already been used, if so it will send a name with a propped number
		/// </summary>
		/// <param name="refInputWidth"> Input Width</param>
		/// <param name="refInputHeight"> Input Height </param>
		/// <param name="refreshRate_mHz"> Refresh Rate </param>
		/// <returns>The generated Input Setting name</returns>
		private static string GenerateInputSettingName(int refInputWidth, int refInputHeight, int refreshRate_mHz)
		{

			// For example, 1920, 1080 and 60000 give "U_1920x1080@60". If that name is taken in
			// either file, "U_1920x1080@60_1" is tried, then "_2", and so on until a free name is
			// found.
			string inputSettingName = "U_" + refInputWidth.ToString() + "x" + refInputHeight.ToString() + "@" + (refreshRate_mHz / 1000).ToString();
			int propNumber = 1;
			var returnValue = inputSettingName;

			List<JsonObjects.InputSetting> jsonSettingList = GetAllJsonInputSettings();
			//Checks if the InputSetting Name is already being used, if so will append an additional number at the end to automate the Name Generation
			bool nameExists = jsonSettingList.Exists(i => i.FriendlyName.Equals(returnValue, StringComparison.InvariantCultureIgnoreCase));
			while (nameExists)
			{
				returnValue = inputSettingName + "_" + propNumber.ToString();
				nameExists = jsonSettingList.Exists(i => i.FriendlyName.Equals(returnValue, StringComparison.InvariantCultureIgnoreCase));
				propNumber++;
			}
			return returnValue;
		}

		private static List<JsonObjects.InputSetting> GetAllJsonInputSettings()
		{
			List<JsonObjects.InputSetting> listJsonSetting = GetUserJsonInputSettings();
			// Defaults come first in the combined list, which decides which entry Find returns
			// when several match.
			return GetDefaultJsonInputSettings().Concat(listJsonSetting).ToList();
		}

		private static List<JsonObjects.InputSetting> GetUserJsonInputSettings()
		{
			// A null deserialization result becomes an empty list, so callers never receive null.
			return JsonSerializer.DeserializeFromString<List<JsonObjects.InputSetting>>(FileIO.ReadFileToString(userInputSettingsFile)) 
															?? new List<JsonObjects.InputSetting>();
		}

		private static List<JsonObjects.InputSetting> GetDefaultJsonInputSettings()
		{
			return JsonSerializer.DeserializeFromString<List<JsonObjects.InputSetting>>(FileIO.ReadFileToString(defaultInputSettingsFile)) 
															?? new List<JsonObjects.InputSetting>();
		}

		private static void SetJsonInputSettings(JsonObjects.InputSetting jsonSetting)
		{

		}

		private static InputSetting ConvertToInputSetting(JsonObjects.InputSetting jsonSetting)
		{
			if(jsonSetting == null)
			{
				return null;
			}

			List<EdidInfo> list = new List<EdidInfo>();
			if(jsonSetting.EdidInfoList != null)
			{
				foreach(var edidInfo in jsonSetting.EdidInfoList)
				{
					var newEdidInfo = new EdidInfo() { InputConnectorType = edidInfo.InputConnectorType, EdidValue = edidInfo.EdidValue };
					list.Add(newEdidInfo);
				}
			}
			// Older records keep a single EDID in Edid. It is treated as the DVI entry unless the
			// list already has one.
			if(jsonSetting.Edid != null)
			{
				if(!list.Exists(x => x.InputConnectorType == InputConnectorType.DVI))
				{
					list.Add(new EdidInfo(InputConnectorType.DVI, jsonSetting.Edid));
				}
			}

			// The stored record must have a refInputMode, since its fields are read directly.
			InputSetting inputSetting = new InputSetting(jsonSetting.FriendlyName, 
															jsonSetting.refInputMode.RefInputWidth, 
															jsonSetting.refInputMode.RefInputHeight, 
															jsonSetting.refInputMode.RefInputRefresh_mHz,
															jsonSetting.IsAudioEnabled, 
															jsonSetting.IsDefault,
															list);
			return inputSetting;
		}

		private static JsonObjects.InputSetting ConvertToJsonInputSetting(InputSetting setting)
		{
			if(setting == null)
			{
				return null;
			}
			
			JsonObjects.InputSetting jsonSetting = new JsonObjects.InputSetting();
			jsonSetting.FriendlyName = setting.FriendlyName;
			jsonSetting.IsAudioEnabled = setting.IsAudioEnabled;
			jsonSetting.IsDefault = setting.IsDefault;
			jsonSetting.refInputMode = new JsonObjects.RefInputMode();
			jsonSetting.refInputMode.RefInputWidth = (int)setting.RefInputWidth;
			jsonSetting.refInputMode.RefInputHeight = (int)setting.RefInputHeight;
			jsonSetting.refInputMode.RefInputRefresh_mHz = (int)setting.RefInputRefresh_mHz;
			// Written records always use the list form. The legacy Edid is cleared, and when the
			// object still carries one it is moved into the list as DVI, if no DVI entry exists.
			// setting.EdidInfoList must not be null here.
			jsonSetting.Edid = null;
			jsonSetting.EdidInfoList = new List<JsonObjects.EdidInfo>();
			foreach (var edidInfo in setting.EdidInfoList)
			{
				var newEdidInfo = new JsonObjects.EdidInfo() { InputConnectorType = edidInfo.InputConnectorType, EdidValue = edidInfo.EdidValue };
				jsonSetting.EdidInfoList.Add(newEdidInfo);
			}
			if (setting.Edid != null)
			{
				if (!jsonSetting.EdidInfoList.Exists(x => x.InputConnectorType == InputConnectorType.DVI))
				{
					jsonSetting.EdidInfoList.Add(new JsonObjects.EdidInfo() { InputConnectorType = InputConnectorType.DVI, EdidValue = setting.Edid });
				}
			}

			return jsonSetting;
		}

	}
}
