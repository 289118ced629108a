/*
 * Loads the manufacturer name list from ApiSettings.json beside the running assembly, once, when
 * the class is first used. It then answers whether a given manufacturer name is accepted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using SelraVio;
using SelraVio.JsonObjects;

using ServiceStack.Text;

namespace MinoVan
{
	public static class ApiSettingsHelper
	{
		private static string apiSettingsFile;
		private static ApiSettings apiSettings;

		static ApiSettingsHelper()
		{
			apiSettingsFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ApiSettings.json");
			apiSettings = null;
			FileIO.Create(apiSettingsFile);
			// The settings are read only here, so changes to the file after the type is
			// initialized are not seen.
			apiSettings = GetApiSettings();
		}

		public static List<string> GetManfactureNameList()
		{
			if(apiSettings == null || apiSettings.ManufacturerNameList == null)
			{
				return new List<string>();
			}

			return apiSettings.ManufacturerNameList;
		}

		public static bool IsManufacturerNameSupported(string manufacturerName)
		{
			List<string> nameList = GetManfactureNameList();
			// An empty list, including when no settings were loaded, accepts every name. Otherwise
			// the match ignores case, so "abc" matches "ABC".
			if(nameList.Count == 0 || nameList.Exists(m => m.Equals(manufacturerName, StringComparison.InvariantCultureIgnoreCase)))
			{ 
				return true;
			}
			return false;
		}

		private static ApiSettings GetApiSettings()
		{
			string settings = FileIO.ReadFileToString(apiSettingsFile);
			if(settings == null)
			{
				return null;
			}
			return JsonSerializer.DeserializeFromString<ApiSettings>(settings);
		}

	}
}
