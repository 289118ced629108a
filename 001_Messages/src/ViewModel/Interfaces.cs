using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SelraVio;
using System.Threading.Tasks;

namespace RaldaZa.ViewModel
{
	#region backgroundMedia

	/// <summary>
	/// Interface that provides method(s) for IBackgroundMediaList
	/// </summary>
	public interface IBackgroundMediaListModel
	{
		/// <summary>
		/// Add a new background media
		/// </summary>
		void AddBackgroundMedia(BackgroundMedia backgroundMedia);

		/// <summary>
		/// Rename a background media
		/// </summary>
		/// <param name="oldName">old name of the background media</param>
		/// <param name="newName">new name of the background media</param>
		void RenameBackgroundMedia(string oldName, string newName);

		/// <summary>
		/// Open a background media
		/// </summary>
		void OpenBackgroundMedia(string mediaName);

		/// <summary>
		/// Delete a background media
		/// </summary>
		void DeleteBackgroundMedia(string mediaName);

		/// <summary>
		/// Update background media visibility
		/// </summary>
		void UpdateBackgroundMediaVisibility(string mediaName, bool isVisible);
	}
	#endregion backgroundMedia

	#region model
	// Specific to view		
	/// <summary>
	/// Interface that provides methods to DeviveDataTransferModel
	/// </summary>
	public interface IDeviceDataTransferModel
	{
		/// <summary>
		/// Upload monitor info mainly
		/// </summary>
		void UploadDevice();

		/// <summary>
		/// This is the counterpart of UploadDevice. It takes no arguments, so what gets downloaded
		/// comes from state the implementation already holds.
		/// </summary>
		void DownloadDevice();
		/// <summary>
		/// Search for devices that connected to the DME
		/// </summary>
		/// <param name="ipAddressOrSerial">Contains IP address or serial number to be search</param>
		Task SearchForDeviceByIpAddressOrSerial(string ipAddressOrSerial);

		/// <summary>
		/// Select loaded device info from list
		/// </summary>
		/// <param name="newDeviceSerialNumber">selected device's serial number</param>
		void SelectDeviceInfo(string newDeviceSerialNumber);

		/// <summary>
		/// Start locating device on selected module monitor 
		/// </summary>
		Task StartLocateSelectedDevice();

		/// <summary>
		/// Stop locating device on selected module monitor 
		/// </summary>
		Task StopLocateSelectedDevice();

		/// <summary>
		/// Disable access in-monitor-module's buttons of current selected monitor
		/// </summary>
		Task LockSelectedDeviceButtons();

		/// <summary>
		/// Enable access in-monitor-module's buttons of current selected monitor
		/// </summary>
		Task UnlockSelectedDeviceButtons();

		/// <summary>
		/// Get locate status of selected loaded monitor info
		/// </summary>
		void GetSelectedDeviceLocateStatus();

		/// <summary>
		/// Get in-monitor-module buttons locking status of selected loaded monitor info
		/// </summary>
		void GetSelectedDeviceButtonsLockStatus();

		/// <summary>
		/// Check if the current selection of device located associated with other monitor(s)
		/// </summary>
		void UpdateSingleViewMultipleDeviceSelection();

		/// <summary>
		/// Update device association whenever there is changes
		/// </summary>
		void UpdateDeviceAssociation(Dictionary<string, string> deviceAssociation);

		/// <summary>
		/// The argument is an index into the current association list, not a serial number.
		/// Reordering by index depends on the caller's list order matching the implementation's
		/// order.
		/// </summary>
		void MoveAssociatedDeviceUp(int selectedIndex);
		/// <summary>
		/// This is the counterpart of MoveAssociatedDeviceUp and uses the same index convention.
		/// </summary>
		void MoveAssociatedDeviceDown(int selectedIndex);
	}
    #endregion model
   
	#region model
	/// <summary>
	/// Interface for DeviceListModel
	/// </summary>
	public interface IDeviceListModel
    {
        /// <summary>
        /// Add a device to list
        /// </summary>
        void AddDevice();

        /// <summary>
        /// Open a device
        /// </summary>
        void OpenDevice(string deviceId);

        /// <summary>
        /// Rename a device
        /// </summary>
        /// <param name="deviceId">primary key of device</param>
        /// <param name="deviceNewName">new name of the device</param>
        void RenameDevice(string deviceId, string deviceNewName);

        /// <summary>
        /// Delete a device
        /// </summary>
        /// <param name="deviceId">primary key of device</param>
        void DeleteDevice(string deviceId);
    }
    #endregion model

    // Device Management, manage status of the device 
    // available at right panel's bottom column
	#region model

	/// <summary>
	/// Deice management manager
	/// </summary>
	public interface IDeviceManagementModel
	{
		/// <summary>
		/// Start locating device
		/// </summary>
		Task StartLocateSelectedDevice();

		/// <summary>
		/// Stop locating device
		/// </summary>
		Task StopLocateSelectedDevice();

		/// <summary>
		/// Turn off identification button
		/// </summary>
		Task LockSelectedDeviceButtons();

		/// <summary>
		/// Turn on identification button
		/// </summary>
		Task UnlockSelectedDeviceButtons();

		/// <summary>
		/// Overwrite current input source
		/// </summary>
		/// <param name="source">input source to overwrite</param>
		void ApplySelectedDeviceInputSource(InputSourceItem source);

		/// <summary>
		/// Show information view
		/// </summary>
		void DeviceShowDisplayInfo();

		/// <summary>
		/// Hide information view
		/// </summary>
		void DeviceHideDisplayInfo();

		/// <summary>
		/// Reload selected device info from DME cloud
		/// </summary>
		void RefreshDeviceInformation();

		/// <summary>
		/// Select a different monitor info
		/// </summary>
		/// <param name="newSerialNumber">serial number of the selected device</param>
		void SelectDeviceInfo(string newSerialNumber);
	}
	#endregion model

	#region model
	/// <summary>
	/// Provides any changes done in monitor's view model
	/// </summary>
	public interface IDeviceWallModel
	{
		/// <summary>
		/// Set physical wall dimensions
		/// </summary>
		void SetPhysicalWallInformation(PhysicalWall physicalWall);

		/// <summary>
		/// Open background media, to get image/video dimension
		/// </summary>
		void OpenBackgroundMedia(string mediaName);

		/// <summary>
		/// Set media rectangle in millimeter
		/// </summary>
		void SetMediaRectangleInMm(SimpleRectangle newMediaRectInMm);

		/// <summary>
		/// Set monitor position in millimeter
		/// </summary>
		void SetMonitorPositionInMm(KeyValuePair<PhysicalViewMonitorInfo, SimpleRectangle> changeContext);

		/// <summary>
		/// Set output rectangle
		/// </summary>
		void SetOutputRectangle(SimpleRectangle newOutputSrcRectInPx);

		/// <summary>
		/// Set selected output to be edited
		/// </summary>
		void SetSelectedOutput(string outputIdText);

		/// <summary>
		/// Set selected monitor
		/// </summary>
		void SetSelectedMonitor(string monitorConfigId);
	}
	#endregion model

	#region model
	/// <summary>
	/// Input management header
	/// </summary>
	public interface IInputManagementModel
	{
		/// <summary>
		/// SetSourceMediaBase takes the base type, so any SourceMediaBase subtype can be passed
		/// here.
		/// </summary>
		void SetSourceMediaBase(SourceMediaBase newSourceMedia);
		void SetBackgroundMediaVisibility(bool isVisible);
		/// <summary>
		/// Unlike SetMediaRectangleInMm on IDeviceWallModel, this setter names no unit for the
		/// rectangle, so callers must match whatever unit the implementation expects.
		/// </summary>
		void SetBackgroundMediaRectangle(SimpleRectangle newMediaRect);
		/// <summary>
		/// The parameter type is nested in InputManagementModel, so this interface cannot be
		/// compiled or implemented without that class. Enabling needs a context object, while
		/// DisableMediaAspectRatio takes nothing.
		/// </summary>
		void EnableMediaAspectRatio(InputManagementModel.EnablingMediaAspectRatioContext context);
		void DisableMediaAspectRatio();
		void MaximizeSourceMediaRectangle();
		/// <summary>
		/// The input setting is chosen by its name string, not by an object or index.
		/// </summary>
		void SelectInputSetting(string newInputSettingName);
		void SetCopyProtectionSupport(bool isCopyProtectionEnabled);
		/// <summary>
		/// Width and height of a custom input setting are set by separate calls, each taking a
		/// plain int.
		/// </summary>
		void SetCustomInputSettingWidth(int newWidth);
		void SetCustomInputSettingHeight(int newHeight);
		/// <summary>
		/// The refresh rate is an integer in mHz rather than Hz, so 60 Hz is passed as 60000 and
		/// 59.94 Hz as 59940.
		/// </summary>
		void SetCustomInputSettingRefreshRate_mHz(int newRefreshRate_mHz);
	}
	#endregion model

	#region model
	/// <summary>
	/// The design that RenameDesign and DeleteDesign act on is not passed in. Only AddNewDesign
	/// receives a full description of the design.
	/// </summary>
	public interface IMainViewModel
	{	
		void GetLatestPreferenceSettings();
		/// <summary>
		/// The name is returned as a string for the caller to use, for example as the designName
		/// argument of AddNewDesign.
		/// </summary>
		string GenerateNextDefaultDesignName();
		void AddNewDesign(string designName, DesignMode designMode, PhysicalWall physicalWall);
		/// <summary>
		/// The single string parameter is the only input for a rename, so the target design is not
		/// identified by this call.
		/// </summary>
		void RenameDesign(string parameter);
		void DeleteDesign();
	}
	#endregion model

	#region model
	/// <summary>
	/// Handling monitor management
	/// </summary>
	public interface IMonitorManagementModel
	{
		/// <summary>
		/// One monitor id yields a list, so a single monitor can have several design contexts, and
		/// an empty list is a possible result.
		/// </summary>
		List<MonitorInDesignContext> GetListOfMonitorInDesignContext(string monitorId);
	}
	#endregion model

	#region model
	/// <summary>
	/// Handling SetNetworkConfig when fired
	/// </summary>
	public interface INetworkSettingsModel
	{
		/// <summary>
		/// The whole network configuration is handed over in one object instead of field by field.
		/// </summary>
		void SetNetworkConfig(NetworkConfig newNetworkConfig);
	}
	#endregion model

	#region model
	/// <summary>
	/// Handling command in Output settings module
	/// </summary>
	public interface IOutputSettingsModel
	{
		/// <summary>
		/// Set source adjustment mode whether it is live editing or not
		/// </summary>
		/// <param name="isLive">parameter from command</param>
		void SetSourceAdjustmentLiveMode(bool isLive);

		/// <summary>
		/// Select monitor arrangement mode
		/// accepted value(s): Full scan, ExtractOutput, Low latency
		/// </summary>
		/// <param name="outputLayout">Selected output layout</param>
		void SelectMonitorArrangement(OutputLayout outputLayout);

		/// <summary>
		/// Set wether to show or hide output
		/// </summary>
		/// <param name="isEnabled">True - enable selected output
		/// False - disable selected output</param>
		void SetSelectedOutputState(bool isEnabled);

		/// <summary>
		/// Set previously selected source to be locked or unlocked
		/// </summary>
		void SetPinSourceState(bool isEnabled);

		/// <summary>
		/// Set output mode, whether MaintainAspectRatio or FullScreen
		/// </summary>
		/// <param name="displayMode">Full screen or Aspect ratio</param>
		void SetDisplayMode(string displayMode);

		/// <summary>
		/// Set whether the output uses aspect ratio mode or fullscreen mode
		/// </summary>
		void SetForceOutputMode(bool isForceMode);

		/// <summary>
		/// Set via combobox the dropdown output rotation
		/// </summary>
		/// <param name="newRotation">rotation index [0, 1, 2, 3]</param>
		void SetOutputRotation(int newRotation);

		/// <summary>
		/// Set source rect from property memeber
		/// </summary>
		void SetSourceRectangle(SimpleRectangle newSourceRectangle);

		/// <summary>
		/// Reset output adjustment
		/// </summary>
		void ResetOutputSize();

		/// <summary>
		/// Overwrite new monitor info selected
		/// </summary>
		void SetOutputMonitorInfo(MonitorInfo monitorInfo);

		/// <summary>
		/// Overwrite new monitor rotation selected
		/// </summary>
		void SetMonitorRotation(int newMonitorRotation);

		/// <summary>
		/// Overwrite new monitor position las selected
		/// </summary>
		void SetMonitorPositionInMm(Point newMonitorPositionInMm);

	}
	#endregion model

}
