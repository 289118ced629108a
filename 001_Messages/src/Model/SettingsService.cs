namespace RaldaZa.Model
{
    using System;
    using System.Collections.Generic;
    using QH2GOLogger;
    using RaldaZa.Model.DataLink;
    using SelraVio;

    /// <summary>
    /// Displays setting service instance.
    /// </summary>
    public sealed class SettingsService : ISettingsService
    {
        /// <summary>
        /// The device config container.
        /// </summary>
        private List<DeviceConfig> defaultDeviceConfigs;

        /// <summary>
        /// Get Device Configs.
        /// </summary>
        /// <returns>List of DeviceConfig.</returns>
        public List<DeviceConfig> GetDefaultDeviceConfigs()
        {
            // This is the list cached by the constructor, and every caller gets the same instance.
            // A caller that changes it changes what all later callers see. It is never reloaded,
            // so later changes in SettingsServiceInterface do not show up here.
            return this.defaultDeviceConfigs;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsService"/> class.
        /// </summary>
        public SettingsService()
        {
            try
            {
                // This is the only place the default device configs are read. A throw here is
                // caught so the service can still be built.
                defaultDeviceConfigs = this.InternalGetDefaultDeviceConfigs();
            }
            catch (Exception ex)
            {
                // The failure is logged as fatal, but construction goes on. The log is the only
                // sign that the defaults are missing.
                this.Log().Fatal(Utils.GetCurrentMethodName() + " : " + ex?.ToString());
                // After a failed load, callers get an empty list, not null, and cannot tell it
                // apart from having no defaults.
                defaultDeviceConfigs = new List<DeviceConfig>();
            }
        }

        /// <summary>
        /// Get Power Wall Default Monitor.
        /// </summary>
        /// <returns>MonitorInfo.</returns>
        public MonitorInfo GetDefaultMonitorInfo()
        {
            // Unlike the device configs, this is not cached here. Each call goes to
            // SettingsServiceInterface, so a value set through SetDefaultMonitorInfo is not held
            // by this class.
            return SettingsServiceInterface.GetDefaultMonitorInfo();
        }

        /// <summary>
        /// Set GetDefaultMonitorInfo.
        /// </summary>
        /// <param name="newDefaultMonitorInfo">new selected MonitorInfo.</param>
        public void SetDefaultMonitorInfo(MonitorInfo newDefaultMonitorInfo)
        {
            // Exceptions from SettingsServiceInterface are not caught in this class, except during
            // construction. Here and in the other pass-through methods they reach the caller.
            SettingsServiceInterface.SetDefaultMonitorInfo(newDefaultMonitorInfo);
        }

        /// <summary>
        /// Gets output detail timings.
        /// </summary>
        /// <returns>detailedTimings.</returns>
        public List<OutputSetting> GetOutputDetailTimings()
        {
            return SettingsServiceInterface.GetOutputDetailTimings();
        }

        /// <summary>
        /// Gets output detail timings names.
        /// </summary>
        /// <returns>detailedTimings.</returns>
        public List<string> GetOutputDetailTimingsNames()
        {
            return SettingsServiceInterface.GetOutputDetailTimingsNames();
        }

        /// <summary>
        /// Gets Monitor Database.
        /// </summary>
        /// <returns>MonitorDB.</returns>
        public List<MonitorInfo> GetMonitorDB()
        {
            return SettingsServiceInterface.GetMonitorDB();
        }

        /// <summary>
        /// add monitor info.
        /// </summary>
        /// <param name="monitorInfo">new monitor info instance.</param>
        /// <returns>true if it added successfuly, false if failed.</returns>
        public bool AddMonitorInfo(MonitorInfo monitorInfo)
        {
            // The success flag comes straight from SettingsServiceInterface. This class does no
            // checks of its own on the monitor info.
            return SettingsServiceInterface.AddMonitorInfo(monitorInfo);
        }

        /// <summary>
        /// Add input setting info.
        /// </summary>
        /// <param name="inputSetting">input setting.</param>
        /// <returns>Status code.</returns>
        public PowerWallStatus AddInputSetting(InputSetting inputSetting)
        {
            // The PowerWallStatus is returned unchanged, and the input setting is not checked
            // here.
            return SettingsServiceInterface.AddInputSetting(inputSetting);
        }

        /// <summary>
        /// delete input settings infos.
        /// </summary>
        /// <param name="inputSettingList">input setting list.</param>
        /// <returns>Status code.</returns>
        public PowerWallStatus DeleteInputSettings(List<InputSetting> inputSettingList)
        {
            return SettingsServiceInterface.DeleteInputSettings(inputSettingList);
        }

        /// <summary>
        /// rename input setting.
        /// </summary>
        /// <param name="oldInputSettingName">old input setting name.</param>
        /// <param name="newInputSettingName">new input setting name.</param>
        /// <returns>Status code.</returns>
        public PowerWallStatus RenameInputSetting(string oldInputSettingName, string newInputSettingName)
        {
            // Name rules, such as a missing old name or a clashing new name, are decided only by
            // SettingsServiceInterface.
            return SettingsServiceInterface.RenameInputSetting(oldInputSettingName, newInputSettingName);
        }

        /// <summary>
        /// edit input setting info.
        /// </summary>
        /// <param name="originalInptuSettingName">original setting name.</param>
        /// <param name="newInputSettingInfo">new setting info.</param>
        /// <returns>Status code.</returns>
        public PowerWallStatus EditInputSettingInfo(string originalInptuSettingName, InputSetting newInputSettingInfo)
        {
            // The setting is found by its original name, so a rename and an edit can happen in one
            // call.
            return SettingsServiceInterface.EditInputSettingInfo(originalInptuSettingName, newInputSettingInfo);
        }

        /// <summary>
        /// Add output setting info.
        /// </summary>
        /// <param name="outputSetting">output setting.</param>
        /// <returns>Status code.</returns>
        public PowerWallStatus AddOutputSetting(OutputSetting outputSetting)
        {
            return SettingsServiceInterface.AddOutputSetting(outputSetting);
        }

        /// <summary>
        /// delete output settings infos.
        /// </summary>
        /// <param name="outputSettingList">output setting list.</param>
        /// <returns>Status code.</returns>
        public PowerWallStatus DeleteOutputSettings(List<OutputSetting> outputSettingList)
        {
            return SettingsServiceInterface.DeleteOutputSettings(outputSettingList);
        }

        /// <summary>
        /// rename output setting.
        /// </summary>
        /// <param name="oldOutputSettingName">old output setting name.</param>
        /// <param name="newOutputSettingName">new output setting name.</param>
        /// <returns>Status code.</returns>
        public PowerWallStatus RenameOutputSetting(string oldOutputSettingName, string newOutputSettingName)
        {
            return SettingsServiceInterface.RenameOutputSetting(oldOutputSettingName, newOutputSettingName);
        }

        /// <summary>
        /// edit output setting info.
        /// </summary>
        /// <param name="originalInptuSettingName">original setting name.</param>
        /// <param name="newOutputSettingInfo">new setting info.</param>
        /// <returns>if operation was a success.</returns>
        public PowerWallStatus EditOutputSettingInfo(string originalInptuSettingName, OutputSetting newOutputSettingInfo)
        {
            // The setting is found by its original name, so a rename and an edit can happen in one
            // call. The status is returned unchanged.
            return SettingsServiceInterface.EditOutputSettingInfo(originalInptuSettingName, newOutputSettingInfo);
        }

        /// <summary>
        /// delete monitor info list.
        /// </summary>
        /// <param name="monitorIdList">monitor id list.</param>
        /// <returns>true if operation succeded.</returns>
        public bool DeleteMonitorInfoList(List<string> monitorIdList)
        {
            // Ids are passed through as given, so an empty list or duplicate ids are handled only
            // by SettingsServiceInterface.
            return SettingsServiceInterface.DeleteMonitorInfoList(monitorIdList);
        }

        /// <summary>
        /// rename monitor manufacturer.
        /// </summary>
        /// <param name="oldManufacturer">old manufacturer.</param>
        /// <param name="newManufacturer">new manufacturer.</param>
        /// <returns>true if operation succeded.</returns>
        public bool RenameMonitorManufacturer(string oldManufacturer, string newManufacturer)
        {
            return SettingsServiceInterface.RenameMonitorManufacturer(oldManufacturer, newManufacturer);
        }

        /// <summary>
        /// edit monitor info.
        /// </summary>
        /// <param name="monitorId">monitor id.</param>
        /// <param name="monitorInfo">monitor info.</param>
        /// <returns>true if operation succeded.</returns>
        public bool EditMonitorInfo(string monitorId, MonitorInfo monitorInfo)
        {
            return SettingsServiceInterface.EditMonitorInfo(monitorId, monitorInfo);
        }

        /// <summary>
        /// get monitor in design context.
        /// </summary>
        /// <param name="monitorId">monitor id.</param>
        /// <returns>InDesignContext List.</returns>
        public List<MonitorInDesignContext> GetMonitorInDesignContexts(string monitorId)
        {
            // This forwards to GetMonitorInDesignContextList, whose name differs from this
            // method's.
            return SettingsServiceInterface.GetMonitorInDesignContextList(monitorId);
        }

        /// <summary>
        /// Gets Input Settings.
        /// </summary>
        /// <returns>Input settings.</returns>
        public List<InputSetting> GetInputSettings()
        {
            return SettingsServiceInterface.GetInputSettings();
        }

        /// <summary>
        /// Edit Input Setting.
        /// </summary>
        /// <param name="setting">input setting.</param>
        /// <returns>true if operation succeded.</returns>
        public bool EditInputSetting(InputSetting setting)
        {
            return SettingsServiceInterface.EditInputSetting(setting);
        }

        /// <summary>
        /// Get Device Configs.
        /// </summary>
        /// <returns>List of DeviceConfig.</returns>
        private List<DeviceConfig> InternalGetDefaultDeviceConfigs()
        {
            // The constructor is the only caller, and exceptions thrown here propagate to its
            // catch block.
            return SettingsServiceInterface.GetDefaultDeviceConfigs();
        }

        /// <summary>
        /// Gets Sources Media.
        /// </summary>
        /// <returns>Sources media.</returns>
        public List<SourceMediaBase> GetSourcesMedia()
        {
            return SettingsServiceInterface.GetSourcesMedia();
        }
    }
}
