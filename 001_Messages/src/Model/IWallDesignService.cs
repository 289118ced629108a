/*
 * Declares the design operations that the view models call, built around one active design with an
 * active device, device configuration and background media. DeviceWallModel reads these through
 * GetActiveDesign, GetActiveDevice, GetActiveDeviceConfig and GetActiveBackgroundMedia. It writes
 * through the bool setters and sends a change message only when one of them returns true.
 */
namespace RaldaZa.Model
{
    using System;
    using System.Collections.Generic;
    using SelraVio;

    /// <summary>
    /// The client's wall design service (the active design, its background media and devices), as the view models use it.
    /// </summary>
    public interface IWallDesignService
    {
        void ReloadDesign();
        WallDesign GetActiveDesign();
        UnitMeasurement GetActiveDesignUnitMeasurement();
        List<string> GetDesignNames();
        void NewDesign(string wallDesignName, DesignMode designMode, PhysicalWall physicalWall);
        DeviceConfig GetActiveDeviceConfig();
        /// <summary>
        /// Besides the direct getter, this overload returns nothing and instead takes a callback
        /// that receives a Device, an int and an Exception.
        /// </summary>
        void GetActiveDeviceConfig(Action<Device, int, Exception> callback);
        /// <summary>
        /// DeviceWallModel passes this id to SetOutputRectangle, together with the active device's
        /// Id and its SelectedOutput.
        /// </summary>
        int GetActiveDeviceConfigId();
        bool SetSelectedOutputState(string deviceId, int deviceConfigId, int outputIndex, bool isEnabled);
        void UpdateDevice(Device device);
        void SelectDevice(string deviceId);
        void OpenDesign(string designName);
        void SaveDesign();
        void RenameDesign(string designName);
        void DeleteDesign(string designName);
        string AddDevice(string deviceName);
        string AddDevice(string deviceName, List<string> selectedDeviceConfigs);
        void RenameDevice(string deviceId, string newDeviceName);
        void DeleteDevice(string deviceId);
        void SetDeviceCurrentConfiguration(string deviceId, int deviceConfigId);
        void AddDeviceConfiguration(Device device);
        void DeleteDeviceConfiguration(Device device, int deviceConfigId);
        void SelectDeviceConfiguration(string deviceId, int deviceConfigId);
        /// <summary>
        /// When optionsToUpload is omitted, callers get DeviceOptionsToUploadFlag.ALL; as C#
        /// requires, the implementation must assign the out string before it returns normally.
        /// </summary>
        bool UploadDevice(Dictionary<string, string> deviceAssociation, out string failedDeviceSerialNumber, DeviceOptionsToUploadFlag optionsToUpload = DeviceOptionsToUploadFlag.ALL);
        Device DownloadDevice(string deviceId, string deviceSerialNumber);
        Device GetActiveDevice();
        void SaveLastDesignName();
        string GetLastDesignName();
        DeviceConfig GetCurrentDeviceConfiguration(string deviceSerialNumber);
        DeviceConfig GetPhysicalDeviceConfiguration(string deviceId, string deviceSerialNumber, string deviceConfigurationName, List<bool> wasOutputUnlinkedList);
        bool SetPhysicalDeviceConfiguration(string deviceSerialNumber, DeviceConfig deviceConfig, Dictionary<string, string> deviceAssociation);
        bool SetDeviceNetworkConfig(string deviceId, NetworkConfig newNetworkConfig);
        /// <summary>
        /// DeviceWallModel calls this from SetPhysicalWallCommand, which can run only while
        /// GetActiveDesign returns a design and the wall isn't null.
        /// </summary>
        bool SetPhysicalWall(PhysicalWall physicalWall);
        BackgroundMedia GetActiveBackgroundMedia();
        bool AddBackgroundMedia(string mediaName, SimpleRectangle mediaRect, SourceMediaBase sourceMedia, AspectRatioInfo aspectRatioInfo);
        bool DeleteBackgroundMedia(string mediaName);
        void SelectBackgroundMedia(string mediaName);
        bool RenameBackgroundMedia(string oldName, string newName);
        bool SetBackgroundMediaSource(string mediaName, SourceMediaBase sourceMedia);
        bool SetBackgroundMediaVisibility(string mediaName, bool isVisible);
        /// <summary>
        /// DeviceWallModel passes a rectangle already converted from millimetres into the unit that
        /// GetActiveDesignUnitMeasurement returns.
        /// </summary>
        bool SetBackgroundMediaRectangle(string mediaName, SimpleRectangle mediaRect);
        bool SetBackgroundMediaAspectRatio(string mediaName, AspectRatioInfo aspectRatioInfo);
        bool MaximizeBackgroundMediaSize(string mediaName);
        /// <summary>
        /// Takes only the left and top positions in millimetres; the monitor's size is not part of
        /// the call.
        /// </summary>
        bool SetMonitorPositionInMm(string deviceId, int deviceConfigId, int outputId, double leftInMm, double topInMm);
        bool SetOutputRectangle(string deviceId, int deviceConfigId, int outputId, SimpleRectangle newSourceRectangle);
        /// <summary>
        /// Each tuple carries the same four values as SetOutputRectangle's parameters (device id,
        /// configuration id, output id, rectangle), so many outputs can be set in one call.
        /// </summary>
        bool SetListOfOutputRectangle(List<Tuple<string, int, int, SimpleRectangle>> settingInformationList);
        bool IsIPv4Valid(string ipAddress);
        bool IsSelectedDeviceValid(Device activeDevice);
    }
}
