/*
 * Declares the settings operations that the view models call. Each method has the same name and
 * parameter types as a static call in SettingsServiceInterface, except GetMonitorInDesignContexts,
 * which is GetMonitorInDesignContextList there.
 */
namespace RaldaZa.Model
{
    using System.Collections.Generic;
    using SelraVio;

    /// <summary>
    /// The client's settings service (monitor database, input and output settings, defaults), as the view models use it.
    /// </summary>
    public interface ISettingsService
    {
        List<DeviceConfig> GetDefaultDeviceConfigs();
        MonitorInfo GetDefaultMonitorInfo();
        void SetDefaultMonitorInfo(MonitorInfo newDefaultMonitorInfo);
        List<OutputSetting> GetOutputDetailTimings();
        List<string> GetOutputDetailTimingsNames();
        List<MonitorInfo> GetMonitorDB();
        bool AddMonitorInfo(MonitorInfo monitorInfo);
        /// <summary>
        /// The input and output setting changes return a PowerWallStatus, while the monitor
        /// database changes return bool.
        /// </summary>
        PowerWallStatus AddInputSetting(InputSetting inputSetting);
        PowerWallStatus DeleteInputSettings(List<InputSetting> inputSettingList);
        PowerWallStatus RenameInputSetting(string oldInputSettingName, string newInputSettingName);
        PowerWallStatus EditInputSettingInfo(string originalInptuSettingName, InputSetting newInputSettingInfo);
        PowerWallStatus AddOutputSetting(OutputSetting outputSetting);
        PowerWallStatus DeleteOutputSettings(List<OutputSetting> outputSettingList);
        PowerWallStatus RenameOutputSetting(string oldOutputSettingName, string newOutputSettingName);
        PowerWallStatus EditOutputSettingInfo(string originalInptuSettingName, OutputSetting newOutputSettingInfo);
        /// <summary>
        /// Monitors are deleted by their id strings, not by MonitorInfo objects; EditMonitorInfo
        /// and GetMonitorInDesignContexts also take that id.
        /// </summary>
        bool DeleteMonitorInfoList(List<string> monitorIdList);
        bool RenameMonitorManufacturer(string oldManufacturer, string newManufacturer);
        bool EditMonitorInfo(string monitorId, MonitorInfo monitorInfo);
        List<MonitorInDesignContext> GetMonitorInDesignContexts(string monitorId);
        List<InputSetting> GetInputSettings();
        List<SourceMediaBase> GetSourcesMedia();
    }
}
