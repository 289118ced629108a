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
  /// The client's calls to the service's background media, device and network devices operations.
  /// A method that returns bool returns false when the service answers a failure; one that returns an object that its callers
  /// test for null (a device info, a device, a device configuration, a status) returns the answer's (null) object; the others throw.
  /// </summary>
  public static class DeviceServiceInterface
  {
    #region << fields >> .................................................................................

    private static readonly ILogger log = LogManager.GetLogger<App>();

    // UploadDevice's ErrorText is this text followed by the serial number of the device that failed
    private const string UPLOAD_ERROR_TEXT = "Unable to Apply configuration on device ";

    private static ServerEventsClient serverEventsClient;

    #endregion

    #region << background media >> .......................................................................

    /// <summary>
    /// Add a background media to the design
    /// </summary>
    public static void AddBackgroundMedia(string mediaName, SimpleRectangle mediaRect, SourceMediaBase sourceMedia)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Post<MyResponse<bool>>("AddBackgroundMedia/" + mediaName + ".json", new { sourceMedia.Name, sourceMedia.Path, mediaRect.Left, mediaRect.Top, mediaRect.Width, mediaRect.Height });

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Delete a background media
    /// </summary>
    public static void DeleteBackgroundMedia(string mediaName)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Delete<MyResponse<bool>>("DeleteBackgroundMedia/" + mediaName + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Select a background media
    /// </summary>
    public static void SelectBackgroundMedia(string mediaName)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SelectBackgroundMedia/" + mediaName + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Rename a background media
    /// </summary>
    public static void RenameBackgroundMedia(string oldName, string newName)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("RenameBackgroundMedia/" + oldName + "/" + newName + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Save a background media (matched on its name)
    /// </summary>
    public static void EditBackgroundMedia(BackgroundMedia backgroundMedia)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("EditBackgroundMedia.json", backgroundMedia);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Set the aspect ratio of a background media
    /// </summary>
    public static bool SetBackgroundMediaAspectRatio(string mediaName, AspectRatioInfo aspectRatioInfo)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetBackgroundMediaAspectRatioInfo/" + mediaName + ".json", aspectRatioInfo);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Set the source of a background media
    /// </summary>
    public static void SetBackgroundMediaSource(string mediaName, SourceMediaBase sourceMedia)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetBackgroundMediaSource/" + mediaName + ".json", sourceMedia);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Show or hide a background media
    /// </summary>
    public static void SetBackgroundMediaVisibility(string mediaName, bool isVisible)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetBackgroundMediaVisibility/" + mediaName + "/" + isVisible.ToJson() + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Set the rectangle of a background media
    /// </summary>
    public static bool SetBackgroundMediaRectangle(string mediaName, SimpleRectangle mediaRect)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetBackgroundMediaRectangle/" + mediaName + ".json", mediaRect);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Fit a background media to the monitors of its selected device configuration
    /// </summary>
    public static bool MaximizeBackgroundMediaSize(string mediaName)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("MaximizeBackgroundMediaSize/" + mediaName + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    #endregion

    #region << devices >> ................................................................................

    /// <summary>
    /// Add a device with every default device configuration to the selected background media
    /// </summary>
    public static string AddDevice(string deviceName)
    {
      return AddDevice(deviceName, null);
    }

    /// <summary>
    /// Add a device with the named default device configurations to the selected background media
    /// </summary>
    public static string AddDevice(string deviceName, List<string> selectedDeviceConfigs)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Post<MyResponse<string>>("AddDevice/" + deviceName + ".json", new { SelectedDeviceConfigsNames = selectedDeviceConfigs });

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Save a device
    /// </summary>
    public static void EditDevice(Device device)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("EditDevice.json", device);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Delete a device
    /// </summary>
    public static void DeleteDevice(string deviceId)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Delete<MyResponse<string>>("DeleteDevice/" + deviceId + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Select a device
    /// </summary>
    public static void SelectDevice(string deviceId)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("SelectDevice/" + deviceId + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Enable or disable an output of a device configuration
    /// </summary>
    public static bool SetSelectedOutputState(string deviceId, int deviceConfigId, int outputIndex, bool isEnabled)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetSelectedOutputState/" + deviceId + "/" + deviceConfigId + "/" + outputIndex + "/" + isEnabled.ToJson() + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Add a device configuration to a device
    /// </summary>
    public static void AddDeviceConfiguration(string deviceId)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<Device> result = RestServiceLink.Instance.client.Put<MyResponse<Device>>("AddDeviceConfiguration/" + deviceId + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Set the device configuration that the device applies
    /// </summary>
    public static void SetDeviceCurrentConfiguration(string deviceId, string deviceConfigId)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<Device> result = RestServiceLink.Instance.client.Put<MyResponse<Device>>("SetDeviceCurrentConfiguration/" + deviceId + "/" + deviceConfigId + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Delete a device configuration
    /// </summary>
    public static void DeleteDeviceConfiguration(string deviceId, string deviceConfigId)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<Device> result = RestServiceLink.Instance.client.Delete<MyResponse<Device>>("DeleteDeviceConfiguration/" + deviceId + "/" + deviceConfigId + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Select a device configuration
    /// </summary>
    public static void SelectDeviceConfiguration(string deviceId, string deviceConfigId)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<Device> result = RestServiceLink.Instance.client.Put<MyResponse<Device>>("SelectDeviceConfiguration/" + deviceId + "/" + deviceConfigId + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Upload the design's devices to the associated physical devices (design device Id -> serial number)
    /// </summary>
    public static bool UploadDevice(Dictionary<string, string> deviceAssociation, out string failedDeviceSerialNumber, DeviceOptionsToUploadFlag optionsToUpload)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      failedDeviceSerialNumber = string.Empty;
      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("UploadDevice.json", new { DeviceAssociation = deviceAssociation, OptionsToUpload = optionsToUpload });

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        failedDeviceSerialNumber = result.ErrorText.Replace(UPLOAD_ERROR_TEXT, string.Empty);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Read the configuration of a physical device into a device of the design
    /// </summary>
    public static Device DownloadDevice(string deviceId, string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<Device> result = RestServiceLink.Instance.client.Put<MyResponse<Device>>("DownloadDevice/" + deviceId + "/" + deviceSerialNumber + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.ResponseObject;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Set the bezel of an output of a physical device (live mode)
    /// </summary>
    public static bool LiveSetDeviceOutputBezel(int left, int top, int right, int bottom, string deviceConfigName, int outputIndex, int outputRotation, string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("LiveModeSetBezel/" + deviceSerialNumber + ".json", new { Left = left, Top = top, Right = right, Bottom = bottom, DeviceConfigName = deviceConfigName, OutputIndex = outputIndex, OutputRotation = outputRotation });

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Get the configuration that a physical device applies
    /// </summary>
    public static DeviceConfig GetCurrentDeviceConfiguration(string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<DeviceConfig> result = RestServiceLink.Instance.client.Get<MyResponse<DeviceConfig>>("GetCurrentDeviceConfiguration/" + deviceSerialNumber + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.ResponseObject;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Get a device configuration of a physical device
    /// </summary>
    public static DeviceConfig GetPhysicalDeviceConfiguration(string deviceId, string deviceSerialNumber, string deviceConfigurationName, List<bool> wasOutputUnlinkedList)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<DeviceConfig> result = RestServiceLink.Instance.client.Get<MyResponse<DeviceConfig>>("GetPhysicalDeviceConfiguration/" + deviceId + "/" + deviceSerialNumber + ".json?DeviceConfigurationName="
                                                  + Uri.EscapeDataString(deviceConfigurationName) + "&WasOutputUnlinkedList=" + Uri.EscapeDataString(wasOutputUnlinkedList.ToJson()));

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.ResponseObject;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Apply a device configuration to a physical device
    /// </summary>
    public static bool SetPhysicalDeviceConfiguration(string deviceSerialNumber, DeviceConfig deviceConfig, Dictionary<string, string> deviceAssociation)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetPhysicalDeviceConfiguration/" + deviceSerialNumber + ".json?DeviceConfigurationName=" + Uri.EscapeDataString(deviceConfig.Name)
                                                  + "&DeviceAssociation=" + Uri.EscapeDataString(deviceAssociation.ToJsv()), deviceConfig);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Set the network configuration of a device
    /// </summary>
    public static bool SetDeviceNetworkConfig(string deviceId, NetworkConfig networkConfig)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetDeviceNetworkConfig/" + deviceId + ".json", networkConfig);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Save a monitor configuration (matched on its Id)
    /// </summary>
    public static bool SetMonitorConfig(MonitorConfig monitorConfig)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetMonitorConfig.json", monitorConfig);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Set the position of a monitor on the wall
    /// </summary>
    public static bool SetMonitorPositionInMm(string deviceId, int deviceConfigId, int outputId, double leftInMm, double topInMm)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetMonitorPositionInMm/" + deviceId + "/" + deviceConfigId + "/" + outputId + ".json", new { LeftInMm = leftInMm, TopInMm = topInMm });

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Set the source rectangle of an output
    /// </summary>
    public static bool SetOutputRectangle(string deviceId, int deviceConfigId, int outputId, SimpleRectangle newSourceRectangle)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetOutputRectangle/" + deviceId + "/" + deviceConfigId + "/" + outputId + ".json", newSourceRectangle);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Set the source rectangles of several outputs (device Id, device configuration Id, output Id, rectangle)
    /// </summary>
    public static bool SetListOfOutputRectangle(List<Tuple<string, int, int, SimpleRectangle>> settingInformationList)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetListOfOutputRectangle.json", settingInformationList);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Set the monitor arrangement of a device configuration
    /// </summary>
    public static bool SetMonitorArrangement(string deviceId, int deviceConfigId, OutputLayout monitorArrangement)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetMonitorArrangement/" + deviceId + "/" + deviceConfigId + "/" + monitorArrangement + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    #endregion

    #region << network devices >> ........................................................................

    /// <summary>
    /// Listen to the service's events; each message goes to the callback
    /// </summary>
    /// <param name="callBack"></param>
    public static void StartListeningToServerEvents(Action<string> callBack)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      StopListeningToServerEvents();
      serverEventsClient = new ServerEventsClient(Constants.SERVICE_BASE_URL, callBack);
      serverEventsClient.Start();

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Stop listening to the service's events
    /// </summary>
    public static void StopListeningToServerEvents()
    {
      if (serverEventsClient != null)
      {
        serverEventsClient.Stop();
        serverEventsClient = null;
      }
    }

    /// <summary>
    /// Get the devices found on the network
    /// </summary>
    public static NetworkDevices GetNetworkDevices()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<NetworkDevices> result = RestServiceLink.Instance.client.Get<MyResponse<NetworkDevices>>("GetNetworkDevices.json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Refresh the devices found on the network (isAsync: the service answers at once)
    /// </summary>
    public static void RefreshDevices(bool isAsync)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Get<MyResponse<string>>("RefreshNetworkDevices/" + isAsync.ToJson() + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Start the discovery of devices on the network
    /// </summary>
    public static void StartNetworkDevicesDiscovery()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Get<MyResponse<string>>("StartNetworkDevicesDiscovery.json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Stop the discovery of devices on the network
    /// </summary>
    public static void StopNetworkDevicesDiscovery()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Get<MyResponse<string>>("StopNetworkDevicesDiscovery.json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Look for a device at an IP address (null: none found)
    /// </summary>
    public static DeviceInfo SearchNetworkDeviceByIpAddress(string ipAddress)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<DeviceInfo> result = RestServiceLink.Instance.client.Get<MyResponse<DeviceInfo>>("SearchNetworkDeviceByIpAddress/" + ipAddress + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.ResponseObject;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Start locating a physical device
    /// </summary>
    public static bool StartLocateDevice(string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("StartLocateDevice/" + deviceSerialNumber + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Stop locating a physical device
    /// </summary>
    public static bool StopLocateDevice(string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Delete<MyResponse<string>>("StopLocateDevice/" + deviceSerialNumber + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Lock the buttons of a physical device
    /// </summary>
    public static bool LockDeviceButtons(string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("LockDeviceButtons/" + deviceSerialNumber + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Unlock the buttons of a physical device
    /// </summary>
    public static bool UnlockDeviceButtons(string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Delete<MyResponse<string>>("UnlockDeviceButtons/" + deviceSerialNumber + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Get the locate status of a physical device (null: not supported)
    /// </summary>
    public static bool? GetDeviceLocateStatus(string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool?> result = RestServiceLink.Instance.client.Get<MyResponse<bool?>>("GetDeviceLocateStatus/" + deviceSerialNumber + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.ResponseObject;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Get the buttons lock status of a physical device (null: not supported)
    /// </summary>
    public static bool? GetDeviceButtonsLockStatus(string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<bool?> result = RestServiceLink.Instance.client.Get<MyResponse<bool?>>("GetDeviceButtonsLockStatus/" + deviceSerialNumber + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.ResponseObject;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Set the input source of a physical device
    /// </summary>
    public static bool SetDeviceCurrentInputSource(string deviceSerialNumber, InputSourceItem source)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("SetDeviceCurrentInputSource/" + deviceSerialNumber + ".json", source);

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Show the display information on a physical device
    /// </summary>
    public static bool DeviceShowDisplayInfo(string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("DeviceShowDisplayInfo/" + deviceSerialNumber + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Hide the display information on a physical device
    /// </summary>
    public static bool DeviceHideDisplayInfo(string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("DeviceHideDisplayInfo/" + deviceSerialNumber + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return false;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return true;
    }

    /// <summary>
    /// Get the information of a physical device (null: unreachable)
    /// </summary>
    public static DeviceInfo GetDeviceInfo(string deviceSerialNumber)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<DeviceInfo> result = RestServiceLink.Instance.client.Get<MyResponse<DeviceInfo>>("GetDeviceInfo/" + deviceSerialNumber + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        return result.ResponseObject;
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    #endregion
  }
}
