#region <<< USING >>>

using System;
using System.Collections.Generic;
using SelraVio;
using ServiceStack;

#endregion

namespace RaldaZa.Model.DataLink
{
  /// <summary>
  /// The client's calls to the service's settings operations (monitor database, input and output settings, defaults).
  /// A method that returns bool returns false and one that returns a PowerWallStatus returns the answer's status when the service
  /// answers a failure; the others throw.
  /// </summary>
  public static class SettingsServiceInterface
  {
    #region << methods >> ................................................................................

    /// <summary>
    /// Get the default monitor of new devices
    /// </summary>
    public static MonitorInfo GetDefaultMonitorInfo()
    {
      // Call throws with the answer's error text when the service reports a failure.
      return RestServiceLink.Call(client => client.Get<MyResponse<MonitorInfo>>("GetDefaultMonitorInfo.json"));
    }

    /// <summary>
    /// Set the default monitor of new devices
    /// </summary>
    public static void SetDefaultMonitorInfo(MonitorInfo monitorInfo)
    {
      RestServiceLink.Call(client => client.Put<MyResponse<bool>>("SetDefaultMonitorInfo.json", monitorInfo));
    }

    /// <summary>
    /// Get the output detail timings
    /// </summary>
    public static List<OutputSetting> GetOutputDetailTimings()
    {
      return RestServiceLink.Call(client => client.Get<MyResponse<List<OutputSetting>>>("GetOutputDetailTimings.json"));
    }

    /// <summary>
    /// Get the names of the output detail timings
    /// </summary>
    public static List<string> GetOutputDetailTimingsNames()
    {
      return RestServiceLink.Call(client => client.Get<MyResponse<List<string>>>("GetOutputDetailTimingsNames.json"));
    }

    /// <summary>
    /// Get the names of the valid output detail timings (the service's list holds only valid ones)
    /// </summary>
    public static List<string> GetValidOutputDetailTimingsNames()
    {
      // Makes the same single service call as GetOutputDetailTimingsNames; no filtering is done
      // here.
      return GetOutputDetailTimingsNames();
    }

    /// <summary>
    /// Get the monitor database
    /// </summary>
    public static List<MonitorInfo> GetMonitorDB()
    {
      return RestServiceLink.Call(client => client.Get<MyResponse<List<MonitorInfo>>>("GetMonitorDB.json"));
    }

    /// <summary>
    /// Add a monitor to the monitor database
    /// </summary>
    public static bool AddMonitorInfo(MonitorInfo monitorInfo)
    {
      // The answer is typed as a monitor list, but only IsSuccess is read.
      return RestServiceLink.Send(client => client.Post<MyResponse<List<MonitorInfo>>>("AddMonitorInfo.json", monitorInfo)).IsSuccess;
    }

    /// <summary>
    /// Add an input setting
    /// </summary>
    public static PowerWallStatus AddInputSetting(InputSetting inputSetting)
    {
      // The answer's status is returned for success and failure alike; the bool payload is never
      // read.
      return RestServiceLink.Send(client => client.Post<MyResponse<bool>>("AddInputSetting.json", inputSetting)).PWStatus;
    }

    /// <summary>
    /// Delete input settings
    /// </summary>
    public static PowerWallStatus DeleteInputSettings(List<InputSetting> inputSettingList)
    {
      // The whole list goes in one POST body to the singular "DeleteInputSetting" operation.
      return RestServiceLink.Send(client => client.Post<MyResponse<bool>>("DeleteInputSetting.json", inputSettingList)).PWStatus;
    }

    /// <summary>
    /// Rename an input setting
    /// </summary>
    public static PowerWallStatus RenameInputSetting(string oldInputSettingName, string newInputSettingName)
    {
      // The anonymous object's property names become the JSON field names the service reads.
      // Renaming them changes the request.
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("RenameInputSetting.json", new { OldInputSettingName = oldInputSettingName, NewInputSettingName = newInputSettingName })).PWStatus;
    }

    /// <summary>
    /// Edit an input setting (found by its original name)
    /// </summary>
    public static PowerWallStatus EditInputSettingInfo(string originalInputSettingName, InputSetting inputSetting)
    {
      // The original name goes in the escaped query string, so spaces, '&' or '?' in it reach the
      // service intact. The body carries the new values.
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("EditInputSettingInfo.json?OriginalInputSettingName=" + Uri.EscapeDataString(originalInputSettingName), inputSetting)).PWStatus;
    }

    /// <summary>
    /// Add an output setting
    /// </summary>
    public static PowerWallStatus AddOutputSetting(OutputSetting outputSetting)
    {
      return RestServiceLink.Send(client => client.Post<MyResponse<bool>>("AddOutputSetting.json", outputSetting)).PWStatus;
    }

    /// <summary>
    /// Delete output settings
    /// </summary>
    public static PowerWallStatus DeleteOutputSettings(List<OutputSetting> outputSettingList)
    {
      return RestServiceLink.Send(client => client.Post<MyResponse<bool>>("DeleteOutputSetting.json", outputSettingList)).PWStatus;
    }

    /// <summary>
    /// Rename an output setting
    /// </summary>
    public static PowerWallStatus RenameOutputSetting(string oldOutputSettingName, string newOutputSettingName)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("RenameOutputSetting.json", new { OldOutputSettingName = oldOutputSettingName, NewOutputSettingName = newOutputSettingName })).PWStatus;
    }

    /// <summary>
    /// Edit an output setting (found by its original name)
    /// </summary>
    public static PowerWallStatus EditOutputSettingInfo(string originalOutputSettingName, OutputSetting outputSetting)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("EditOutputSettingInfo.json?OriginalOutputSettingName=" + Uri.EscapeDataString(originalOutputSettingName), outputSetting)).PWStatus;
    }

    /// <summary>
    /// Delete monitors from the monitor database
    /// </summary>
    public static bool DeleteMonitorInfoList(List<string> monitorIdList)
    {
      // The id list travels in the URL as escaped JSON. Example: ["a","b"] becomes
      // %5B%22a%22%2C%22b%22%5D.
      return RestServiceLink.Send(client => client.Delete<MyResponse<List<MonitorInfo>>>("DeleteMonitorInfoList.json?MonitorIdList=" + Uri.EscapeDataString(monitorIdList.ToJson()))).IsSuccess;
    }

    /// <summary>
    /// Rename a monitor manufacturer
    /// </summary>
    public static bool RenameMonitorManufacturer(string oldManufacturer, string newManufacturer)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("RenameMonitorManufacturer.json", new { OldMonitorManufacturer = oldManufacturer, NewMonitorManufacturer = newManufacturer })).IsSuccess;
    }

    /// <summary>
    /// Edit a monitor of the monitor database (found by its id)
    /// </summary>
    public static bool EditMonitorInfo(string monitorId, MonitorInfo monitorInfo)
    {
      // The id is escaped into the query. A null id makes Uri.EscapeDataString throw before any
      // request is sent.
      return RestServiceLink.Send(client => client.Put<MyResponse<List<MonitorInfo>>>("EditMonitorInfo.json?MonitorId=" + Uri.EscapeDataString(monitorId), monitorInfo)).IsSuccess;
    }

    /// <summary>
    /// Get where a monitor is used in the designs
    /// </summary>
    public static List<MonitorInDesignContext> GetMonitorInDesignContextList(string monitorId)
    {
      return RestServiceLink.Call(client => client.Get<MyResponse<List<MonitorInDesignContext>>>("GetMonitorInDesignContextList.json?MonitorId=" + Uri.EscapeDataString(monitorId)));
    }

    /// <summary>
    /// Get the input settings
    /// </summary>
    public static List<InputSetting> GetInputSettings()
    {
      return RestServiceLink.Call(client => client.Get<MyResponse<List<InputSetting>>>("GetInputSettings.json"));
    }

    /// <summary>
    /// Save an input setting
    /// </summary>
    public static bool EditInputSetting(InputSetting inputSetting)
    {
      // A different operation from EditInputSettingInfo. The string answer is ignored and only
      // IsSuccess is returned.
      return RestServiceLink.Send(client => client.Put<MyResponse<string>>("EditInputSetting.json", inputSetting)).IsSuccess;
    }

    /// <summary>
    /// Get the default device configurations
    /// </summary>
    public static List<DeviceConfig> GetDefaultDeviceConfigs()
    {
      return RestServiceLink.Call(client => client.Get<MyResponse<List<DeviceConfig>>>("GetDefaultDeviceConfigurations.json"));
    }

    /// <summary>
    /// Get the sources media
    /// </summary>
    public static List<SourceMediaBase> GetSourcesMedia()
    {
      return RestServiceLink.Call(client => client.Get<MyResponse<List<SourceMediaBase>>>("GetSourcesMedia.json"));
    }

    #endregion
  }
}
