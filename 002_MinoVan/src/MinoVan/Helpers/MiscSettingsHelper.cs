/*
 * Loads the default device configurations from DefaultDeviceConfigs.json beside the assembly. When
 * the file is empty or yields nothing, it falls back to one selected, applied configuration built
 * from the session's default monitor. Named input settings in the loaded configs are swapped for
 * their stored versions, or registered if unknown. Outputs lacking a monitor config get one from
 * the default monitor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using SelraVio;
using ServiceStack.Text;

namespace MinoVan
{
	public static class MiscSettingsHelper
	{
		static string defaultConfigsFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DefaultDeviceConfigs.json");

		public static List<DeviceConfig> GetDefaultDeviceConfigs()
		{
			string settings = FileIO.ReadFileToString(defaultConfigsFilePath);
			var returnValue = JsonSerializer.DeserializeFromString<List<DeviceConfig>>(settings);
			
			if( settings == string.Empty || returnValue == null)
			{
				returnValue = new List<DeviceConfig>();
				DeviceConfig defaultDeviceConfig = new DeviceConfig(0, Session.SessionInstance.GetDefaultMonitorInfo(), (InputSetting)null, (SimpleRectangle)null);
				defaultDeviceConfig.IsSelected = true;
				defaultDeviceConfig.IsCurrentlyApplied = true;

				returnValue.Add(defaultDeviceConfig);
			}

			foreach(var devConfig in returnValue)
			{
				// Settings named "Custom", the name given to unmatched modes, are neither looked
				// up nor stored.
				if(devConfig.InputSetting != null && !(devConfig.InputSetting.FriendlyName.Equals("Custom", StringComparison.InvariantCultureIgnoreCase)))
				{
					var loadedSetting = InputSettingsHelper.GetInputSetting(devConfig.InputSetting.FriendlyName);
					if(loadedSetting == null)
					{
						InputSettingsHelper.AddInputSetting(devConfig.InputSetting);
					}
					else
					{
						devConfig.InputSetting = loadedSetting;
					}
				}

				foreach(var outConfig in devConfig.OutputConfigList)
				{
					if(outConfig.MonitorConfig == null)
					{
						outConfig.MonitorConfig = new MonitorConfig(Session.SessionInstance.GetDefaultMonitorInfo());
					}
				}
			}

			return returnValue;
		}
	}
}
