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

    /// <summary>
    /// Only one events client exists at a time; StartListeningToServerEvents replaces it.
    /// </summary>
    private static ServerEventsClient serverEventsClient;

    #endregion

    #region << background media >> .......................................................................

    /// <summary>
    /// Add a background media to the design
    /// </summary>
    public static void AddBackgroundMedia(string mediaName, SimpleRectangle mediaRect, SourceMediaBase sourceMedia)
    {
      // The source's name and path and the rectangle's position and size go as one JSON body.
      // sourceMedia and mediaRect must not be null.
      RestServiceLink.Call(client => client.Post<MyResponse<bool>>("AddBackgroundMedia/" + mediaName + ".json", new { sourceMedia.Name, sourceMedia.Path, mediaRect.Left, mediaRect.Top, mediaRect.Width, mediaRect.Height }));
    }

    /// <summary>
    /// Delete a background media
    /// </summary>
    public static void DeleteBackgroundMedia(string mediaName)
    {
      RestServiceLink.Call(client => client.Delete<MyResponse<bool>>("DeleteBackgroundMedia/" + mediaName + ".json"));
    }

    /// <summary>
    /// Select a background media
    /// </summary>
    public static void SelectBackgroundMedia(string mediaName)
    {
      RestServiceLink.Call(client => client.Put<MyResponse<bool>>("SelectBackgroundMedia/" + mediaName + ".json", new object()));
    }

    /// <summary>
    /// Rename a background media
    /// </summary>
    public static void RenameBackgroundMedia(string oldName, string newName)
    {
      RestServiceLink.Call(client => client.Put<MyResponse<bool>>("RenameBackgroundMedia/" + oldName + "/" + newName + ".json", new object()));
    }

    /// <summary>
    /// Save a background media (matched on its name)
    /// </summary>
    public static void EditBackgroundMedia(BackgroundMedia backgroundMedia)
    {
      RestServiceLink.Call(client => client.Put<MyResponse<bool>>("EditBackgroundMedia.json", backgroundMedia));
    }

    /// <summary>
    /// Set the aspect ratio of a background media
    /// </summary>
    public static bool SetBackgroundMediaAspectRatio(string mediaName, AspectRatioInfo aspectRatioInfo)
    {
      // Send returns the response instead of throwing, so a failure answer becomes false here.
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("SetBackgroundMediaAspectRatioInfo/" + mediaName + ".json", aspectRatioInfo)).IsSuccess;
    }

    /// <summary>
    /// Set the source of a background media
    /// </summary>
    public static void SetBackgroundMediaSource(string mediaName, SourceMediaBase sourceMedia)
    {
      RestServiceLink.Call(client => client.Put<MyResponse<bool>>("SetBackgroundMediaSource/" + mediaName + ".json", sourceMedia));
    }

    /// <summary>
    /// Show or hide a background media
    /// </summary>
    public static void SetBackgroundMediaVisibility(string mediaName, bool isVisible)
    {
      // ToJson writes the flag as true or false in the path.
      RestServiceLink.Call(client => client.Put<MyResponse<bool>>("SetBackgroundMediaVisibility/" + mediaName + "/" + isVisible.ToJson() + ".json", new object()));
    }

    /// <summary>
    /// Set the rectangle of a background media
    /// </summary>
    public static bool SetBackgroundMediaRectangle(string mediaName, SimpleRectangle mediaRect)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("SetBackgroundMediaRectangle/" + mediaName + ".json", mediaRect)).IsSuccess;
    }

    /// <summary>
    /// Fit a background media to the monitors of its selected device configuration
    /// </summary>
    public static bool MaximizeBackgroundMediaSize(string mediaName)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("MaximizeBackgroundMediaSize/" + mediaName + ".json", new object())).IsSuccess;
    }

    #endregion

    #region << devices >> ................................................................................

    /// <summary>
    /// Add a device with every default device configuration to the selected background media
    /// </summary>
    public static string AddDevice(string deviceName)
    {
      // A null list means every default device configuration.
      return AddDevice(deviceName, null);
    }

    /// <summary>
    /// Add a device with the named default device configurations to the selected background media
    /// </summary>
    public static string AddDevice(string deviceName, List<string> selectedDeviceConfigs)
    {
      // Returns the service's string answer; a failure throws inside Call.
      return RestServiceLink.Call(client => client.Post<MyResponse<string>>("AddDevice/" + deviceName + ".json", new { SelectedDeviceConfigsNames = selectedDeviceConfigs }));
    }

    /// <summary>
    /// Save a device
    /// </summary>
    public static void EditDevice(Device device)
    {
      RestServiceLink.Call(client => client.Put<MyResponse<string>>("EditDevice.json", device));
    }

    /// <summary>
    /// Delete a device
    /// </summary>
    public static void DeleteDevice(string deviceId)
    {
      RestServiceLink.Call(client => client.Delete<MyResponse<string>>("DeleteDevice/" + deviceId + ".json"));
    }

    /// <summary>
    /// Select a device
    /// </summary>
    public static void SelectDevice(string deviceId)
    {
      RestServiceLink.Call(client => client.Put<MyResponse<string>>("SelectDevice/" + deviceId + ".json", new object()));
    }

    /// <summary>
    /// Enable or disable an output of a device configuration
    /// </summary>
    public static bool SetSelectedOutputState(string deviceId, int deviceConfigId, int outputIndex, bool isEnabled)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("SetSelectedOutputState/" + deviceId + "/" + deviceConfigId + "/" + outputIndex + "/" + isEnabled.ToJson() + ".json", new object())).IsSuccess;
    }

    /// <summary>
    /// Add a device configuration to a device
    /// </summary>
    public static void AddDeviceConfiguration(string deviceId)
    {
      // The Device in the answer is not used; only success matters.
      RestServiceLink.Call(client => client.Put<MyResponse<Device>>("AddDeviceConfiguration/" + deviceId + ".json", new object()));
    }

    /// <summary>
    /// Set the device configuration that the device applies
    /// </summary>
    public static void SetDeviceCurrentConfiguration(string deviceId, string deviceConfigId)
    {
      RestServiceLink.Call(client => client.Put<MyResponse<Device>>("SetDeviceCurrentConfiguration/" + deviceId + "/" + deviceConfigId + ".json", new object()));
    }

    /// <summary>
    /// Delete a device configuration
    /// </summary>
    public static void DeleteDeviceConfiguration(string deviceId, string deviceConfigId)
    {
      RestServiceLink.Call(client => client.Delete<MyResponse<Device>>("DeleteDeviceConfiguration/" + deviceId + "/" + deviceConfigId + ".json"));
    }

    /// <summary>
    /// Select a device configuration
    /// </summary>
    public static void SelectDeviceConfiguration(string deviceId, string deviceConfigId)
    {
      RestServiceLink.Call(client => client.Put<MyResponse<Device>>("SelectDeviceConfiguration/" + deviceId + "/" + deviceConfigId + ".json", new object()));
    }

    /// <summary>
    /// Upload the design's devices to the associated physical devices (design device Id -> serial number)
    /// </summary>
    public static bool UploadDevice(Dictionary<string, string> deviceAssociation, out string failedDeviceSerialNumber, DeviceOptionsToUploadFlag optionsToUpload)
    {
      // Set before the request so it is empty whenever the upload succeeds.
      failedDeviceSerialNumber = string.Empty;
      MyResponse<string> result = RestServiceLink.Send(client => client.Put<MyResponse<string>>("UploadDevice.json", new { DeviceAssociation = deviceAssociation, OptionsToUpload = optionsToUpload }));

      if (!result.IsSuccess)
      {
        // Strips the fixed prefix to keep the serial number, e.g. "Unable to Apply configuration
        // on device SN42" gives "SN42". Error text in any other form is kept whole.
        failedDeviceSerialNumber = result.ErrorText.Replace(UPLOAD_ERROR_TEXT, string.Empty);
      }

      return result.IsSuccess;
    }

    /// <summary>
    /// Read the configuration of a physical device into a device of the design
    /// </summary>
    public static Device DownloadDevice(string deviceId, string deviceSerialNumber)
    {
      // Null when the service answers a failure; callers must test for it.
      return RestServiceLink.Send(client => client.Put<MyResponse<Device>>("DownloadDevice/" + deviceId + "/" + deviceSerialNumber + ".json", new object())).ResponseObject;
    }

    /// <summary>
    /// Set the bezel of an output of a physical device (live mode)
    /// </summary>
    public static bool LiveSetDeviceOutputBezel(int left, int top, int right, int bottom, string deviceConfigName, int outputIndex, int outputRotation, string deviceSerialNumber)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<string>>("LiveModeSetBezel/" + deviceSerialNumber + ".json", new { Left = left, Top = top, Right = right, Bottom = bottom, DeviceConfigName = deviceConfigName, OutputIndex = outputIndex, OutputRotation = outputRotation })).IsSuccess;
    }

    /// <summary>
    /// Get the configuration that a physical device applies
    /// </summary>
    public static DeviceConfig GetCurrentDeviceConfiguration(string deviceSerialNumber)
    {
      return RestServiceLink.Send(client => client.Get<MyResponse<DeviceConfig>>("GetCurrentDeviceConfiguration/" + deviceSerialNumber + ".json")).ResponseObject;
    }

    /// <summary>
    /// Get a device configuration of a physical device
    /// </summary>
    public static DeviceConfig GetPhysicalDeviceConfiguration(string deviceId, string deviceSerialNumber, string deviceConfigurationName, List<bool> wasOutputUnlinkedList)
    {
      // Only the query values are escaped; the id and serial number go into the path as they are.
      // The list is sent as JSON text, e.g. [true,false].
      return RestServiceLink.Send(client => client.Get<MyResponse<DeviceConfig>>("GetPhysicalDeviceConfiguration/" + deviceId + "/" + deviceSerialNumber + ".json?DeviceConfigurationName="
        + Uri.EscapeDataString(deviceConfigurationName) + "&WasOutputUnlinkedList=" + Uri.EscapeDataString(wasOutputUnlinkedList.ToJson()))).ResponseObject;
    }

    /// <summary>
    /// Apply a device configuration to a physical device
    /// </summary>
    public static bool SetPhysicalDeviceConfiguration(string deviceSerialNumber, DeviceConfig deviceConfig, Dictionary<string, string> deviceAssociation)
    {
      // The association is sent in ServiceStack's JSV format, not JSON, so the service must read
      // it the same way. deviceConfig.Name must not be null, or Uri.EscapeDataString throws
      // ArgumentNullException.
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("SetPhysicalDeviceConfiguration/" + deviceSerialNumber + ".json?DeviceConfigurationName=" + Uri.EscapeDataString(deviceConfig.Name)
        + "&DeviceAssociation=" + Uri.EscapeDataString(deviceAssociation.ToJsv()), deviceConfig)).IsSuccess;
    }

    /// <summary>
    /// Set the network configuration of a device
    /// </summary>
    public static bool SetDeviceNetworkConfig(string deviceId, NetworkConfig networkConfig)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("SetDeviceNetworkConfig/" + deviceId + ".json", networkConfig)).IsSuccess;
    }

    /// <summary>
    /// Save a monitor configuration (matched on its Id)
    /// </summary>
    public static bool SetMonitorConfig(MonitorConfig monitorConfig)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("SetMonitorConfig.json", monitorConfig)).IsSuccess;
    }

    /// <summary>
    /// Set the position of a monitor on the wall
    /// </summary>
    public static bool SetMonitorPositionInMm(string deviceId, int deviceConfigId, int outputId, double leftInMm, double topInMm)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("SetMonitorPositionInMm/" + deviceId + "/" + deviceConfigId + "/" + outputId + ".json", new { LeftInMm = leftInMm, TopInMm = topInMm })).IsSuccess;
    }

    /// <summary>
    /// Set the source rectangle of an output
    /// </summary>
    public static bool SetOutputRectangle(string deviceId, int deviceConfigId, int outputId, SimpleRectangle newSourceRectangle)
    {
      // The rectangle is the request body; the ids locate the output in the path.
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("SetOutputRectangle/" + deviceId + "/" + deviceConfigId + "/" + outputId + ".json", newSourceRectangle)).IsSuccess;
    }

    /// <summary>
    /// Set the source rectangles of several outputs (device Id, device configuration Id, output Id, rectangle)
    /// </summary>
    public static bool SetListOfOutputRectangle(List<Tuple<string, int, int, SimpleRectangle>> settingInformationList)
    {
      // Each tuple is serialized with its Item1 to Item4 properties, in the order device Id,
      // configuration Id, output Id, rectangle.
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("SetListOfOutputRectangle.json", settingInformationList)).IsSuccess;
    }

    /// <summary>
    /// Set the monitor arrangement of a device configuration
    /// </summary>
    public static bool SetMonitorArrangement(string deviceId, int deviceConfigId, OutputLayout monitorArrangement)
    {
      // The arrangement goes into the path as its enum name.
      return RestServiceLink.Send(client => client.Put<MyResponse<bool>>("SetMonitorArrangement/" + deviceId + "/" + deviceConfigId + "/" + monitorArrangement + ".json", new object())).IsSuccess;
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

      // Stops any earlier client first, so only one runs and an old callback no longer receives
      // messages.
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
        // Cleared so a second Stop does nothing.
        serverEventsClient = null;
      }
    }

    /// <summary>
    /// Get the devices found on the network
    /// </summary>
    public static NetworkDevices GetNetworkDevices()
    {
      return RestServiceLink.Call(client => client.Get<MyResponse<NetworkDevices>>("GetNetworkDevices.json"));
    }

    /// <summary>
    /// Refresh the devices found on the network (isAsync: the service answers at once)
    /// </summary>
    public static void RefreshDevices(bool isAsync)
    {
      // With isAsync true the service answers before the refresh ends, so the device list may
      // still change afterwards.
      RestServiceLink.Call(client => client.Get<MyResponse<string>>("RefreshNetworkDevices/" + isAsync.ToJson() + ".json"));
    }

    /// <summary>
    /// Start the discovery of devices on the network
    /// </summary>
    public static void StartNetworkDevicesDiscovery()
    {
      RestServiceLink.Call(client => client.Get<MyResponse<string>>("StartNetworkDevicesDiscovery.json"));
    }

    /// <summary>
    /// Stop the discovery of devices on the network
    /// </summary>
    public static void StopNetworkDevicesDiscovery()
    {
      RestServiceLink.Call(client => client.Get<MyResponse<string>>("StopNetworkDevicesDiscovery.json"));
    }

    /// <summary>
    /// Look for a device at an IP address (null: none found)
    /// </summary>
    public static DeviceInfo SearchNetworkDeviceByIpAddress(string ipAddress)
    {
      // Null when no device answers at that address.
      return RestServiceLink.Send(client => client.Get<MyResponse<DeviceInfo>>("SearchNetworkDeviceByIpAddress/" + ipAddress + ".json")).ResponseObject;
    }

    /// <summary>
    /// Start locating a physical device
    /// </summary>
    public static bool StartLocateDevice(string deviceSerialNumber)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<string>>("StartLocateDevice/" + deviceSerialNumber + ".json", new object())).IsSuccess;
    }

    /// <summary>
    /// Stop locating a physical device
    /// </summary>
    public static bool StopLocateDevice(string deviceSerialNumber)
    {
      return RestServiceLink.Send(client => client.Delete<MyResponse<string>>("StopLocateDevice/" + deviceSerialNumber + ".json")).IsSuccess;
    }

    /// <summary>
    /// Lock the buttons of a physical device
    /// </summary>
    public static bool LockDeviceButtons(string deviceSerialNumber)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<string>>("LockDeviceButtons/" + deviceSerialNumber + ".json", new object())).IsSuccess;
    }

    /// <summary>
    /// Unlock the buttons of a physical device
    /// </summary>
    public static bool UnlockDeviceButtons(string deviceSerialNumber)
    {
      return RestServiceLink.Send(client => client.Delete<MyResponse<string>>("UnlockDeviceButtons/" + deviceSerialNumber + ".json")).IsSuccess;
    }

    /// <summary>
    /// Get the locate status of a physical device (null: not supported)
    /// </summary>
    public static bool? GetDeviceLocateStatus(string deviceSerialNumber)
    {
      // Null means the device does not support locating; false means it is not being located.
      return RestServiceLink.Send(client => client.Get<MyResponse<bool?>>("GetDeviceLocateStatus/" + deviceSerialNumber + ".json")).ResponseObject;
    }

    /// <summary>
    /// Get the buttons lock status of a physical device (null: not supported)
    /// </summary>
    public static bool? GetDeviceButtonsLockStatus(string deviceSerialNumber)
    {
      return RestServiceLink.Send(client => client.Get<MyResponse<bool?>>("GetDeviceButtonsLockStatus/" + deviceSerialNumber + ".json")).ResponseObject;
    }

    /// <summary>
    /// Set the input source of a physical device
    /// </summary>
    public static bool SetDeviceCurrentInputSource(string deviceSerialNumber, InputSourceItem source)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<string>>("SetDeviceCurrentInputSource/" + deviceSerialNumber + ".json", source)).IsSuccess;
    }

    /// <summary>
    /// Show the display information on a physical device
    /// </summary>
    public static bool DeviceShowDisplayInfo(string deviceSerialNumber)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<string>>("DeviceShowDisplayInfo/" + deviceSerialNumber + ".json", new object())).IsSuccess;
    }

    /// <summary>
    /// Hide the display information on a physical device
    /// </summary>
    public static bool DeviceHideDisplayInfo(string deviceSerialNumber)
    {
      return RestServiceLink.Send(client => client.Put<MyResponse<string>>("DeviceHideDisplayInfo/" + deviceSerialNumber + ".json", new object())).IsSuccess;
    }

    /// <summary>
    /// Get the information of a physical device (null: unreachable)
    /// </summary>
    public static DeviceInfo GetDeviceInfo(string deviceSerialNumber)
    {
      return RestServiceLink.Send(client => client.Get<MyResponse<DeviceInfo>>("GetDeviceInfo/" + deviceSerialNumber + ".json")).ResponseObject;
    }

    #endregion
  }
}
