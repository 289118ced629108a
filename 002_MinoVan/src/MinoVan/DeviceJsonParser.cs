/*
 * Converts between the application's device models and the JSON objects exchanged with the device,
 * in both directions. Outbound, DeviceToJsonConfig builds on NetworkConfigToJsonConfig, and
 * DeviceConfigToJsonPreset calls DeviceOutputConfigToJsonOutputConfig once per output, with the
 * device API version deciding whether version-3 fields are written. Inbound,
 * JsonConfigToDeviceConfig builds on JsonConfigToNetworkConfig, JsonPresetToDeviceConfig calls
 * JsonOutputConfigToDeviceOutputConfig per output, and JsonInformationToDeviceInfo combines board,
 * output and input conversions. Timing and input-setting helpers translate between named modes and
 * raw values, so a preset can round-trip. The class keeps no state, but inbound output conversion
 * reads default monitor info from Session.SessionInstance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SelraVio;
using SelraVio.JsonObjects;

namespace MinoVan
{
	public static class DeviceJsonParser
	{
		/// <summary>
		/// Builds the network fields first and then overwrites the two device flags that
		/// NetworkConfigToJsonConfig forces to false; Version stays 0 and FriendlyName stays empty.
		/// </summary>
		public static Config DeviceToJsonConfig(Device device)
		{
			var config = NetworkConfigToJsonConfig(device.Network);
			config.CopyProtectionSupport = device.CopyProtectionSupport;
			config.UsePresetInputEdid = device.UsePresetInputEdid;

			return config;
		}

		public static Config NetworkConfigToJsonConfig(SelraVio.NetworkConfig networkConfiguration)
		{
			// Set all other values to nonsense values i.e. this one is not supported on this device.

			var jsonConfig = new Config
			{
				DHCP = networkConfiguration.DHCP,
				
				IpAddress = networkConfiguration.IPAddress.Trim()
					== "" ? "0.0.0.0" : networkConfiguration.IPAddress,
				SubnetMask = networkConfiguration.SubnetMask.Trim()
					== "" ? "0.0.0.0" : networkConfiguration.SubnetMask,
				Gateway = networkConfiguration.Gateway.Trim()
					== "" ? "0.0.0.0" : networkConfiguration.Gateway,
				
				AutomaticDNS = networkConfiguration.AutomaticDNS,
				DNS = networkConfiguration.PreferredDNS.Trim()
					== "" ? "0.0.0.0" : networkConfiguration.PreferredDNS,
				
				Version = 0,
				CopyProtectionSupport = false,
				UsePresetInputEdid = false,
				FriendlyName = "",
			};
			return jsonConfig;
		}

		/// <summary>
		/// Same address handling as NetworkConfigToJsonConfig, but for the smaller network object,
		/// which carries no AutomaticDNS, flags or name.
		/// </summary>
		public static SelraVio.JsonObjects.NetworkConfig NetworkConfigToJsonNetworkConfig(
			SelraVio.NetworkConfig networkConfiguration)
		{
			// Set all other values to nonsense values i.e. this one is not supported on this device.

			var jsonNetworkConfig = new SelraVio.JsonObjects.NetworkConfig
			{
				DHCP = networkConfiguration.DHCP,
				
				IpAddress = networkConfiguration.IPAddress.Trim()
					== "" ? "0.0.0.0" : networkConfiguration.IPAddress,
				SubnetMask = networkConfiguration.SubnetMask.Trim()
					== "" ? "0.0.0.0" : networkConfiguration.SubnetMask,
				Gateway = networkConfiguration.Gateway.Trim()
					== "" ? "0.0.0.0" : networkConfiguration.Gateway,
				
				DNS = networkConfiguration.PreferredDNS.Trim()
					== "" ? "0.0.0.0" : networkConfiguration.PreferredDNS,
				
				Version = 0,
			};
			return jsonNetworkConfig;
		}

		public static SelraVio.JsonObjects.OutputConfig DeviceOutputConfigToJsonOutputConfig(
			double deviceApiVersion, SelraVio.OutputConfig outputConfiguration)
		{
			var jsonClass = new SelraVio.JsonObjects.OutputConfig();
			jsonClass.OutputIndex = outputConfiguration.Id;
			jsonClass.Audio = outputConfiguration.Audio;
			// AudioDelay is written only for API version 3 or later, so older devices never
			// receive the field.
			if (deviceApiVersion >= 3)
			{
				jsonClass.AudioDelay = outputConfiguration.AudioDelay;
			}
			jsonClass.ForceOutputMode = outputConfiguration.ForceOutputMode;

			var jsonDestination = new Destination();
			// Math.Round uses round-half-to-even, so 2.5 becomes 2 and 3.5 becomes 4.
			jsonDestination.Left = (int)Math.Round(outputConfiguration.DestinationRectangle.Left);
			jsonDestination.Top = (int)Math.Round(outputConfiguration.DestinationRectangle.Top);
			// Right and bottom edges are rounded origin plus rounded size, not a rounded sum; Left
			// 10.4 with Width 99.6 gives Right 10 + 100 = 110.
			jsonDestination.Right =
				(int)(Math.Round(outputConfiguration.DestinationRectangle.Left)
					+ Math.Round(outputConfiguration.DestinationRectangle.Width));
			jsonDestination.Bottom =
				(int)(Math.Round(outputConfiguration.DestinationRectangle.Top)
					+ Math.Round(outputConfiguration.DestinationRectangle.Height));
			jsonClass.Destination = jsonDestination;

			var jsonSource = new Source();
			// Bezels are folded into the source rectangle here: Left 0, Width 1920 and BezelLeft
			// 5, BezelRight 5 give source Left 5 and Right 1925.
			jsonSource.Left =
				(int)(Math.Round(outputConfiguration.SourceRectangle.Left)
					+ Math.Round(outputConfiguration.BezelLeft));
			jsonSource.Top =
				(int)(Math.Round(outputConfiguration.SourceRectangle.Top)
					+ Math.Round(outputConfiguration.BezelTop));
			jsonSource.Right =
				(int)(Math.Round(outputConfiguration.SourceRectangle.Left)
					+ Math.Round(outputConfiguration.SourceRectangle.Width)
					+ Math.Round(outputConfiguration.BezelRight));
			jsonSource.Bottom =
				(int)(Math.Round(outputConfiguration.SourceRectangle.Top)
					+ Math.Round(outputConfiguration.SourceRectangle.Height)
					+ Math.Round(outputConfiguration.BezelBottom));
			jsonClass.Source = jsonSource;

			var jsonScreenMode = new ScreenMode();

			// Set the mode timings if we have a valid timing
			var timings =
				OutputDetailTimingsHelper.GetDetailTimingsFromName(
					outputConfiguration.DetailTimingsName);
			// Real timings are used only when the named timing resolves and the output is enabled;
			// a disabled output with a valid name still takes the placeholder branch.
			if (timings != null && outputConfiguration.Enabled)
			{
				jsonScreenMode.Width = timings.Width;
				jsonScreenMode.Height = timings.Height;
				jsonScreenMode.Refresh_mHz = (double) timings.Refresh_mHz;
				jsonScreenMode.Rotation = outputConfiguration.OutputRotation;
				jsonClass.ScreenMode = jsonScreenMode;
				
				jsonClass.HActive = timings.HActive;
				jsonClass.VActive = timings.VActive;
				jsonClass.PixelClock_kHz = timings.PixelClock_kHz;
				jsonClass.HFPorch = timings.HFPorch;
				jsonClass.HSync = timings.HSync;
				jsonClass.HBPorch = timings.HBPorch;
				jsonClass.VFPorch = timings.VFPorch;
				jsonClass.VSync = timings.VSync;
				jsonClass.VBPorch = timings.VBPorch;
				jsonClass.HSyncPolarity = timings.HSyncPolarity;
				jsonClass.VSyncPolarity = timings.VSyncPolarity;
			}
			else
            {
				// If this mode wasn't valid, then we turn off "force output mode"
				jsonClass.ForceOutputMode = false;

				// If this output is off, we need to set the mode to zeros except refresh which is non-zero.
				if (outputConfiguration.Enabled)
				{
					// Enabled output with an unknown timing name gets a 1920x1080 mode at 60000
					// mHz, which is 60 Hz, and no forced mode.
					jsonScreenMode.Width = 1920;
					jsonScreenMode.Height = 1080;
					jsonScreenMode.Refresh_mHz = 60*1000;
					jsonScreenMode.Rotation = 0;
				}
				else
				{
					// Zero width and height is how JsonOutputConfigToDeviceOutputConfig recognises
					// a disabled output when the preset is read back.
					jsonScreenMode.Width = 0;
					jsonScreenMode.Height = 0;
					jsonScreenMode.Refresh_mHz = 0;
					jsonScreenMode.Rotation = 0;
				}
				
				jsonClass.ScreenMode = jsonScreenMode;

				// All detail timings are zeroed in this branch so no stale values from a previous
				// mode are sent.
				jsonClass.HActive = 0;
				jsonClass.VActive = 0;
				jsonClass.PixelClock_kHz = 0;
				jsonClass.HFPorch = 0;
				jsonClass.HSync = 0;
				jsonClass.HBPorch = 0;
				jsonClass.VFPorch = 0;
				jsonClass.VSync = 0;
				jsonClass.VBPorch = 0;
				jsonClass.HSyncPolarity = 0;
				jsonClass.VSyncPolarity = 0;
			}

			// The JSON bezel is always zero because bezels are already added into the source
			// rectangle; per-output bezels go through a separate bezel request.
			var jsonBezel = new Bezel();
			jsonBezel.Left = 0;
			jsonBezel.Top = 0;
			jsonBezel.Right = 0;
			jsonBezel.Bottom = 0;
			jsonClass.Bezel = jsonBezel;

			return jsonClass;
		}

		/// <summary>
		/// Output entries keep the order of OutputConfigList. Reference input values are rounded to
		/// integers, and Version is 1 for API 3 or later, otherwise 0.
		/// </summary>
		public static Preset DeviceConfigToJsonPreset(double deviceApiVersion,
			BackgroundMedia backgroundMedia, bool globalViewEnabled,
			DeviceConfig deviceConfiguration, int deviceID,
			Tuple<double, double> pixelDensityAverage,
			InputConnectorType inputConnectorType)
		{
			var jsonOutputConfigClasses = new List<SelraVio.JsonObjects.OutputConfig>();

			foreach (var outputConfiguration in deviceConfiguration.OutputConfigList)
			{
				var jsonOutputConfigClass = DeviceOutputConfigToJsonOutputConfig(
					deviceApiVersion, outputConfiguration);

				jsonOutputConfigClasses.Add(jsonOutputConfigClass);
			}

			var jsonRefInputMode = new RefInputMode();
			jsonRefInputMode.RefInputWidth =
				(int)Math.Round(deviceConfiguration.InputSetting.RefInputWidth);
			jsonRefInputMode.RefInputHeight =
				(int)Math.Round(deviceConfiguration.InputSetting.RefInputHeight);
			jsonRefInputMode.RefInputRefresh_mHz =
				(int)Math.Round(deviceConfiguration.InputSetting.RefInputRefresh_mHz);

			var jsonPresetClass = new Preset();

			jsonPresetClass.Version = deviceApiVersion >= 3 ? 1 : 0;

			jsonPresetClass.PresetName = deviceConfiguration.Name;
			jsonPresetClass.BackgroundColor = deviceConfiguration.BackgroundColor;
			// "0" stays as the EDID when a custom setting has neither a matching connector entry
			// nor a fallback Edid.
			jsonPresetClass.InputEdid = "0";

			// Exact, case-sensitive match; any other setting name takes its EDID from the helper
			// for the given connector type.
			if (deviceConfiguration.InputSetting.FriendlyName != "Custom")
			{
				jsonPresetClass.InputEdid =
					InputSettingsHelper.GetInputSettingEdid(
						deviceConfiguration.InputSetting, inputConnectorType);
			}
			else
			{
				// FirstOrDefault takes the first entry for this connector if several exist; the
				// single Edid field is the fallback.
				var edidInfo = deviceConfiguration.InputSetting.EdidInfoList
					.FirstOrDefault(x => x.InputConnectorType == inputConnectorType);
				if (edidInfo != null)
				{
					jsonPresetClass.InputEdid = edidInfo.EdidValue;
				}
				else if (deviceConfiguration.InputSetting.Edid != null)
				{
					jsonPresetClass.InputEdid = deviceConfiguration.InputSetting.Edid;
				}
			}
			jsonPresetClass.RefInputMode = jsonRefInputMode;
			jsonPresetClass.OutputConfig = jsonOutputConfigClasses;

			// GlobalView is written only for API version 3 or later. Top is scaled by Item1 and
			// Left by Item2, and the int cast truncates toward zero, so 100.5 × 1.5 = 150.75
			// becomes 150.
			if (deviceApiVersion >= 3)
			{
				jsonPresetClass.GlobalView = new SelraVio.JsonObjects.GlobalView();
				jsonPresetClass.GlobalView.DeviceID = deviceID;
				jsonPresetClass.GlobalView.Enabled = globalViewEnabled;
				jsonPresetClass.GlobalView.Top =
					(int) (backgroundMedia.MediaRect.Top * pixelDensityAverage.Item1);
				jsonPresetClass.GlobalView.Left =
					(int) (backgroundMedia.MediaRect.Left * pixelDensityAverage.Item2);
			}

			return jsonPresetClass;
		}

		public static SelraVio.NetworkConfig JsonConfigToNetworkConfig(Config jsonConfig)
		{
			var networkConfiguration = new SelraVio.NetworkConfig();
			networkConfiguration.DHCP = jsonConfig.DHCP;
			networkConfiguration.IPAddress = jsonConfig.IpAddress;
			networkConfiguration.SubnetMask = jsonConfig.SubnetMask;
			networkConfiguration.AutomaticDNS = jsonConfig.AutomaticDNS;
			networkConfiguration.PreferredDNS = jsonConfig.DNS;
			networkConfiguration.Gateway = jsonConfig.Gateway;
			networkConfiguration.MacAddress = jsonConfig.MacAddress;
			return networkConfiguration;
		}

		/// <summary>
		/// The device name comes from FriendlyName, which the outbound conversion always sends
		/// empty.
		/// </summary>
		public static Device JsonConfigToDeviceConfig(Config jsonConfig)
		{
			var networkConfiguration = JsonConfigToNetworkConfig(jsonConfig);

			var configuration = new Device();
			configuration.Name = jsonConfig.FriendlyName;
			configuration.CopyProtectionSupport = jsonConfig.CopyProtectionSupport;
			configuration.UsePresetInputEdid = jsonConfig.UsePresetInputEdid;
			configuration.Network = networkConfiguration;

			return configuration;
		}

		public static SelraVio.OutputConfig JsonOutputConfigToDeviceOutputConfig(
			SelraVio.JsonObjects.OutputConfig jsonOutputConfig)
		{
			// Session.SessionInstance must be set up before this runs, because the default monitor
			// info is taken from it.
			var outputConfig = new SelraVio.OutputConfig(
				Session.SessionInstance.GetDefaultMonitorInfo());

			// An output counts as enabled only when both width and height are non-zero, the
			// reverse of the zeroing done for disabled outputs on upload.
			outputConfig.Enabled =
				jsonOutputConfig.ScreenMode.Width != 0
				&& jsonOutputConfig.ScreenMode.Height != 0;
			outputConfig.Id = jsonOutputConfig.OutputIndex;
			outputConfig.Audio = jsonOutputConfig.Audio;
			// AudioDelay is absent from pre-version-3 payloads; the OutputConfig default is then
			// kept.
			if (jsonOutputConfig.AudioDelay.HasValue)
			{
				outputConfig.AudioDelay = jsonOutputConfig.AudioDelay.Value;
			}
			outputConfig.OutputRotation = jsonOutputConfig.ScreenMode.Rotation;
			// Millihertz to hertz, so 59940 becomes 59.94.
			outputConfig.RefreshRate = (double)jsonOutputConfig.ScreenMode.Refresh_mHz / 1000;
			outputConfig.ForceOutputMode = jsonOutputConfig.ForceOutputMode;
			// The helper matches the raw timing values back to a timing name, the inverse of
			// GetDetailTimingsFromName.
			outputConfig.DetailTimingsName =
				OutputDetailTimingsHelper.GetDetailTimingsNameFromValues(jsonOutputConfig);
			// Edges are turned back into origin plus size: Left 10 and Right 110 give width 100.
			outputConfig.DestinationRectangle = new SimpleRectangle(
				jsonOutputConfig.Destination.Left,
				jsonOutputConfig.Destination.Top,
				jsonOutputConfig.Destination.Right - jsonOutputConfig.Destination.Left,
				jsonOutputConfig.Destination.Bottom - jsonOutputConfig.Destination.Top);
			// The source rectangle read back still includes any bezel offsets added on upload,
			// because the bezel fields are zeroed below rather than subtracted.
			outputConfig.SourceRectangle = new SimpleRectangle(
				jsonOutputConfig.Source.Left,
				jsonOutputConfig.Source.Top,
				jsonOutputConfig.Source.Right - jsonOutputConfig.Source.Left,
				jsonOutputConfig.Source.Bottom - jsonOutputConfig.Source.Top);

			// The device currently doesn't support bezels.
			outputConfig.BezelTop = 0;
			outputConfig.BezelRight = 0;
			outputConfig.BezelBottom = 0;
			outputConfig.BezelLeft = 0;

			return outputConfig;
		}

		/// <summary>
		/// Output Id is used as an index into monitorConfigList, and monitor details are copied
		/// only when the list exists and has an entry at that index; otherwise the output keeps a
		/// blank monitor config.
		/// </summary>
		public static DeviceConfig JsonPresetToDeviceConfig(Preset jsonPreset, int index,
			InputConnectorType inputConnectorType, List<MonitorConfig> monitorConfigList)
		{
			var outputConfigs = new ObservableCollection<SelraVio.OutputConfig>();

			foreach (var jsonOutputConfig in jsonPreset.OutputConfig)
			{
				var outputConfig = JsonOutputConfigToDeviceOutputConfig(jsonOutputConfig);

				// Each output gets its own MonitorConfig, so edits to one output's monitor cannot
				// affect another.
				outputConfig.MonitorConfig = new MonitorConfig(new MonitorInfo());

				// If we have valid information about this monitor, let's add that to the device config.
				if (monitorConfigList != null && monitorConfigList.Count > outputConfig.Id)
				{
					outputConfig.MonitorConfig.Id = monitorConfigList[outputConfig.Id].Id;
					outputConfig.MonitorConfig.MonitorInfo =
						new MonitorInfo(monitorConfigList[outputConfig.Id].MonitorInfo);
					outputConfig.MonitorConfig.LeftPositionOnWallInMm =
						monitorConfigList[outputConfig.Id].LeftPositionOnWallInMm;
					outputConfig.MonitorConfig.TopPositionOnWallInMm =
						monitorConfigList[outputConfig.Id].TopPositionOnWallInMm;
					outputConfig.MonitorConfig.Rotation =
						monitorConfigList[outputConfig.Id].Rotation;
					outputConfig.MonitorConfig.OutputUnlinked =
						monitorConfigList[outputConfig.Id].OutputUnlinked;
				}
				
				outputConfigs.Add(outputConfig);
			}

			var deviceConfig = new DeviceConfig(index, new MonitorInfo(), null, null);

			// The helper maps the reference mode and EDID to a setting name. A "Custom" result,
			// matched case-insensitively, rebuilds the setting with the preset's EDID stored only
			// in EdidInfoList under the current connector and Edid left null, so a later upload
			// takes the EdidInfoList path in DeviceConfigToJsonPreset.
			var inputSourceString = InputSettingsHelper.GetInputSettingNameFromValues(
				jsonPreset.RefInputMode, jsonPreset.InputEdid);

			if (inputSourceString.Equals("Custom", StringComparison.InvariantCultureIgnoreCase))
			{
				deviceConfig.InputSetting = new SelraVio.InputSetting();
				deviceConfig.InputSetting.FriendlyName = "Custom";
				deviceConfig.InputSetting.RefInputWidth = jsonPreset.RefInputMode.RefInputWidth;
				deviceConfig.InputSetting.RefInputHeight = jsonPreset.RefInputMode.RefInputHeight;
				deviceConfig.InputSetting.RefInputRefresh_mHz =
					jsonPreset.RefInputMode.RefInputRefresh_mHz;
				deviceConfig.InputSetting.IsAudioEnabled = false;
				deviceConfig.InputSetting.IsDefault = false;
				deviceConfig.InputSetting.Edid = null;
				deviceConfig.InputSetting.EdidInfoList = new List<SelraVio.EdidInfo>();
				var edidInfo = new SelraVio.EdidInfo();
				edidInfo.InputConnectorType = inputConnectorType;
				edidInfo.EdidValue = jsonPreset.InputEdid;
				deviceConfig.InputSetting.EdidInfoList.Add(edidInfo);
			}
			else
            {
				deviceConfig.InputSetting = InputSettingsHelper.GetInputSetting(inputSourceString);
			}

			deviceConfig.Name = jsonPreset.PresetName;
			deviceConfig.OutputConfigList = outputConfigs;

			// The layout is derived after OutputConfigList is assigned, from the converted outputs
			// in order.
			deviceConfig.OutputLayout = LayoutHelper.GetOutputLayoutType(
				deviceConfig.OutputConfigList.ToList());

			return deviceConfig;
		}

		public static DeviceInfo JsonInformationToDeviceInfo(
			Info jsonInfo, List<OutputStatus> jsonOutputs,
			SelraVio.JsonObjects.Input jsonInput)
		{
			// Returns null when any of the three parts is missing instead of building a partial
			// DeviceInfo.
			if (jsonInfo == null || jsonOutputs == null || jsonInput == null)
			{
				return null;
			}

			var deviceInfo = new DeviceInfo();
			deviceInfo.SerialNumber = jsonInfo.SerialNumber;
			deviceInfo.Temperature = jsonInfo.Temperature;
			deviceInfo.ApiVersion = jsonInfo.Version;
			deviceInfo.BoardInformation = JsonInfoToDeviceBoardInfo(jsonInfo);
			deviceInfo.Outputs = JsonOutputsToDeviceOutputs(jsonOutputs);
			deviceInfo.InputInformation = JsonInputToDeviceInput(jsonInput);
			// Enum.Parse matches the connector name case-sensitively and throws ArgumentException
			// for a name the enum lacks.
			deviceInfo.InputConnectorType = (InputConnectorType)
				Enum.Parse(typeof(InputConnectorType), jsonInfo.InputConnectorType);

			return deviceInfo;
		}

		public static SelraVio.Input JsonInputToDeviceInput(
			SelraVio.JsonObjects.Input jsonInput)
		{
			var deviceInput = new SelraVio.Input();
			deviceInput.CopyProtected = jsonInput.CopyProtectedSource;
			deviceInput.ResolutionWidth = jsonInput.VideoMode.Width;
			deviceInput.ResolutionHeight = jsonInput.VideoMode.Height;
			// Millihertz to hertz, as for outputs.
			deviceInput.RefreshRate = (double)jsonInput.VideoMode.RefreshRate_mHz / 1000;
			deviceInput.Status = jsonInput.Active;
			// The colour format is carried across by its enum member name, so both enums need
			// members with the same names.
			deviceInput.ColorFormatInfo = (SelraVio.Input.ColorFormat)Enum.Parse(
				typeof(SelraVio.Input.ColorFormat), jsonInput.VideoMode.ColorFormat.ToString());

			return deviceInput;
		}

		public static BoardInfo JsonInfoToDeviceBoardInfo(Info jsonInfo)
		{
			var deviceBoardInformation = new BoardInfo();
			deviceBoardInformation.Model = jsonInfo.ModelName;
			deviceBoardInformation.Firmware = jsonInfo.FirmwareVersion.ToString();
			deviceBoardInformation.Manufacturer = jsonInfo.Manufacturer;
			return deviceBoardInformation;
		}

		/// <summary>
		/// One Output per status entry, in the same order. Bezels are always zero and IsConnected
		/// follows Active.
		/// </summary>
		public static List<Output> JsonOutputsToDeviceOutputs(List<OutputStatus> jsonOutputs)
		{
			var deviceOutputs = new List<Output>();

			foreach (var jsonOutput in jsonOutputs)
			{
				var deviceOutput = new Output
				{
					Edid = jsonOutput.Edid,
					Width = jsonOutput.Width,
					Height = jsonOutput.Height,
					RefreshRate = (double) jsonOutput.RefreshRate_mHz / 1000,
					
					BezelTop = 0,
					BezelRight = 0,
					BezelBottom = 0,
					BezelLeft = 0,
					
					IsConnected = (jsonOutput.Active),
				};

				deviceOutputs.Add(deviceOutput);
			}

			return deviceOutputs;
		}

		public static SelraVio.InputSourcesInfo JsonInputSourcesInfoToInputSourcesInfo(
			SelraVio.JsonObjects.InputSourcesInfo jsonSInfo)
		{
			// A null payload yields null rather than an empty info object.
			if (jsonSInfo == null)
			{
				return null;
			}

			var deviceInputSourcesInfo = new SelraVio.InputSourcesInfo();

			if (jsonSInfo.InputSourceList.Count > 0)
			{
				foreach (var inputSourceInfo in jsonSInfo.InputSourceList)
				{					
					var inputSourceItem = new InputSourceItem(inputSourceInfo.Description,
						inputSourceInfo.ID);
					deviceInputSourcesInfo.Sources.Add(inputSourceItem);

					// IDs are compared case-insensitively, and if several match, the last one
					// becomes CurrentSource; with no match, CurrentSource is left unset.
					if (inputSourceInfo.ID.Equals(
						jsonSInfo.CurrentSelection, StringComparison.InvariantCultureIgnoreCase))
					{
						deviceInputSourcesInfo.CurrentSource = inputSourceItem;
					}
				}
			}

			return deviceInputSourcesInfo;
		}
	}
}
