#region <<< USING >>>

using System;
using System.Collections.Generic;
using System.Reflection;
using QH2GOLogger;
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
    #region << fields >> .................................................................................

    private static readonly ILogger log = LogManager.GetLogger<App>();

    #endregion

    #region << methods >> ................................................................................

    /// <summary>
    /// Get the default monitor of new devices
    /// </summary>
    public static MonitorInfo GetDefaultMonitorInfo()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<MonitorInfo> result = RestServiceLink.Instance.client.Get<MyResponse<MonitorInfo>>("GetDefaultMonitorInfo.json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Set the default monitor of new devices
    /// </summary>
    public static void SetDefaultMonitorInfo(MonitorInfo monitorInfo)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetDefaultMonitorInfo.json", monitorInfo);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Get the output detail timings
    /// </summary>
    public static List<OutputSetting> GetOutputDetailTimings()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<List<OutputSetting>> result = RestServiceLink.Instance.client.Get<MyResponse<List<OutputSetting>>>("GetOutputDetailTimings.json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Get the names of the output detail timings
    /// </summary>
    public static List<string> GetOutputDetailTimingsNames()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<List<string>> result = RestServiceLink.Instance.client.Get<MyResponse<List<string>>>("GetOutputDetailTimingsNames.json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Get the names of the valid output detail timings (the service's list holds only valid ones)
    /// </summary>
    public static List<string> GetValidOutputDetailTimingsNames()
    {
      return GetOutputDetailTimingsNames();
    }

    /// <summary>
    /// Get the monitor database
    /// </summary>
    public static List<MonitorInfo> GetMonitorDB()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<List<MonitorInfo>> result = RestServiceLink.Instance.client.Get<MyResponse<List<MonitorInfo>>>("GetMonitorDB.json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Add a monitor to the monitor database
    /// </summary>
    public static bool AddMonitorInfo(MonitorInfo monitorInfo)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<List<MonitorInfo>> result = RestServiceLink.Instance.client.Post<MyResponse<List<MonitorInfo>>>("AddMonitorInfo.json", monitorInfo);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Add an input setting
    /// </summary>
    public static PowerWallStatus AddInputSetting(InputSetting inputSetting)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Post<MyResponse<bool>>("AddInputSetting.json", inputSetting);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.PWStatus;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.PWStatus;
    }

    /// <summary>
    /// Delete input settings
    /// </summary>
    public static PowerWallStatus DeleteInputSettings(List<InputSetting> inputSettingList)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Post<MyResponse<bool>>("DeleteInputSetting.json", inputSettingList);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.PWStatus;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.PWStatus;
    }

    /// <summary>
    /// Rename an input setting
    /// </summary>
    public static PowerWallStatus RenameInputSetting(string oldInputSettingName, string newInputSettingName)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("RenameInputSetting.json", new { OldInputSettingName = oldInputSettingName, NewInputSettingName = newInputSettingName });

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.PWStatus;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.PWStatus;
    }

    /// <summary>
    /// Edit an input setting (found by its original name)
    /// </summary>
    public static PowerWallStatus EditInputSettingInfo(string originalInputSettingName, InputSetting inputSetting)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("EditInputSettingInfo.json?OriginalInputSettingName=" + Uri.EscapeDataString(originalInputSettingName), inputSetting);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.PWStatus;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.PWStatus;
    }

    /// <summary>
    /// Add an output setting
    /// </summary>
    public static PowerWallStatus AddOutputSetting(OutputSetting outputSetting)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Post<MyResponse<bool>>("AddOutputSetting.json", outputSetting);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.PWStatus;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.PWStatus;
    }

    /// <summary>
    /// Delete output settings
    /// </summary>
    public static PowerWallStatus DeleteOutputSettings(List<OutputSetting> outputSettingList)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Post<MyResponse<bool>>("DeleteOutputSetting.json", outputSettingList);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.PWStatus;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.PWStatus;
    }

    /// <summary>
    /// Rename an output setting
    /// </summary>
    public static PowerWallStatus RenameOutputSetting(string oldOutputSettingName, string newOutputSettingName)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("RenameOutputSetting.json", new { OldOutputSettingName = oldOutputSettingName, NewOutputSettingName = newOutputSettingName });

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.PWStatus;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.PWStatus;
    }

    /// <summary>
    /// Edit an output setting (found by its original name)
    /// </summary>
    public static PowerWallStatus EditOutputSettingInfo(string originalOutputSettingName, OutputSetting outputSetting)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("EditOutputSettingInfo.json?OriginalOutputSettingName=" + Uri.EscapeDataString(originalOutputSettingName), outputSetting);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.PWStatus;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.PWStatus;
    }

    /// <summary>
    /// Delete monitors from the monitor database
    /// </summary>
    public static bool DeleteMonitorInfoList(List<string> monitorIdList)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<List<MonitorInfo>> result = RestServiceLink.Instance.client.Delete<MyResponse<List<MonitorInfo>>>("DeleteMonitorInfoList.json?MonitorIdList=" + Uri.EscapeDataString(monitorIdList.ToJson()));

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Rename a monitor manufacturer
    /// </summary>
    public static bool RenameMonitorManufacturer(string oldManufacturer, string newManufacturer)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("RenameMonitorManufacturer.json", new { OldMonitorManufacturer = oldManufacturer, NewMonitorManufacturer = newManufacturer });

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Edit a monitor of the monitor database (found by its id)
    /// </summary>
    public static bool EditMonitorInfo(string monitorId, MonitorInfo monitorInfo)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<List<MonitorInfo>> result = RestServiceLink.Instance.client.Put<MyResponse<List<MonitorInfo>>>("EditMonitorInfo.json?MonitorId=" + Uri.EscapeDataString(monitorId), monitorInfo);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Get where a monitor is used in the designs
    /// </summary>
    public static List<MonitorInDesignContext> GetMonitorInDesignContextList(string monitorId)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<List<MonitorInDesignContext>> result = RestServiceLink.Instance.client.Get<MyResponse<List<MonitorInDesignContext>>>("GetMonitorInDesignContextList.json?MonitorId=" + Uri.EscapeDataString(monitorId));

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Get the input settings
    /// </summary>
    public static List<InputSetting> GetInputSettings()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<List<InputSetting>> result = RestServiceLink.Instance.client.Get<MyResponse<List<InputSetting>>>("GetInputSettings.json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Save an input setting
    /// </summary>
    public static bool EditInputSetting(InputSetting inputSetting)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("EditInputSetting.json", inputSetting);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Get the default device configurations
    /// </summary>
    public static List<DeviceConfig> GetDefaultDeviceConfigs()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<List<DeviceConfig>> result = RestServiceLink.Instance.client.Get<MyResponse<List<DeviceConfig>>>("GetDefaultDeviceConfigurations.json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Get the sources media
    /// </summary>
    public static List<SourceMediaBase> GetSourcesMedia()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<List<SourceMediaBase>> result = RestServiceLink.Instance.client.Get<MyResponse<List<SourceMediaBase>>>("GetSourcesMedia.json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    #endregion
  }
}
