/*
 * Keeps one shared session that holds the open wall design, a cache of network devices and the
 * monitor database. Design changes update this.Design and then call SaveDesign, which serializes
 * the design to JSON and starts an asynchronous write whose failure is only logged. Catalogue
 * edits for monitors, input settings and output settings first change their helper store. They
 * then reload every design file through GetWallDesigns, patch the matching entries, swap in the
 * reloaded copy of the open design and save. UpnpMonitor reports device changes to
 * OnUpnpMonitorEvent, which updates networkDeviceList under devicesListSyncLock and calls the
 * delegate that StartDeviceDiscoveryAsync records. Live device commands go through
 * DeviceInterface, some of them bounded by a 7500 ms wait, and are followed by a refresh through
 * GetLiveDeviceInfo.
 */
namespace MinoVan
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using QH2GOLogger;
    using SelraVio;
    using ServiceStack.Text;

    /// <summary>
    /// Class Session
    /// </summary>
    public class Session
    {
        /// <summary>
        /// The monitor database.
        /// </summary>
        private List<MonitorInfo> monitorDB = new List<MonitorInfo>();

        /// <summary>
        /// The upnp monitor
        /// </summary>
        private UpnpMonitor upnpMonitor;

        /// <summary>
        /// The upnp devices
        /// </summary>
        public List<NetworkInfo> upnpDevices;

        /// <summary>
        /// The upnp devices synchronize lock
        /// </summary>
        private object upnpDevicesSyncLock = new object();

        /// <summary>
        /// The default monitor information
        /// </summary>
        private MonitorInfo defaultMonitorInfo;

        /// <summary>
        /// The main settings helper
        /// </summary>
        private readonly MainSettingsHelper mainSettingsHelper;

        /// <summary>
        /// The instance
        /// </summary>
        private static Session instance = null;
        
        /// <summary>
        /// The log
        /// </summary>
        private static ILogger log = LogManager.GetLoggerByName("PowerwallRuntimeLogger");

        /// <summary>
        /// Delegate OnNewDeviceAdded
        /// </summary>
        public delegate void OnNewDeviceAdded();

        /// <summary>
        /// The device added delegate
        /// </summary>
        private OnNewDeviceAdded deviceAddedDelegate;

        /// <summary>
        /// The device list synchronize lock
        /// </summary>
        private static object devicesListSyncLock = new object();

        /// <summary>
        /// The device list
        /// </summary>
        private NetworkDevices networkDeviceList;

        /// <summary>
        /// Initializes a new instance of the <see cref="Session"/> class.
        /// </summary>
        private Session()
        {
            // Design starts null, so IsSessionActive is false and the design-dependent methods
            // that test for null return false until NewDesign or LoadDesign assigns a design.
            this.Design = null;
            this.networkDeviceList = new NetworkDevices();
            // The monitor gets OnUpnpMonitorEvent as its callback but is not started here.
            // Discovery begins only when StartDevicesDiscovery or StartDeviceDiscoveryAsync is
            // called.
            this.upnpMonitor = new UpnpMonitor(this.OnUpnpMonitorEvent);

            lock (this.upnpDevicesSyncLock)
            {
                this.upnpDevices = new List<NetworkInfo>();
            }

            // The order matters here. GetDefaultMonitorInfo below indexes monitorDB[0] and
            // searches this list, and it also reads the stored default manufacturer and model
            // through mainSettingsHelper, so both fields must be assigned before that call.
            this.monitorDB = MonitorDBHelper.GetMonitorDB();
            this.mainSettingsHelper = MainSettingsHelper.GetInstance();

            // Called only to fill the defaultMonitorInfo cache, and the result is discarded. When
            // the stored manufacturer or model matches nothing in the database, this call also
            // rewrites those settings.
            this.GetDefaultMonitorInfo();

            // Grants everyone access to the WallDesigns folder under the common application data
            // folder, with true passed as the second argument.
            Utils.SetEveryoneAccessOnFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WallDesigns"), true);
        }

        /// <summary>
        /// Gets or sets the upnp devices.
        /// </summary>
        /// <value>The upnp devices.</value>
        public List<NetworkInfo> UpnpDevices
        {
            // The lock only guards reading or swapping the list reference. The returned list is
            // the shared instance itself, and callers such as OnUpnpMonitorEvent and
            // StartDevicesDiscovery call Add, Remove, Clear and Find on it after this getter
            // returns.
            get
            {
                lock (this.upnpDevicesSyncLock)
                {
                    return this.upnpDevices;
                }
            }

            set
            {
                lock (this.upnpDevicesSyncLock)
                {
                    this.upnpDevices = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the design.
        /// </summary>
        /// <value>The design.</value>
        public WallDesign Design { get; set; }

        /// <summary>
        /// Gets the design name list.
        /// </summary>
        /// <value>The design name list.</value>
        public List<string> DesignNameList
        {
            // Every read rescans the design folder and validates each file, so this property does
            // real disk work. Validation can resave migrated designs and move rejected ones, and
            // GetLastDesignName reads this property as well.
            get
            {
                List<string> listResult = new List<string>();
                
                // Only .json files are listed, so every name contains a dot and the substring
                // below always finds one.
                foreach (string fullPath in FileIO.GetDirectoryFiles(@"*.json"))
                {
                    // The substring below cuts at the last dot, so a file named "lobby.v2.json"
                    // gives the design name "lobby.v2".
                    string name = System.IO.Path.GetFileName(fullPath);

                    //This sub string is always succesful since we already check earlier if the file is .json
                    string designName = name.Substring(0, name.LastIndexOf( @"." ));
                    // ValidateDesign may migrate and resave the file before accepting it. A design
                    // it rejects is moved out of the folder, so the design disappears from this
                    // list and from every later scan.
                    if (this.ValidateDesign(designName))
                    {
                        listResult.Add(designName);
                    }
                    else
                    {
                        // Any false result from ValidateDesign leads here. That includes an empty
                        // file, a missing PhysicalWall, and an exception that ValidateDesign
                        // catches and logs.
                        FileIO.MoveToUnsupportedDesignsFolder(designName);
                    }
                }

                return listResult;
            }
        }

        /// <summary>
        /// Deletes the device from the design.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns><c>true</c> if device was sucessfully deleted, <c>false</c> otherwise.</returns>
        public bool DeleteDevice(string deviceId)
        {
            // Without an open design there is nothing to delete from. Nothing is saved here, so
            // the removal stays in memory until SaveDesign runs.
            if (this.Design == null)
            {
                return false;
            }

            return this.Design.DeleteDevice(deviceId);
        }

        /// <summary>
        /// Validates the design.
        /// </summary>
        /// <param name="designName">Name of the design.</param>
        /// <returns><c>true</c> if the design is valid, <c>false</c> otherwise.</returns>
        private bool ValidateDesign(string designName)
        {
            // Built once so the save-completion callback further down can capture the same prefix
            // for its log message.
            string methodName = string.Format("{0} - {1}", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName());

            try
            {
                // An empty string from FileIO.Load counts as an unreadable design. An exception
                // from Load instead reaches the outer catch, which also returns false.
                string designJson = FileIO.Load(designName);
                if (designJson == string.Empty)
                {
                    log.Error(string.Format("{0} - {1} \"{2}\"", methodName, "Unable to Open Design", designName));
                    return false;
                }

                // This freshly built design is replaced at once by the deserialized one, so only
                // the JSON content decides what is validated.
                WallDesign openedDesign = new WallDesign(designName, DesignMode.SingleView, null, null);
                openedDesign = JsonSerializer.DeserializeFromString<WallDesign>(designJson);

                // A design without a PhysicalWall is rejected, and DesignNameList then moves it to
                // the unsupported folder. The migration below reads the wall's unit of
                // measurement, so it cannot run without a wall.
                if (openedDesign.PhysicalWall == null)
                {
                    return false;
                }

                // Designs marked "2.0" are accepted as they are. Any other version, including a
                // missing one, goes through the migration below.
                if (!string.IsNullOrEmpty(openedDesign.Version) && openedDesign.Version == "2.0")
                {
                    return true;
                }

                // Becomes true only when a media offset is folded into the monitor positions.
                // Rebuilding InputSetting and filling in default monitors do not trigger a save on
                // their own, so those changes are not written back here.
                bool designReadyToSave = false;

                foreach (var media in openedDesign.BackgroundMedias)
                {
                    double deltaLeftInMM = 0;
                    double deltaTopInMM = 0;
                    bool hadBackgroundMediaRectInMM = false;

                    // In SingleView the background media is moved to the wall origin. Its old
                    // offset is subtracted from every monitor in that media, so monitors keep
                    // their place relative to the media. Example: media at 100, 50 mm and a
                    // monitor at 400, 300 mm; after the media goes to 0, 0 the monitor sits at
                    // 300, 250 mm.
                    if (openedDesign.DesignMode == DesignMode.SingleView)
                    {
                        if (media.MediaRect.Left != 0 || media.MediaRect.Top != 0)
                        {
                            // The offset is converted from the wall's unit to millimetres because
                            // it is subtracted from LeftPositionOnWallInMm and
                            // TopPositionOnWallInMm, which are stored in millimetres.
                            deltaLeftInMM = UnitMeasurementHelper.ConvertToUnitMeasurement(media.MediaRect.Left, openedDesign.PhysicalWall.UnitMeasurement, UnitMeasurement.Millimeter);
                            deltaTopInMM = UnitMeasurementHelper.ConvertToUnitMeasurement(media.MediaRect.Top, openedDesign.PhysicalWall.UnitMeasurement, UnitMeasurement.Millimeter);
                            media.MediaRect.Left = 0;
                            media.MediaRect.Top = 0;
                            // The flag is reset for each media, so only the devices of this media
                            // are shifted by this media's own delta.
                            hadBackgroundMediaRectInMM = true;
                            designReadyToSave = true;
                        }
                    }

                    foreach (var device in media.Devices)
                    {
                        foreach (var deviceConfig in device.DeviceConfigList)
                        {
                            // Each InputSetting is rebuilt from the deserialized one through the
                            // InputSetting constructor, the same step LoadDesign performs.
                            deviceConfig.InputSetting = new InputSetting(deviceConfig.InputSetting);

                            foreach (var outputConfig in deviceConfig.OutputConfigList)
                            {
                                // Outputs with no monitor get a MonitorConfig built from the
                                // cached default monitor, so the position shift just below always
                                // has a MonitorConfig to adjust.
                                if (outputConfig.MonitorConfig is null)
                                {
                                    outputConfig.MonitorConfig = new MonitorConfig(this.GetDefaultMonitorInfo());
                                }
                                
                                if (hadBackgroundMediaRectInMM)
                                {
                                    outputConfig.MonitorConfig.LeftPositionOnWallInMm -= deltaLeftInMM;
                                    outputConfig.MonitorConfig.TopPositionOnWallInMm -= deltaTopInMM;
                                }
                            }
                        }
                    }
                }

                // The save runs only after an offset migration. The method still returns true at
                // once without waiting for the write, and a failed write shows up only as a log
                // entry.
                if (designReadyToSave)
                {
                    string updatedDesignJson = JsonSerializer.SerializeToString(openedDesign);

                    Task saveTask = FileIO.SaveAsync(updatedDesignJson, openedDesign.DesignName, true);
                    // OnCompleted runs the callback after the write task ends. Only a Faulted
                    // status is logged, and a canceled task is ignored.
                    saveTask.GetAwaiter().OnCompleted(() =>
                    {
                        if (saveTask.Status == TaskStatus.Faulted)
                        {
                            log.Error(string.Format("{0} - {1}", methodName, "Unable to Save"));
                        }
                    });
                }

                // Reached for every design below version 2.0 that got this far, whether or not
                // anything was rewritten.
                return true;
            }
            catch (Exception exception)
            {
                // Any exception, for instance from malformed JSON, is logged together with the
                // full exception text. The design is then rejected, so DesignNameList moves it to
                // the unsupported folder.
                log.Error(string.Format("{0} - {1} \"{2}\": {3}", methodName, "Unable to Validate Design", designName, exception.ToString()));
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has opened design.
        /// </summary>
        /// <value><c>true</c> if this instance is session active; otherwise, <c>false</c>.</value>
        public bool IsSessionActive
        {
            get
            {
                // A session counts as active exactly while a design is open. CloseDesign, and
                // DeleteDesign on the open design, set it back to false.
                if (this.Design == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Gets the session instance.
        /// </summary>
        /// <value>The session instance.</value>
        public static Session SessionInstance
        {
            get
            {
                // Lazy creation: the first access runs the constructor, which loads the monitor
                // database and the settings and fixes the folder access. Every later access
                // returns that same object.
                if (instance == null)
                {
                    instance = new Session();
                }

                return instance;
            }
        }

        /// <summary>
        /// Creates a new design.
        /// </summary>
        /// <param name="designName">Name of the design.</param>
        /// <param name="designMode">The design mode.</param>
        /// <param name="physicalWall">The physical wall.</param>
        /// <returns><c>true</c> if a new design has been created, <c>false</c> otherwise.</returns>
        public bool NewDesign(string designName, DesignMode designMode, PhysicalWall physicalWall)
        {
            // Refuses to replace an existing design file with the same name and leaves the current
            // Design untouched.
            if (FileIO.Exists(designName))
            {
                return false;
            }

            // New designs are stamped "2.0", which ValidateDesign accepts without migration.
            // Design is replaced before saving, so a failed save still leaves the new design open.
            this.Design = new WallDesign(designName, designMode, physicalWall, "2.0");

            // The result comes from SaveDesign, which returns true once the write has started, not
            // once it has finished.
            return SaveDesign();
        }

        /// <summary>
        /// Sets the physical wall.
        /// </summary>
        /// <param name="physicalWall">The physical wall.</param>
        /// <returns><c>true</c> if the physical wall was changed for the opened design, <c>false</c> otherwise.</returns>
        public bool SetPhysicalWall(PhysicalWall physicalWall)
        {
            // Short-circuit evaluation: WallDesign.SetPhysicalWall is called only when a design is
            // open, and a wall it rejects is never saved.
            if (   this.Design == null
                || !this.Design.SetPhysicalWall(physicalWall))
            {
                return false;
            }

            return SaveDesign();
        }

        /// <summary>
        /// Loads the design.
        /// </summary>
        /// <param name="designName">Name of the design.</param>
        /// <returns><c>true</c> if a design was loaded, <c>false</c> otherwise.</returns>
        public bool LoadDesign(string designName)
        {
            // Starts empty so that a Load exception, swallowed below, follows the same logged
            // failure path as an empty file.
            string designJson = string.Empty;

            try
            {
                designJson = FileIO.Load(designName);
            }
            catch
            {
            }

            if (designJson == string.Empty)
            {
                string methodName = string.Format("{0} - {1}", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName());

                log.Error(string.Format("{0} - {1} \"{2}\"", methodName, "Unable to Open Design", designName));
                return false;
            }

            // The placeholder is replaced at once by the deserialized design. From here on,
            // this.Design points at the loaded design.
            this.Design = new WallDesign(designName, DesignMode.SingleView, null, null);
            this.Design = JsonSerializer.DeserializeFromString<WallDesign>(designJson);

            // The "2.0" stamp is applied only in memory. The file keeps its old version until the
            // next SaveDesign.
            this.Design.Version = "2.0";

            foreach (var backgroundMedia in this.Design.BackgroundMedias)
            {
                // Rooted media paths are cut down to their file name, so a path such as
                // "C:\media\lobby.png" is stored as "lobby.png". Relative paths are kept as they
                // are.
                if (Path.IsPathRooted(backgroundMedia.SourceMedia.Path))
                {
                    string fileName = Path.GetFileName(backgroundMedia.SourceMedia.Path);

                    backgroundMedia.SourceMedia.Path = fileName;
                }

                // A media named exactly "Pink girl" whose path contains pink_girl.jpg, compared
                // ignoring case, is renamed to "Pink" with path "pink.jpg". This test sees the
                // path after it was trimmed above.
                if (backgroundMedia.SourceMedia.Name == "Pink girl" && backgroundMedia.SourceMedia.Path.Contains("pink_girl.jpg", StringComparison.CurrentCultureIgnoreCase))
                {
                    backgroundMedia.SourceMedia.Name = "Pink";
                    backgroundMedia.SourceMedia.Path = "pink.jpg";
                }
                
                foreach (var device in backgroundMedia.Devices)
                {
                    foreach (var deviceConfig in device.DeviceConfigList)
                    {
                        deviceConfig.InputSetting = new InputSetting(deviceConfig.InputSetting);

                        foreach (var outputConfig in deviceConfig.OutputConfigList)
                        {
                            // Disabled outputs get the timings name "Inactive" whatever name was
                            // stored.
                            if (!outputConfig.Enabled)
                            {
                                outputConfig.DetailTimingsName = "Inactive";
                            }

                            // A missing monitor gets the cached default. A present one must have
                            // Manufacturer + " - " + Model matching a monitorDB Id, ignoring case;
                            // otherwise it is swapped for the entry whose Id equals
                            // Constants.DEFAULT_MONITOR_ID. Example: a stored "Maker - M1" that is
                            // absent from the database is replaced.
                            if (outputConfig.MonitorConfig == null)
                            {
                                outputConfig.MonitorConfig = new MonitorConfig(this.GetDefaultMonitorInfo());
                            }
                            else
                            {
                                if (this.monitorDB.Find(x => x.Id.Equals(outputConfig.MonitorConfig.MonitorInfo.Manufacturer + " - " + outputConfig.MonitorConfig.MonitorInfo.Model, StringComparison.CurrentCultureIgnoreCase)) == null)
                                {
                                    outputConfig.MonitorConfig.MonitorInfo = this.monitorDB.Find(monitor => monitor.Id.Equals(Constants.DEFAULT_MONITOR_ID, StringComparison.CurrentCultureIgnoreCase));
                                }
                            }
                        }

                        // In SingleView, configs without media info get defaults.
                        // UpdateMonitorsPositionAndRotationAfterDownloadedConfig reads
                        // DeviceConfigMediaInfo.MediaRectInMm in SingleView, so this keeps that
                        // later call working.
                        if (this.Design.DesignMode == DesignMode.SingleView && deviceConfig.DeviceConfigMediaInfo == null)
                        {
                            deviceConfig.SetDefaultMediaInfo();
                        }
                    }
                }
            }

            // Nothing is written here. Every fix made above lives only in memory until some later
            // call reaches SaveDesign.
            return true;
        }

        /// <summary>
        /// Saves the design.
        /// </summary>
        /// <returns><c>true</c> if the design has succesfully saved, <c>false</c> otherwise.</returns>
        public bool SaveDesign()
        {
            // Returns false when no design is open. The same result comes for an empty design name
            // below, so false means nothing was written.
            if (this.Design == null)
            {
                return false;
            }

            string designJson = JsonSerializer.SerializeToString(this.Design);
            if (this.Design.DesignName == string.Empty)
            {
                return false;
            }

            // The write runs as a task that is not awaited. A true result means only that the save
            // was started, and a failure later shows up only in the log from the callback.
            Task saveTask = FileIO.SaveAsync(designJson, this.Design.DesignName, true);
            saveTask.GetAwaiter().OnCompleted(() =>
            {
                if (saveTask.Status == TaskStatus.Faulted)
                {
                    // Built inside the callback, so it is evaluated only when the task has
                    // faulted, after this method has already returned.
                    string methodName = string.Format("{0} - {1}", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName());

                    log.Error(string.Format("{0} - {1}", methodName, "Unable to Save"));
                }
            });

            return true;
        }

        /// <summary>
        /// Closes the design.
        /// </summary>
        /// <returns><c>true</c> if the design has closed, <c>false</c> otherwise.</returns>
        public bool CloseDesign()
        {
            // Closing only drops the reference and saves nothing. Any in-memory change that was
            // not yet saved is lost.
            if (this.Design == null)
            {
                return false;
            }

            this.Design = null;

            return true;
        }

        /// <summary>
        /// Refreshes the device list.
        /// </summary>
        public Task RefreshDeviceList()
        {
            // The refresh runs on a thread-pool task. DeviceInterface.GetNetworkDevices runs
            // inside devicesListSyncLock, so lookups that take the lock wait until the new list is
            // in place.
            return Task.Run(() =>
            {
                lock (devicesListSyncLock)
                {
                    // networkDeviceList is assigned in the constructor. This guard only makes the
                    // task end quietly if the field is ever null.
                    if (this.networkDeviceList == null)
                    {
                        return;
                    }

                    this.networkDeviceList.RefreshDeviceList(DeviceInterface.GetNetworkDevices());
                }
            });
        }

        /// <summary>
        /// Gets the device information by ip address.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <returns>The Device information.</returns>
        public DeviceInfo GetDeviceInfoByIpAddress(string ipAddress)
        {
            // Lookup order: first the cached list, then a direct download from the given address.
            DeviceInfo deviceInfo = null;

            lock (devicesListSyncLock)
            {
                deviceInfo = this.networkDeviceList.GetDeviceInfoByIpAddress(ipAddress);
                // On a cache hit the device is passed to AddDevice again and returned. Discovery
                // is not stopped on this path.
                if (deviceInfo != null)
                {
                    this.networkDeviceList.AddDevice(deviceInfo);

                    return deviceInfo;
                }

                // Discovery is stopped before the direct downloads and restarted at the end. The
                // whole sequence holds devicesListSyncLock, so UPnP event handling that needs the
                // lock waits until it finishes.
                this.StopDevicesDiscovery();                   

                Device networkDevice = DeviceInterface.DownloadDevice(ipAddress);
                string macAddress = string.Empty;
                // The MAC address stays empty when the full device download fails. The information
                // download is still tried with the bare IP address.
                if (networkDevice != null)
                {
                    macAddress = networkDevice.Network.MacAddress;
                }

                deviceInfo = DeviceInterface.DownloadDeviceInformation(new NetworkInfo(ipAddress, macAddress));
                if (deviceInfo != null)
                {
                    // A device from a manufacturer that ApiSettingsHelper does not support is
                    // neither cached nor returned, so the caller sees null just as for an
                    // unreachable device.
                    if (ApiSettingsHelper.IsManufacturerNameSupported(deviceInfo.BoardInformation.Manufacturer))
                    {
                        this.networkDeviceList.AddDevice(deviceInfo);
                    }
                    else
                    {
                        deviceInfo = null;
                    }
                }

                // The restart is started and not awaited, and it passes the last recorded
                // delegate. If the monitor already reports IsStarted, StartDeviceDiscoveryAsync
                // returns without doing anything.
                Task.Factory.StartNew(() => { this.StartDeviceDiscoveryAsync(this.deviceAddedDelegate); });
            }              

            return deviceInfo;
        }

        /// <summary>
        /// Gets the device information by serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>The Device information.</returns>
        public DeviceInfo GetDeviceInfoBySerialNumber(string serialNumber)
        {
            lock (devicesListSyncLock)
            {
                // The lock covers only the lookup, and the returned DeviceInfo is the cached
                // object itself.
                return this.networkDeviceList.GetDeviceInfoBySerialNumber(serialNumber);
            }
        }

        /// <summary>
        /// Gets the network devices.
        /// </summary>
        /// <returns>The Device informations.</returns>
        public NetworkDevices GetNetworkDevices()
        {
            lock (devicesListSyncLock)
            {
                // Returns the shared cache object. The lock covers only reading the reference, not
                // later use by the caller.
                return this.networkDeviceList;
            }
        }

        /// <summary>
        /// Renames the design.
        /// </summary>
        /// <param name="newDesignName">The new name for the design.</param>
        /// <returns><c>true</c> if the design has been renamed, <c>false</c> otherwise</returns>
        public bool RenameDesign(string newDesignName)
        {
            // The checks short-circuit in order: no open design, then an existing target name,
            // then deleting the old file. A taken name therefore stops the rename before anything
            // is deleted.
            if (    this.Design == null 
                 || FileIO.Exists(newDesignName) 
                 || !FileIO.Delete(this.Design.DesignName))
            {
                return false;
            }

            // The design is renamed in memory after the old file is gone, and SaveDesign then
            // writes it under the new name.
            this.Design.RenameDesign(newDesignName);

            return SaveDesign();
        }

        /// <summary>
        /// Deletes the design.
        /// </summary>
        /// <param name="designName">Name of the design.</param>
        /// <returns><c>true</c> if the design has been opened and deleted, <c>false</c> otherwise</returns>
        public bool DeleteDesign(string designName)
        {
            // The design is closed first whenever it is the one being deleted. It stays closed
            // even if the file deletion then fails.
            if (    this.Design != null 
                 && this.Design.DesignName == designName)
            {
                this.CloseDesign();
            }

            if (FileIO.Delete(designName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uploads the device configuration.
        /// </summary>
        /// <param name="backgroundMedia">The background media.</param>
        /// <param name="globalViewEnabled">If set to <c>true</c> then global view is enabled.</param>
        /// <param name="deviceConfig">The device configuration.</param>
        /// <param name="device">The device.</param>
        /// <param name="pixelDensityAverage">The pixel density average.</param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="optionsToUpload">The options to upload.</param>
        /// <returns>The state of update.</returns>
        public bool UploadDeviceConfiguration(BackgroundMedia backgroundMedia, bool globalViewEnabled, Device deviceConfig, DeviceInfo device, Tuple<double, double> pixelDensityAverage, int deviceID, DeviceOptionsToUploadFlag optionsToUpload)
        {
            // The upload always runs first, and the method always returns its status. The code
            // below only mirrors a static address change into the cached and the passed-in device
            // information.
            bool status = DeviceInterface.UploadDeviceConfiguration(backgroundMedia, globalViewEnabled, deviceConfig, device, pixelDensityAverage, deviceID, optionsToUpload);

            // Finds the cached entry by serial number, ignoring case. The result is -1 when the
            // device is not cached.
            int deviceIndex = this.networkDeviceList.DevicesList.FindIndex(x => x.SerialNumber.Equals(device.SerialNumber, StringComparison.CurrentCultureIgnoreCase));
            
            if (device.NetworkInformation == null)
            {
                return status;
            }

            if (deviceIndex == -1 || !status || string.IsNullOrEmpty(device.NetworkInformation.IPAddress))
            {
                return status;
            }

            if (   !this.networkDeviceList.DevicesList[deviceIndex].NetworkInformation.IPAddress.Equals(deviceConfig.Network.IPAddress) 
                 && !deviceConfig.Network.DHCP 
                 && !deviceConfig.Network.IPAddress.Equals("0.0.0.0"))
            {
                this.networkDeviceList.DevicesList[deviceIndex].NetworkInformation.IPAddress = deviceConfig.Network.IPAddress;
                device.NetworkInformation.IPAddress = deviceConfig.Network.IPAddress;
            }

            return status;
        }

        /// <summary>
        /// Downloads device configuration and saves it in the design.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="deviceInformation">The device information.</param>
        /// <returns><c>true</c> if configuration was saved, <c>false</c> otherwise.</returns>
        public bool DownloadAndSaveDeviceConfiguration(Device device, DeviceInfo deviceInformation)
        {
            // The downloaded device replaces its entry in the open design through EditDevice.
            // Nothing is saved here, so the change stays in memory until SaveDesign.
            Device deviceConfig = this.DownloadDeviceConfiguration(device, deviceInformation);
            if (deviceConfig != null)
            {
                this.Design.EditDevice(deviceConfig);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Downloads the device configuration.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="deviceInformation">The device information.</param>
        /// <returns>Device configuration.</returns>
        public Device DownloadDeviceConfiguration(Device device, DeviceInfo deviceInformation)
        {
            Device deviceConfig = DeviceInterface.DownloadDeviceConfiguration(device, deviceInformation);
            if (deviceConfig != null && deviceConfig.Name == string.Empty)
            {
                // A device whose downloaded name is empty is named after its serial number.
                deviceConfig.Name = deviceInformation.SerialNumber;
            }

            // Media size and monitor positions are rebuilt only with an open design that has a
            // selected background media. Otherwise the downloaded configuration is returned
            // unchanged apart from its name.
            if (   deviceConfig != null 
                && this.Design != null 
                && this.Design.GetSelectedBackgroundMedia() != null)
            {
                foreach (DeviceConfig config in deviceConfig.DeviceConfigList)
                {
                    // Configs with no enabled output, signalled by a negative index, keep their
                    // existing media info and are skipped.
                    int enabledOutputIndex = config.GetFirstEnabledOutputId();
                    if (enabledOutputIndex < 0)
                    {
                        continue;
                    }

                    OutputConfig outputConfig = config.OutputConfigList[enabledOutputIndex];

                    double widthMultiplier, heightMultiplier;

                    // Millimetres per source pixel, taken from the first enabled output. At 90 or
                    // 270 degrees the screen's height lies along the source width. Example: at 0
                    // degrees a 1210 mm wide screen over a source width of 1920 gives about 0.63
                    // mm per pixel.
                    if (outputConfig.OutputRotation == 0 || outputConfig.OutputRotation == 180)
                    {
                        widthMultiplier = outputConfig.MonitorConfig.MonitorInfo.ScreenWidthInMm / outputConfig.SourceRectangle.Width;
                        heightMultiplier = outputConfig.MonitorConfig.MonitorInfo.ScreenHeightInMm / outputConfig.SourceRectangle.Height;
                    }
                    else
                    {
                        widthMultiplier = outputConfig.MonitorConfig.MonitorInfo.ScreenHeightInMm / outputConfig.SourceRectangle.Width;
                        heightMultiplier = outputConfig.MonitorConfig.MonitorInfo.ScreenWidthInMm / outputConfig.SourceRectangle.Height;
                    }

                    // The media size is the reference input size times millimetres per pixel.
                    // Example: RefInputWidth 3840 times 0.63 gives a media width of about 2419 mm.
                    // Every output of the config is assumed to share the first enabled output's
                    // scale.
                    double width = config.InputSetting.RefInputWidth * widthMultiplier;
                    double height = config.InputSetting.RefInputHeight * heightMultiplier;

                    config.DeviceConfigMediaInfo = new DeviceConfigMediaInfo();
                    // The rectangle is anchored at 0, 0 and bounded by the minimum and maximum
                    // media sizes in millimetres that Utils reports.
                    config.DeviceConfigMediaInfo.MediaRectInMm = new SimpleRectangle(0, 0, width, height, Utils.GetMinimumMediaRectangleSize(UnitMeasurement.Millimeter), Utils.GetMaximumMediaRectangleSize(UnitMeasurement.Millimeter));
                    // Aspect lock is turned off because width and height come from separate
                    // multipliers and need not keep any ratio.
                    config.DeviceConfigMediaInfo.AspectRatioInfo.KeepAspectRatio = false;
                }

                // Runs after every config has its media info, because in SingleView the
                // positioning reads each config's DeviceConfigMediaInfo.MediaRectInMm.
                this.UpdateMonitorsPositionAndRotationAfterDownloadedConfig(deviceConfig.DeviceConfigList);
            }

            return deviceConfig;
        }

        /// <summary>
        /// Updates the monitors position and rotation after downloaded configuration.
        /// </summary>
        /// <param name="deviceConfigList">The device configuration list.</param>
        private void UpdateMonitorsPositionAndRotationAfterDownloadedConfig(ObservableCollection<DeviceConfig> deviceConfigList)
        {
            // For each config this picks the media rectangle and works out millimetres per input
            // pixel. In SingleView the rectangle is the config's own; otherwise it is the selected
            // background media converted to millimetres. It then places every linked output's
            // monitor.
            foreach (DeviceConfig config in deviceConfigList)
            {
                if (config != null)
                {
                    SimpleRectangle mediaRect;
                    if (this.Design.DesignMode == DesignMode.SingleView)
                    {
                        mediaRect = config.DeviceConfigMediaInfo.MediaRectInMm;
                    }
                    else
                    {
                        mediaRect = UnitMeasurementHelper.ConvertToUnitMeasurement(this.Design.GetSelectedBackgroundMedia().MediaRect, this.Design.PhysicalWall.UnitMeasurement, UnitMeasurement.Millimeter);
                    }

                    double mediaBorderX = mediaRect.Left;
                    double mediaBorderY = mediaRect.Top;

                    double mediaW = mediaRect.Width;
                    double mediaH = mediaRect.Height;

                    // Example: a media 2400 mm wide with RefInputWidth 3840 gives 0.625 mm per
                    // input pixel.
                    double widthMultiplier = mediaW / config.InputSetting.RefInputWidth;
                    double heightMultiplier = mediaH / config.InputSetting.RefInputHeight;

                    foreach (var output in config.OutputConfigList)
                    {
                        var monitorConfig = output.MonitorConfig;
                        // Unlinked outputs keep the position they already have. Only linked
                        // outputs follow their source rectangle.
                        if (!monitorConfig.OutputUnlinked)
                        {
                            double leftMonitorOffset, topMonitorOffset;

                            // Which bezel faces the wall's left and top edges depends on rotation.
                            // At 90 degrees these are bottom and left, at 180 right and bottom,
                            // and at 270 top and right. Every other value, 0 included, uses left
                            // and top.
                            switch (output.OutputRotation)
                            {
                                case 0:
                                default:
                                    leftMonitorOffset = monitorConfig.MonitorInfo.LeftBezelInMm;
                                    topMonitorOffset = monitorConfig.MonitorInfo.TopBezelInMm;
                                    break;
                                case 90:
                                    leftMonitorOffset = monitorConfig.MonitorInfo.BottomBezelInMm;
                                    topMonitorOffset = monitorConfig.MonitorInfo.LeftBezelInMm;
                                    break;
                                case 180:
                                    leftMonitorOffset = monitorConfig.MonitorInfo.RightBezelInMm;
                                    topMonitorOffset = monitorConfig.MonitorInfo.BottomBezelInMm;
                                    break;
                                case 270:
                                    leftMonitorOffset = monitorConfig.MonitorInfo.TopBezelInMm;
                                    topMonitorOffset = monitorConfig.MonitorInfo.RightBezelInMm;
                                    break;
                            }

                            // Position equals the scaled source offset plus the media origin minus
                            // the bezel, so the visible area lines up with the source. Example:
                            // source Left 1920 at 0.625 gives 1200; with the media at 100 mm and a
                            // 5 mm bezel the monitor is placed at 1295 mm.
                            monitorConfig.LeftPositionOnWallInMm = output.SourceRectangle.Left * widthMultiplier + mediaBorderX - leftMonitorOffset;
                            monitorConfig.TopPositionOnWallInMm = output.SourceRectangle.Top * heightMultiplier + mediaBorderY - topMonitorOffset;
                            monitorConfig.Rotation = output.OutputRotation;
                        }
                    }

                    // The layout type is recomputed after the positions of the config's outputs
                    // have changed.
                    config.UpdateLayoutType();
                }
            }
        }

        /// <summary>
        /// Starts the devices discovery.
        /// </summary>
        public void StartDevicesDiscovery()
        {
            // Does nothing while the monitor is already running, so the cache is not wiped in the
            // middle of a discovery.
            if (this.upnpMonitor != null
                && this.upnpMonitor.IsStarted)
            {
                return;
            }

            lock (devicesListSyncLock)
            {
                // Empties the device cache by refreshing it with an empty list. UpnpDevices is
                // then cleared too, so every device is reported again as new.
                this.networkDeviceList.RefreshDeviceList(new List<DeviceInfo>());
            }

            this.UpnpDevices.Clear();

            // This start path does not set deviceAddedDelegate. Events then notify only a delegate
            // recorded earlier by StartDeviceDiscoveryAsync.
            if (this.upnpMonitor == null)
            {
                this.upnpMonitor = new UpnpMonitor(this.OnUpnpMonitorEvent);
            }

            this.upnpMonitor.StartDevicesDiscovery();
        }

        /// <summary>
        /// Starts the device discovery.
        /// </summary>
        /// <param name="deviceAddedDelegate">The device added delegate.</param>
        public Task StartDeviceDiscoveryAsync(OnNewDeviceAdded deviceAddedDelegate)
        {
            // Same start logic on a thread-pool task, without clearing any cache. The delegate is
            // recorded only when the monitor is not already started, so calling this during a
            // running discovery keeps the previous delegate.
            return Task.Run(() =>
            {
                if (this.upnpMonitor != null
                    && this.upnpMonitor.IsStarted)
                {
                    return;
                }

                this.deviceAddedDelegate = deviceAddedDelegate;
                
                if (this.upnpMonitor == null)
                {
                    this.upnpMonitor = new UpnpMonitor(this.OnUpnpMonitorEvent);
                }

                this.upnpMonitor.StartDevicesDiscovery();
            });
        }

        /// <summary>
        /// Stops the devices discovery.
        /// </summary>
        public void StopDevicesDiscovery()
        {
            // Stops the monitor synchronously. GetDeviceInfoByIpAddress calls this before its
            // direct downloads.
            this.upnpMonitor.StopDevicesDiscovery();
        }

        /// <summary>
        /// Stops the devices discovery.
        /// </summary>
        public Task StopDevicesDiscoveryAsync()
        {
            // Same stop on a thread-pool task, so the caller can await it or leave it running.
            return Task.Run(() =>
            {
                this.upnpMonitor.StopDevicesDiscovery();
            });
        }

        /// <summary>
        /// Lives the set device output bezel.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <param name="right">The right.</param>
        /// <param name="bottom">The bottom.</param>
        /// <param name="deviceConfigName">Name of the device configuration.</param>
        /// <param name="outputIndex">The output index.</param>
        /// <param name="outputRotation">The output rotation.</param>
        /// <param name="deviceInfo">The device information.</param>
        /// <returns><c>true</c> if the device was reconfigured, <c>false</c> otherwise.</returns>
        public bool LiveSetDeviceOutputBezel(int left, int top, int right, int bottom, string deviceConfigName, int outputIndex, int outputRotation, DeviceInfo deviceInfo)
        {
            bool result = false;

            try
            {
                // The bezel command runs on a task, and result is written by the closure. The
                // answer is true only if the task finished within 7500 ms and the command reported
                // success.
                var runner = Task.Factory.StartNew(() =>
                {
                    result = DeviceInterface.SetBezelConfiguration(left, top, right, bottom, deviceConfigName, outputIndex, outputRotation, deviceInfo);
                });

                bool status = runner.Wait(7500);
                if (!status)
                {
                    runner.Dispose();
                }

                return status && result;
            }
            catch (Exception)
            {
                // An exception thrown inside the command comes out of Wait as an
                // AggregateException and ends here as false, like any other exception in this
                // method.
                return false;
            }
        }

        /// <summary>
        /// Gets the current device configuration.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        /// <returns>The device configuration if operation was succesfull, <c>null</c> otherwise.</returns>
        public DeviceConfig GetCurrentDeviceConfiguration(DeviceInfo deviceInfo)
        {
            // Passes straight through to DeviceInterface with no check on the design or the cache.
            return DeviceInterface.GetCurrentDeviceConfiguration(deviceInfo);
        }

        /// <summary>
        /// Gets the physical device configuration.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="deviceConfigurationName">Name of the device configuration.</param>
        /// <param name="device">The device to set.</param>
        /// <param name="wasOutputUnlinkedList">The output unlinked list.</param>
        /// <returns>The physical device configuration if the operation was succesfull, <c>null</c> otherwise.</returns>
        public DeviceConfig GetPhysicalDeviceConfiguration(DeviceInfo deviceInfo, string deviceConfigurationName, Device device, List<bool> wasOutputUnlinkedList)
        {
            // Downloads one configuration and, in SingleView, aligns its media rectangle with the
            // selected background media. It then recomputes monitor positions for that single
            // config.
            DeviceConfig physicalDeviceConfig = DeviceInterface.GetPhysicalDeviceConfiguration(deviceInfo, deviceConfigurationName, device);

            // Wrapped in a one-element collection because the positioning routine takes a
            // collection.
            ObservableCollection<DeviceConfig> configurationList = new ObservableCollection<DeviceConfig>()
            {
                physicalDeviceConfig
            };

            // Defaults are filled first so the next test always passes in SingleView. The media
            // rectangle is then replaced by the selected background media's rectangle in
            // millimetres, so monitors are placed relative to the current media.
            if (this.Design.DesignMode == DesignMode.SingleView && physicalDeviceConfig.DeviceConfigMediaInfo == null)
            {
                physicalDeviceConfig.SetDefaultMediaInfo();
            }

            if (this.Design.DesignMode == DesignMode.SingleView && physicalDeviceConfig.DeviceConfigMediaInfo != null)
            {
                physicalDeviceConfig.DeviceConfigMediaInfo.MediaRectInMm = UnitMeasurementHelper.ConvertToUnitMeasurement(this.Design.GetSelectedBackgroundMedia().MediaRect, this.Design.PhysicalWall.UnitMeasurement, UnitMeasurement.Millimeter);
            }

            if (!physicalDeviceConfig.IsSelected)
            {
                wasOutputUnlinkedList = new List<bool>() { false, false, false, false };
            }

            // Requires a config with the same name, compared ignoring case, in the given device.
            // It must have at least four outputs, because outputs 0 to 3 are read directly and
            // anything less throws.
            DeviceConfig previousConfig = device.DeviceConfigList
                .Where(devConfig => devConfig.Name.Equals(physicalDeviceConfig.Name, StringComparison.CurrentCultureIgnoreCase))
                .FirstOrDefault();
            List<SimpleRectangle> previousOutputRectList = new List<SimpleRectangle>();
            previousOutputRectList.Add(previousConfig.OutputConfigList[0].SourceRectangle);
            previousOutputRectList.Add(previousConfig.OutputConfigList[1].SourceRectangle);
            previousOutputRectList.Add(previousConfig.OutputConfigList[2].SourceRectangle);
            previousOutputRectList.Add(previousConfig.OutputConfigList[3].SourceRectangle);

            // Calls through SessionInstance, which returns this same shared object, so the call
            // acts on this.Design.
            SessionInstance.UpdateMonitorsPositionAndRotationAfterDownloadedConfig(configurationList);

            return physicalDeviceConfig;
        }

        /// <summary>
        /// Sets the physical device configuration.
        /// </summary>
        /// <param name="backgroundMedia">The background media.</param>
        /// <param name="globalViewEnabled">If set to <c>true</c> then global view is enabled.</param>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="inputPixelDensityAverage">The pixel density average.</param>
        /// <param name="deviceAssociationIndex">The device association index.</param>
        /// <param name="deviceConfigurationName">Name of the device configuration.</param>
        /// <param name="deviceConfig">The selected device configuration.</param>
        /// <returns><c>true</c> if the physical configuration was successfully set.</returns>
        public bool SetPhysicalDeviceConfiguration(BackgroundMedia backgroundMedia, bool globalViewEnabled, DeviceInfo deviceInfo, Tuple<double, double> inputPixelDensityAverage, int deviceAssociationIndex, string deviceConfigurationName, DeviceConfig deviceConfig)
        {
            // Passes straight through. Nothing in the session cache or the design is changed.
            return DeviceInterface.SetPhysicalDeviceConfiguration(backgroundMedia, globalViewEnabled, deviceInfo, inputPixelDensityAverage, deviceAssociationIndex, deviceConfigurationName, deviceConfig);
        }

        /// <summary>
        /// Called when [upnp monitor event] has been initiated.
        /// </summary>
        /// <param name="deviceSN">The device sn.</param>
        /// <param name="deviceIpAddress">The device ip address.</param>
        /// <param name="monitorEvent">The monitor event.</param>
        private void OnUpnpMonitorEvent(string deviceSN, string deviceIpAddress, UpnpMonitorEvent monitorEvent)
        {      
            // On DEVICE_ADDED, cached entries for the address are dropped and listeners are
            // notified. The MAC address is then fetched again, and the device information is
            // downloaded on a background task, with a second notification when it arrives.
            if (monitorEvent == UpnpMonitorEvent.DEVICE_ADDED)
            {
                lock (devicesListSyncLock)
                {
                    // Removing by address first means that whatever device now answers at this
                    // address is rebuilt from fresh data.
                    this.networkDeviceList.RemoveDeviceByIpAddress(deviceIpAddress);

                    NetworkInfo obj = this.UpnpDevices.Find(n => n.IPAddress == deviceIpAddress);
                    if (obj != null)
                    {
                        this.UpnpDevices.Remove(obj);
                    }
                }

                // The first notification reports the removal, so listeners can refresh before the
                // new information arrives.
                if (this.deviceAddedDelegate != null)
                {
                    this.deviceAddedDelegate();
                }

                if (this.UpnpDevices.Exists(u => u.IPAddress.Equals(deviceIpAddress)))
                {
                    return;
                }

                // The MAC address comes from a full device download and stays empty if that
                // download returns null.
                Device networkDevice = DeviceInterface.DownloadDevice(deviceIpAddress);
                string macAddress = string.Empty;
                if (networkDevice != null)
                {
                    macAddress = networkDevice.Network.MacAddress;
                }
          
                NetworkInfo netInfo = new NetworkInfo(deviceIpAddress, macAddress);

                // The address is recorded before the information download starts, so it already
                // counts as known while the download runs.
                this.UpnpDevices.Add(netInfo);

                // The information download runs off the event thread. The device is cached only
                // when the download succeeds; on failure the address stays in UpnpDevices with no
                // DeviceInfo.
                Task.Factory.StartNew(() =>
                {
                    DeviceInfo deviceInfo = DeviceInterface.DownloadDeviceInformation(netInfo);
                    if (deviceInfo != null)
                    {
                        lock (devicesListSyncLock)
                        {
                            this.networkDeviceList.AddDevice(deviceInfo);
                        }

                        // The delegate is the one StartDeviceDiscoveryAsync recorded. If discovery
                        // was started only through StartDevicesDiscovery it can be null, and then
                        // a console line is written instead.
                        if (this.deviceAddedDelegate != null)
                        {
                            this.deviceAddedDelegate();
                        }
                        else
                        {
                            Console.WriteLine("Should not happen !!");
                        }
                    }
                });
            }
            else if (monitorEvent == UpnpMonitorEvent.DEVICE_DELETED)
            {
                // On DEVICE_DELETED the device is looked up by serial number. Unknown serial
                // numbers are ignored.
                DeviceInfo device = null;
                
                lock (devicesListSyncLock)
                {
                    device = this.networkDeviceList.GetDeviceInfoBySerialNumber(deviceSN);
                }

                if (device != null)
                {
                    // wait a little be cause the device completly removed.
                    Thread.Sleep(4000);

                    // Removal happens only when Utils.IsIPAddressJoinable returns false after the
                    // 4000 ms wait. A device that still answers stays cached.
                    if (!Utils.IsIPAddressJoinable(device.NetworkInformation.IPAddress))
                    {
                        lock (devicesListSyncLock)
                        {
                            this.networkDeviceList.RemoveDeviceByIpAddress(device.NetworkInformation.IPAddress);

                            NetworkInfo obj = this.UpnpDevices.Find(n => n.IPAddress == device.NetworkInformation.IPAddress);
                            if (obj != null)
                            {
                                this.UpnpDevices.Remove(obj);
                            }
                        }

                        // Removals are reported through the same delegate as additions, so
                        // listeners handle both with one refresh.
                        if (this.deviceAddedDelegate != null)
                        {
                            this.deviceAddedDelegate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the last design name.
        /// </summary>
        public void SaveLastDesignName()
        {
            // Requires an open design, since it reads this.Design.DesignName, and stores that name
            // as the last design.
            this.mainSettingsHelper.SetLastDesignName(this.Design.DesignName);
        }

        /// <summary>
        /// Gets the last name of the design.
        /// </summary>
        /// <returns>Name of the last design.</returns>
        public string GetLastDesignName()
        {
            // A stored name is returned only if it still appears in DesignNameList, so it must
            // exist and pass validation. Reading that list can also move invalid files away;
            // otherwise the result is null.
            string designName = this.mainSettingsHelper.GetLastDesignName();

            if (designName != null && this.DesignNameList.Contains(designName))
            {
                return designName;
            }

            return null;
        }

        /// <summary>
        /// Gets the default monitor information.
        /// </summary>
        /// <returns>The default monitor information.</returns>
        public MonitorInfo GetDefaultMonitorInfo()
        {
            // The cached value is returned once set. SetDefaultMonitorInfo,
            // RenameMonitorManufacturer and EditMonitorInfo replace or change this cache.
            if (this.defaultMonitorInfo != null)
            {
                return this.defaultMonitorInfo;
            }

            string defaultMonitorManufacturer = this.mainSettingsHelper.GetDefaultMonitorManufacturer();
            string defaultMonitorModel = this.mainSettingsHelper.GetDefaultMonitorModel();

            // Indexing [0] requires a non-empty monitor database. The value assigned here is
            // overwritten by newDefaultMonitorInfo further down.
            this.defaultMonitorInfo = this.monitorDB[0];

            // Search order: first the exact Id "Manufacturer - Model", then the first monitor of
            // the same manufacturer, and finally the settings are reset to Generic / Default HD
            // with the DEFAULT_MONITOR_ID entry. Example: stored "Maker"/"M9" with only "Maker -
            // M1" present picks M1 and saves M1 as the model.
            MonitorInfo newDefaultMonitorInfo = this.monitorDB.Find(x => x.Id.Equals(defaultMonitorManufacturer + " - " + defaultMonitorModel, StringComparison.CurrentCultureIgnoreCase));

            if (newDefaultMonitorInfo == null)
            {
                newDefaultMonitorInfo = this.monitorDB.Find(x => x.Manufacturer.Equals(defaultMonitorManufacturer, StringComparison.CurrentCultureIgnoreCase));
                if (newDefaultMonitorInfo == null)
                {
                    this.mainSettingsHelper.SetDefaultMonitorManufacturer("Generic");
                    this.mainSettingsHelper.SetDefaultMonitorModel("Default HD");
                    newDefaultMonitorInfo = this.monitorDB.Find(x => x.Id.Equals(Constants.DEFAULT_MONITOR_ID, StringComparison.CurrentCultureIgnoreCase));
                }
                else
                {
                    this.mainSettingsHelper.SetDefaultMonitorModel(newDefaultMonitorInfo.Model);
                }
            }

            // The cache takes whatever the last search found. That is null only if the
            // DEFAULT_MONITOR_ID entry is also missing.
            this.defaultMonitorInfo = newDefaultMonitorInfo;

            return this.defaultMonitorInfo;
        }

        /// <summary>
        /// Sets the default monitor information.
        /// </summary>
        /// <param name="newDefaultMonitorInfo">The new default monitor information.</param>
        /// <returns><c>true</c> if  the defaultmonitor was changed, <c>false</c> otherwise.</returns>
        public bool SetDefaultMonitorInfo(MonitorInfo newDefaultMonitorInfo)
        {
            // Null input, or a blank manufacturer, leaves the default unchanged.
            if (newDefaultMonitorInfo == null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(newDefaultMonitorInfo.Manufacturer))
            {
                return false;
            }

            MonitorInfo monitorCandidate;

            // A blank model picks the first monitor of that manufacturer. Otherwise the exact Id
            // "Manufacturer - Model" is matched, ignoring case.
            if (string.IsNullOrWhiteSpace(newDefaultMonitorInfo.Model))
            {
                monitorCandidate = this.monitorDB.Find(x => x.Manufacturer.Equals(newDefaultMonitorInfo.Manufacturer, StringComparison.CurrentCultureIgnoreCase));
            }
            else
            {
                monitorCandidate = this.monitorDB.Find(x => x.Id.Equals(newDefaultMonitorInfo.Manufacturer + " - " + newDefaultMonitorInfo.Model, StringComparison.CurrentCultureIgnoreCase));
            }

            // The settings and the cache take the database entry, not the argument, so the stored
            // default always names a monitor that exists in monitorDB.
            if (monitorCandidate != null)
            {
                this.mainSettingsHelper.SetDefaultMonitorManufacturer(monitorCandidate.Manufacturer);
                this.mainSettingsHelper.SetDefaultMonitorModel(monitorCandidate.Model);

                this.defaultMonitorInfo = monitorCandidate;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds new monitor information.
        /// </summary>
        /// <param name="monitorInfo">The new monitor information.</param>
        /// <returns><c>true</c> if this monitor information was successfully added, <c>false</c> otherwise.</returns>
        public bool AddMonitorInfo(MonitorInfo monitorInfo)
        {
            // The database helper goes first. Only on success is the in-memory list reloaded, so
            // later lookups see the new entry; the default cache is not touched.
            if (!MonitorDBHelper.AddMonitorInfo(monitorInfo))
            {
                return false;
            }

            this.monitorDB = MonitorDBHelper.GetMonitorDB();

            return true;
        }

        /// <summary>
        /// Adds a new input setting.
        /// </summary>
        /// <param name="inputSetting">The input setting.</param>
        /// <returns>The operation status.</returns>
        public PowerWallStatus AddInputSetting(InputSetting inputSetting)
        {
            // Passes straight through, and no design is changed.
            return InputSettingsHelper.AddInputSetting(inputSetting);
        }

        /// <summary>
        /// Deletes the input settings.
        /// The designs that contains the input setting will be aborted
        /// </summary>
        /// <param name="inputSettingList">The input setting list.</param>
        /// <returns>The operation status.</returns>
        public PowerWallStatus DeleteInputSettings(List<InputSetting> inputSettingList)
        {
            // Deletion is refused while any design file uses one of the settings. The first design
            // that matches by FriendlyName, ignoring case, returns Used before anything is
            // deleted. The flag is always true, so |= simply sets the result to true.
            bool inputSettingWasDeletedFromDesign = true;

            foreach (WallDesign wallDesign in this.GetWallDesigns())
            {
                bool wallDesignNeedToBeSaved = false;

                foreach (var backgroundMedia in wallDesign.BackgroundMedias)
                {
                    foreach (var device in backgroundMedia.Devices)
                    {
                        foreach (DeviceConfig deviceConfig in device.DeviceConfigList)
                        {
                            if (inputSettingList.Find(j => j.FriendlyName.Equals(deviceConfig.InputSetting.FriendlyName, StringComparison.InvariantCultureIgnoreCase)) != null)
                            {
                                wallDesignNeedToBeSaved |= inputSettingWasDeletedFromDesign;
                                // break leaves only the config loop of the current device. The
                                // remaining devices are still scanned, which cannot change the
                                // result.
                                break;
                            }
                        }
                    }
                }

                if (wallDesignNeedToBeSaved)
                {
                    return PowerWallStatus.Used;
                }
            }

            // Reached only when no design file uses any of the settings. The helper then deletes
            // them by name.
            List<string> outputSettingNameList = new List<string>();

            foreach (var inputSetting in inputSettingList)
            {
                outputSettingNameList.Add(inputSetting.FriendlyName);
            }

            return InputSettingsHelper.DeleteUserInputSetting(outputSettingNameList);
        }

        /// <summary>
        /// Deletes the monitor information list.
        /// </summary>
        /// <param name="monitorIdList">The monitor identifier list.</param>
        /// <returns><c>true</c> if the monitor info list was succesfylly deleted, <c>false</c> otherwise</returns>
        public bool DeleteMonitorInfoList(List<string> monitorIdList)
        {
            // Monitors are removed from the database first. Every design output that used a
            // removed Id then gets the cached default monitor and a recomputed position, and each
            // affected design is saved.
            bool monitorInfoWasDeletedFromDesign = true;

            if (!MonitorDBHelper.DeleteMonitorInfoList(monitorIdList))
            {
                return false;
            }

            this.monitorDB = MonitorDBHelper.GetMonitorDB();

            foreach (WallDesign wallDesign in this.GetWallDesigns())
            {
                bool wallDesignNeedToBeSaved = false;

                foreach (var backgroundMedia in wallDesign.BackgroundMedias)
                {
                    // The media rectangle is converted to millimetres so the multipliers below
                    // give millimetres per input pixel.
                    SimpleRectangle mediaRect = UnitMeasurementHelper.ConvertToMillimeter(backgroundMedia.MediaRect, wallDesign.PhysicalWall.UnitMeasurement);

                    double mediaW = mediaRect.Width;
                    double mediaH = mediaRect.Height;

                    foreach (Device deviceConfig in backgroundMedia.Devices)
                    {
                        foreach (DeviceConfig config in deviceConfig.DeviceConfigList)
                        {
                            double widthMultiplier = mediaW / config.InputSetting.RefInputWidth;
                            double heightMultiplier = mediaH / config.InputSetting.RefInputHeight;

                            bool wasLayoutDetectableChanged = false;

                            foreach (var output in config.OutputConfigList)
                            {
                                MonitorInfo monitor = output.MonitorConfig.MonitorInfo;
                                // List.Contains compares Ids exactly, so an Id that differs only
                                // in case is not replaced.
                                if (monitorIdList.Contains(monitor.Id))
                                {
                                    // Every replaced output gets the same cached default object
                                    // instead of a copy.
                                    output.MonitorConfig.MonitorInfo = this.defaultMonitorInfo;
                                    wasLayoutDetectableChanged |= monitorInfoWasDeletedFromDesign;
                                    wallDesignNeedToBeSaved |= monitorInfoWasDeletedFromDesign;
                                    if (!output.MonitorConfig.OutputUnlinked)
                                    {
                                        // The position is the scaled source offset minus a bezel,
                                        // and no media origin is added. At 90 or 270 degrees the
                                        // top bezel is subtracted from left and the left bezel
                                        // from top. Example: source Left 960 at 0.625 gives 600,
                                        // minus a 5 mm bezel, so 595 mm.
                                        if (output.OutputRotation == 0 || output.OutputRotation == 180)
                                        {
                                            output.MonitorConfig.LeftPositionOnWallInMm = widthMultiplier * output.SourceRectangle.Left - output.MonitorConfig.MonitorInfo.LeftBezelInMm;
                                            output.MonitorConfig.TopPositionOnWallInMm = heightMultiplier * output.SourceRectangle.Top - output.MonitorConfig.MonitorInfo.TopBezelInMm;
                                        }
                                        else
                                        {
                                            output.MonitorConfig.LeftPositionOnWallInMm = widthMultiplier * output.SourceRectangle.Left - output.MonitorConfig.MonitorInfo.TopBezelInMm;
                                            output.MonitorConfig.TopPositionOnWallInMm = heightMultiplier * output.SourceRectangle.Top - output.MonitorConfig.MonitorInfo.LeftBezelInMm;
                                        }
                                    }
                                }
                            }

                            // The layout is recomputed only for configs where a monitor was
                            // actually replaced.
                            if (wasLayoutDetectableChanged)
                            {
                                config.UpdateLayoutType();
                            }
                        }
                    }
                }

                if (wallDesignNeedToBeSaved)
                {
                    // If the open design is affected, the reloaded copy replaces it. Any unsaved
                    // in-memory changes to the open design are therefore dropped.
                    if (this.Design != null && wallDesign.DesignName.Equals(this.Design.DesignName))
                    {
                        this.Design = wallDesign;
                    }

                    // The private overload writes the given design directly and returns nothing. A
                    // failed write only shows up in the log.
                    this.SaveDesign(wallDesign);
                }
            }

            return true;
        }

        /// <summary>
        /// Saves the design.
        /// </summary>
        /// <param name="wallDesign">Wall design to save.</param>
        private void SaveDesign(WallDesign wallDesign)
        {
            // Same serialization and unawaited write as the public SaveDesign, but for any design
            // and without the null and empty-name checks.
            string designJson = JsonSerializer.SerializeToString(wallDesign);

            Task saveTask = FileIO.SaveAsync(designJson, wallDesign.DesignName, true);
            saveTask.GetAwaiter().OnCompleted(() =>
            {
                if (saveTask.Status == TaskStatus.Faulted)
                {
                    string methodName = string.Format("{0} - {1}", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName());

                    log.Error(string.Format("{0} - {1}", methodName, "Unable to Save"));
                }
            });
        }

        /// <summary>
        /// Renames the monitor manufacturer.
        /// </summary>
        /// <param name="oldManufacturer">The old Manufacturer name.</param>
        /// <param name="newManufacturer">The new Manufacturer name.</param>
        /// <returns>operation state.</returns>
        public bool RenameMonitorManufacturer(string oldManufacturer, string newManufacturer)
        {
            // The database rename comes first, and nothing else runs if it fails. The default
            // cache and every design whose outputs use the old manufacturer are then updated, and
            // the changed designs are saved.
            bool operationSuccesful = true;

            if (!MonitorDBHelper.RenameMonitorManufacturer(oldManufacturer, newManufacturer))
            {
                return false;
            }

            this.monitorDB = MonitorDBHelper.GetMonitorDB();

            if (this.defaultMonitorInfo.Manufacturer.Equals(oldManufacturer))
            {
                // The cached object is changed in place and then looked up again by
                // SetDefaultMonitorInfo in the reloaded database, which also writes the new
                // manufacturer and model to the settings.
                this.defaultMonitorInfo.Manufacturer = newManufacturer;
                this.SetDefaultMonitorInfo(this.defaultMonitorInfo);
            }

            foreach (WallDesign wallDesign in this.GetWallDesigns())
            {
                bool wallDesignNeedToBeSaved = false;

                foreach (var backgroundMedia in wallDesign.BackgroundMedias)
                {
                    foreach (var device in backgroundMedia.Devices)
                    {
                        foreach (var config in device.DeviceConfigList)
                        {
                            foreach (var output in config.OutputConfigList)
                            {
                                // == compares exactly, so a manufacturer spelled with different
                                // case is not renamed in designs.
                                if (output.MonitorConfig.MonitorInfo.Manufacturer == oldManufacturer)
                                {
                                    output.MonitorConfig.MonitorInfo.Manufacturer = newManufacturer;
                                    wallDesignNeedToBeSaved |= operationSuccesful;
                                }
                            }
                        }
                    }
                }

                if (wallDesignNeedToBeSaved)
                {
                    if (this.Design != null && wallDesign.DesignName.Equals(this.Design.DesignName))
                    {
                        this.Design = wallDesign;
                    }
                    
                    this.SaveDesign(wallDesign);
                }
            }

            return true;
        }

        /// <summary>
        /// Renames the input setting.
        /// </summary>
        /// <param name="oldInputSettingName">Old name of the input setting.</param>
        /// <param name="newInptuSettingName">New name of the input setting.</param>
        /// <returns>the operation state.</returns>
        public PowerWallStatus RenameInputSetting(string oldInputSettingName, string newInptuSettingName)
        {
            bool operationSuccesful = true;

            // The helper's status is passed back unchanged on failure, and no design is touched in
            // that case.
            PowerWallStatus status = InputSettingsHelper.RenameInputSetting(oldInputSettingName, newInptuSettingName);
            if (status != PowerWallStatus.Success)
            {
                return status;
            }

            foreach (WallDesign wallDesign in this.GetWallDesigns())
            {
                bool wallDesignNeedToBeSaved = false;

                foreach (var backgroundMedia in wallDesign.BackgroundMedias)
                {
                    foreach (var device in backgroundMedia.Devices)
                    {
                        foreach (var deviceConfig in device.DeviceConfigList)
                        {
                            // string.Equals without a comparison argument is ordinal, so the match
                            // here is case-sensitive.
                            if (deviceConfig.InputSetting.FriendlyName.Equals(oldInputSettingName))
                            {
                                deviceConfig.InputSetting.FriendlyName = newInptuSettingName;
                                wallDesignNeedToBeSaved |= operationSuccesful;
                            }
                        }
                    }
                }

                if (wallDesignNeedToBeSaved)
                {
                    if (this.Design != null && wallDesign.DesignName.Equals(this.Design.DesignName))
                    {
                        this.Design = wallDesign;
                    }

                    this.SaveDesign(wallDesign);
                }
            }

            return PowerWallStatus.Success;
        }

        /// <summary>
        /// Edits the input setting information.
        /// </summary>
        /// <param name="originalInputSettingName">The original input setting name.</param>
        /// <param name="newInputSettingInfo">The new input setting information.</param>
        /// <returns>the operation state.</returns>
        public PowerWallStatus EditInputSettingInfo(string originalInputSettingName, InputSetting newInputSettingInfo)
        {
            bool operationSuccesful = true;

            // On success, every config that uses the original name gets its InputSetting fetched
            // again from the helper by the new FriendlyName, so it takes all the new values, not
            // only the name.
            PowerWallStatus status = InputSettingsHelper.EditInputSettingInfo(originalInputSettingName, newInputSettingInfo);
            if (status != PowerWallStatus.Success)
            {
                return status;
            }

            foreach (WallDesign wallDesign in this.GetWallDesigns())
            {
                bool wallDesignNeedToBeSaved = false;

                foreach (var backgroundMedia in wallDesign.BackgroundMedias)
                {
                    foreach (var device in backgroundMedia.Devices)
                    {
                        foreach (var deviceConfig in device.DeviceConfigList)
                        {
                            // The match is ordinal and case-sensitive, unlike the deletion check,
                            // which ignores case.
                            if (deviceConfig.InputSetting.FriendlyName.Equals(originalInputSettingName))
                            {
                                deviceConfig.InputSetting = InputSettingsHelper.GetInputSetting(newInputSettingInfo.FriendlyName);
                                wallDesignNeedToBeSaved |= operationSuccesful;
                            }
                        }
                    }
                }

                if (wallDesignNeedToBeSaved)
                {
                    if (this.Design != null && wallDesign.DesignName.Equals(this.Design.DesignName))
                    {
                        this.Design = wallDesign;
                    }

                    this.SaveDesign(wallDesign);
                }
            }

            return PowerWallStatus.Success;
        }

        /// <summary>
        /// Edits the monitor information.
        /// </summary>
        /// <param name="oldMonitorId">The old monitor identifier.</param>
        /// <param name="newMonitorInfo">The new monitor information.</param>
        /// <returns><c>true</c> if the monitor information was successfully edited, <c>false</c> otherwise.</returns>
        public bool EditMonitorInfo(string oldMonitorId, MonitorInfo newMonitorInfo)
        {
            // The database edit comes first and decides the result. The default monitor is then
            // reselected if it was the edited one, and every design output that used the old Id
            // gets the new information with a recomputed position.
            bool operationSuccesful = true;

            if (!MonitorDBHelper.EditMonitorInfo(oldMonitorId, newMonitorInfo))
            {
                return false;
            }

            this.monitorDB = MonitorDBHelper.GetMonitorDB();

            if (this.defaultMonitorInfo.Id.Equals(oldMonitorId))
            {
                // The return value is ignored. If the new information matches nothing in the
                // reloaded database, the cache keeps the old object.
                this.SetDefaultMonitorInfo(newMonitorInfo);
            }

            foreach (WallDesign wallDesign in this.GetWallDesigns())
            {
                bool wallDesignNeedToBeSaved = false;

                foreach (var backgroundMedia in wallDesign.BackgroundMedias)
                {
                    SimpleRectangle mediaRect = UnitMeasurementHelper.ConvertToMillimeter(backgroundMedia.MediaRect, wallDesign.PhysicalWall.UnitMeasurement);

                    double mediaW = mediaRect.Width;
                    double mediaH = mediaRect.Height;

                    foreach (var device in backgroundMedia.Devices)
                    {
                        foreach (var deviceConfig in device.DeviceConfigList)
                        {
                            bool wasLayoutDetectableChanged = false;

                            double widthMultiplier = mediaW / deviceConfig.InputSetting.RefInputWidth;
                            double heightMultiplier = mediaH / deviceConfig.InputSetting.RefInputHeight;

                            foreach (var output in deviceConfig.OutputConfigList)
                            {
                                if (output.MonitorConfig.MonitorInfo.Id == oldMonitorId)
                                {
                                    // Each output gets its own clone, so later edits to one
                                    // output's monitor do not leak into other outputs or into the
                                    // argument.
                                    output.MonitorConfig.MonitorInfo = newMonitorInfo.Clone();
                                    wasLayoutDetectableChanged |= operationSuccesful;
                                    wallDesignNeedToBeSaved |= operationSuccesful;
                                    if (!output.MonitorConfig.OutputUnlinked)
                                    {
                                        if (output.OutputRotation == 0 || output.OutputRotation == 180)
                                        {
                                            // The same position formula as in
                                            // DeleteMonitorInfoList: the scaled source offset
                                            // minus the bezel, with the top and left bezels
                                            // swapped at 90 or 270 degrees, and no media origin.
                                            output.MonitorConfig.LeftPositionOnWallInMm = widthMultiplier * output.SourceRectangle.Left - output.MonitorConfig.MonitorInfo.LeftBezelInMm;
                                            output.MonitorConfig.TopPositionOnWallInMm = heightMultiplier * output.SourceRectangle.Top - output.MonitorConfig.MonitorInfo.TopBezelInMm;
                                        }
                                        else
                                        {
                                            output.MonitorConfig.LeftPositionOnWallInMm = widthMultiplier * output.SourceRectangle.Left - output.MonitorConfig.MonitorInfo.TopBezelInMm;
                                            output.MonitorConfig.TopPositionOnWallInMm = heightMultiplier * output.SourceRectangle.Top - output.MonitorConfig.MonitorInfo.LeftBezelInMm;
                                        }
                                    }
                                }
                            }

                            if (wasLayoutDetectableChanged)
                            {
                                deviceConfig.UpdateLayoutType();
                            }
                        }
                    }
                }

                if (wallDesignNeedToBeSaved)
                {
                    if (this.Design != null && wallDesign.DesignName.Equals(this.Design.DesignName))
                    {
                        this.Design = wallDesign;
                    }

                    this.SaveDesign(wallDesign);
                }
            }

            return true;
        }

        /// <summary>
        /// Adds a new outputSetting.
        /// </summary>
        /// <param name="outputSetting">The output setting.</param>
        /// <returns>The operation status.</returns>
        public PowerWallStatus AddOutputSetting(OutputSetting outputSetting)
        {
            // Passes straight through, and no design is changed.
            return OutputDetailTimingsHelper.AddUserOutputSetting(outputSetting);
        }

        /// <summary>
        /// Deletes the output settings.
        /// The designs that contains the output setting will be aborted
        /// </summary>
        /// <param name="outputSettingList">The output setting list.</param>
        /// <returns>The operation status.</returns>
        public PowerWallStatus DeleteOutputSettings(List<OutputSetting> outputSettingList)
        {
            // Same guard as DeleteInputSettings, but it checks each output's DetailTimingsName
            // against the FriendlyName of each setting, ignoring case. The first design that uses
            // one returns Used.
            bool outputSettingWasDeletedFromDesign = true;

            foreach (WallDesign wallDesign in this.GetWallDesigns())
            {
                bool wallDesignNeedToBeSaved = false;

                foreach (var backgroundMedia in wallDesign.BackgroundMedias)
                {
                    foreach (var device in backgroundMedia.Devices)
                    {
                        foreach (var deviceConfig in device.DeviceConfigList)
                        {
                            foreach (var outputConfig in deviceConfig.OutputConfigList)
                            {
                                if (outputSettingList.Find(j => j.FriendlyName.Equals(outputConfig.DetailTimingsName, StringComparison.InvariantCultureIgnoreCase)) != null)
                                {
                                    wallDesignNeedToBeSaved |= outputSettingWasDeletedFromDesign;
                                    // break leaves only the output loop of the current config. The
                                    // scan carries on with the next config.
                                    break;
                                }
                            }
                        }
                    }
                }

                if (wallDesignNeedToBeSaved)
                {
                    return PowerWallStatus.Used;
                }
            }

            List<string> outputSettingNameList = new List<string>();

            foreach (var outputSetting in outputSettingList)
            {
                outputSettingNameList.Add(outputSetting.FriendlyName);
            }

            return OutputDetailTimingsHelper.DeleteUserOutputSetting(outputSettingNameList);
        }

        /// <summary>
        /// Renames the output setting.
        /// </summary>
        /// <param name="oldOutputSettingName">Old name of the output setting.</param>
        /// <param name="newInptuSettingName">New name of the output setting.</param>
        /// <returns>the operation state.</returns>
        public PowerWallStatus RenameOutputSetting(string oldOutputSettingName, string newInptuSettingName)
        {
            bool operationSuccesful = true;

            // On failure the helper's status is returned and no design is touched. On success,
            // timings names are matched ignoring case and renamed.
            PowerWallStatus status = OutputDetailTimingsHelper.RenameOutputSetting(oldOutputSettingName, newInptuSettingName);
            if (status != PowerWallStatus.Success)
            {
                return status;
            }

            foreach (WallDesign wallDesign in this.GetWallDesigns())
            {
                bool wallDesignNeedToBeSaved = false;

                foreach (var backgroundMedia in wallDesign.BackgroundMedias)
                {
                    foreach (var device in backgroundMedia.Devices)
                    {
                        foreach (var deviceConfig in device.DeviceConfigList)
                        {
                            foreach (var conf in deviceConfig.OutputConfigList)
                            {
                                if (conf.DetailTimingsName.Equals(oldOutputSettingName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    conf.DetailTimingsName = newInptuSettingName;
                                    wallDesignNeedToBeSaved |= operationSuccesful;
                                }
                            }
                        }
                    }
                }

                if (wallDesignNeedToBeSaved)
                {
                    if (this.Design != null && wallDesign.DesignName.Equals(this.Design.DesignName))
                    {
                        this.Design = wallDesign;
                    }

                    this.SaveDesign(wallDesign);
                }
            }

            return PowerWallStatus.Success;
        }

        /// <summary>
        /// Edits the output setting information.
        /// </summary>
        /// <param name="originalOutputSettingName">The original output setting name.</param>
        /// <param name="newOutputSettingInfo">The new output setting information.</param>
        /// <returns>the operation state.</returns>
        public PowerWallStatus EditOutputSettingInfo(string originalOutputSettingName, OutputSetting newOutputSettingInfo)
        {
            bool operationSuccesful = true;

            // Any helper failure is reported as Failure, not as the helper's own status. Only the
            // DetailTimingsName of matching outputs is updated in the designs.
            PowerWallStatus status = OutputDetailTimingsHelper.EditOutputSettingInfo(originalOutputSettingName, newOutputSettingInfo);
            if (status != PowerWallStatus.Success)
            {
                return PowerWallStatus.Failure;
            }

            foreach (WallDesign wallDesign in this.GetWallDesigns())
            {
                bool wallDesignNeedToBeSaved = false;

                foreach (var backgroundMedia in wallDesign.BackgroundMedias)
                {
                    foreach (var device in backgroundMedia.Devices)
                    {
                        foreach (var deviceConfig in device.DeviceConfigList)
                        {
                            foreach (var conf in deviceConfig.OutputConfigList)
                            {
                                if (conf.DetailTimingsName.Equals(originalOutputSettingName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    conf.DetailTimingsName = newOutputSettingInfo.FriendlyName;
                                    wallDesignNeedToBeSaved |= operationSuccesful;
                                }
                            }
                        }
                    }
                }

                if (wallDesignNeedToBeSaved)
                {
                    if (this.Design != null && wallDesign.DesignName.Equals(this.Design.DesignName))
                    {
                        this.Design = wallDesign;
                    }
                    
                    this.SaveDesign(wallDesign);
                }
            }

            return PowerWallStatus.Success;
        }

        /// <summary>
        /// Gets the monitor in design context list.
        /// </summary>
        /// <param name="monitorId">The monitor identifier.</param>
        /// <returns>List of MonitorInDesignContext.</returns>
        public List<MonitorInDesignContext> GetMonitorInDesignContextList(string monitorId)
        {
            // Collects one entry per output whose monitor Id matches, ignoring case, across every
            // design file on disk. The in-memory open design is not read, so changes that were not
            // saved are invisible here.
            List<MonitorInDesignContext> monitorInDesignContextList = new List<MonitorInDesignContext>();

            foreach (WallDesign wallDesign in this.GetWallDesigns())
            {
                foreach (var backgroundMedia in wallDesign.BackgroundMedias)
                {
                    foreach (var device in backgroundMedia.Devices)
                    {
                        foreach (var deviceConfig in device.DeviceConfigList)
                        {
                            foreach (var output in deviceConfig.OutputConfigList)
                            {
                                if (output.MonitorConfig.MonitorInfo.Id.Equals(monitorId, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    MonitorInDesignContext monitorInDesignContext = new MonitorInDesignContext();
                                    monitorInDesignContext.MonitorId = monitorId;
                                    monitorInDesignContext.DesignName = wallDesign.DesignName;
                                    monitorInDesignContext.MediaName = backgroundMedia.Name;
                                    monitorInDesignContext.DeviceName = device.Name;
                                    monitorInDesignContext.DeviceId = device.Id;
                                    monitorInDesignContext.OutputId = output.Id;
                                    monitorInDesignContextList.Add(monitorInDesignContext);
                                }
                            }
                        }
                    }
                }
            }

            return monitorInDesignContextList;
        }

        /// <summary>
        /// Gets the wall designs.
        /// </summary>
        /// <returns>Wall design list.</returns>
        private List <WallDesign> GetWallDesigns()
        {
            // Loads every .json design without validating it. Files that cannot be read, or that
            // are empty, are skipped, but a deserialization exception is not caught in this
            // method.
            List<WallDesign> wallDesignList = new List<WallDesign>();

            foreach (string fullPath in FileIO.GetDirectoryFiles(@"*.json"))
            {
                string name = System.IO.Path.GetFileName(fullPath);

                //This sub string is always succesful since we already check earlier if the file is .json
                string designName = name.Substring(0, name.LastIndexOf(@"."));
                string designJson = string.Empty;

                try
                {
                    designJson = FileIO.Load(designName);
                }
                catch
                {
                    continue;
                }

                if (designJson == string.Empty)
                {
                    continue;
                }

                WallDesign openedDesign = new WallDesign(designName, DesignMode.SingleView, null, null);
                // Each call returns newly deserialized objects, so changes a caller makes reach
                // disk only through the private SaveDesign.
                openedDesign = JsonSerializer.DeserializeFromString<WallDesign>(designJson);

                wallDesignList.Add(openedDesign);
            }

            return wallDesignList;
        }

        /// <summary>
        /// Starts the locate device.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        /// <returns><c>true</c> if the locate process has been able to start, <c>false</c> otherwise.</returns>
        public bool StartLocateDevice(DeviceInfo deviceInfo)
        {
            // On success the cache is refreshed through GetLiveDeviceInfo, and its result and
            // error are ignored. The out argument only reassigns this method's parameter, so the
            // caller's deviceInfo object is not replaced.
            if (DeviceInterface.StartLocateDevice(deviceInfo))
            {
                string error = "Unknown error";
                this.GetLiveDeviceInfo(deviceInfo.SerialNumber, out deviceInfo, out error);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops the locate device.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        /// <returns><c>true</c> if the locate process has been able to stop, <c>false</c> otherwise.</returns>
        public bool StopLocateDevice(DeviceInfo deviceInfo)
        {
            // Same pattern as StartLocateDevice: the cache is refreshed after a successful stop,
            // and the refresh result is ignored.
            if (DeviceInterface.StopLocateDevice(deviceInfo))
            {
                string error = "Unknown error";
                this.GetLiveDeviceInfo(deviceInfo.SerialNumber, out deviceInfo, out error);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Locks the device buttons.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        /// <returns><c>true</c> if the buttons are locked, <c>false</c> otherwise.</returns>
        public bool LockDeviceButtons(DeviceInfo deviceInfo)
        {
            // Same pattern: a successful lock is followed by a cache refresh whose outcome does
            // not affect the return value.
            if (DeviceInterface.LockDeviceButtons(deviceInfo))
            {
                string error = "Unknown error";
                this.GetLiveDeviceInfo(deviceInfo.SerialNumber, out deviceInfo, out error);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlocks the device buttons.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        /// <returns><c>true</c> if the buttons are unlocked, <c>false</c> otherwise.</returns>
        public bool UnlockDeviceButtons(DeviceInfo deviceInfo)
        {
            // Same pattern: a successful unlock is followed by a cache refresh whose outcome does
            // not affect the return value.
            if (DeviceInterface.UnlockDeviceButtons(deviceInfo))
            {
                string error = "Unknown error";
                this.GetLiveDeviceInfo(deviceInfo.SerialNumber, out deviceInfo, out error);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the device locate status.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        /// <returns>The device locate status, <c>true</c> means started, <c>false</c> means stopped, <c>null</c> means unknown.</returns>
        public bool? GetDeviceLocateStatus(DeviceInfo deviceInfo)
        {
            // Passes straight through. Null means the state is unknown, as the documentation above
            // describes.
            return DeviceInterface.GetDeviceLocateStatus(deviceInfo);
        }

        /// <summary>
        /// Gets the device buttons lock status.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        /// <returns>The device buttons lock status, <c>true</c> means locked, <c>false</c> means unlocked, <c>null</c> means unknown.</returns>
        public bool? GetDeviceButtonsLockStatus(DeviceInfo deviceInfo)
        {
            // Passes straight through, and the cache is not refreshed.
            return DeviceInterface.GetDeviceButtonsLockStatus(deviceInfo);
        }

        /// <summary>
        /// Sets the live device current input source.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="sourceItem">The source item.</param>
        /// <param name="error">The error.</param>
        /// <returns><c>true</c> if the input source was successfully set, <c>false</c> otherwise.</returns>
        public bool SetLiveDeviceCurrentInputSource(string serialNumber, InputSourceItem sourceItem, out string error)
        {
            try
            {
                // The device must already be cached. An unknown serial number returns "Resource
                // Not found" without contacting anything.
                DeviceInfo deviceInfo = this.networkDeviceList.GetDeviceInfoBySerialNumber(serialNumber);
                if (deviceInfo == null)
                {
                    error = "Resource Not found";

                    return false;
                }

                bool succeeded = false;
                string internalError = "Unknown error";

                var runner = Task.Factory.StartNew(() =>
                {
                    succeeded = DeviceInterface.SetDeviceCurrentInputSource(deviceInfo.NetworkInformation, sourceItem, out internalError);
                });

                // Waits at most 7500 ms. If the task has not finished, succeeded is still false,
                // so the caller gets internalError, which starts as "Unknown error".
                bool status = runner.Wait(7500);
                if (!status)
                {
                    runner.Dispose();
                }

                if (!succeeded)
                {
                    error = internalError;
                    return false;
                }

                this.GetLiveDeviceInfo(serialNumber, out deviceInfo, out internalError);
                // The refreshed cache entry gets the chosen source set directly. If the refresh
                // returns null, this line throws and the catch below reports "Unknown error".
                deviceInfo.InputSourcesInfo.CurrentSource = sourceItem;

                error = "OK";

                return true;
            }
            catch (Exception)
            {
                error = "Unknown error";
                return false;
            }
        }

        /// <summary>
        /// Livest the device show display information.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="error">The error.</param>
        /// <returns><c>true</c> if device is showing display info, <c>false</c> otherwise.</returns>
        public bool LiveDeviceShowDisplayInfo(string serialNumber, out string error)
        {
            try
            {
                // Same cache lookup, 7500 ms bounded command and refresh as
                // SetLiveDeviceCurrentInputSource, here for showing display information.
                DeviceInfo deviceInfo = this.networkDeviceList.GetDeviceInfoBySerialNumber(serialNumber);
                if (deviceInfo == null)
                {
                    error = "Resource Not found";

                    return false;
                }

                bool succeeded = false;
                string internalError = "Unknown error";

                var runner = Task.Factory.StartNew(() =>
                {
                    succeeded = DeviceInterface.DeviceShowDisplayInfo(deviceInfo.NetworkInformation, out internalError);
                });

                bool status = runner.Wait(7500);
                if (!status)
                {
                    runner.Dispose();
                }

                if (!succeeded)
                {
                    error = internalError;
                    return false;
                }

                this.GetLiveDeviceInfo(serialNumber, out deviceInfo, out internalError);

                error = "OK";

                return true;
            }
            catch (Exception)
            {
                error = "Unknown error";
                return false;
            }
        }

        /// <summary>
        /// Livest the device hide display information.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="error">The error.</param>
        /// <returns><c>true</c> if display info is hidden, <c>false</c> otherwise.</returns>
        public bool LiveDeviceHideDisplayInfo(string serialNumber, out string error)
        {
            try
            {
                // Same cache lookup, 7500 ms bounded command and refresh, here for hiding display
                // information.
                DeviceInfo deviceInfo = this.networkDeviceList.GetDeviceInfoBySerialNumber(serialNumber);
                if (deviceInfo == null)
                {
                    error = "Resource Not found";

                    return false;
                }

                bool succeeded = false;
                string internalError = "Unknown error";

                var runner = Task.Factory.StartNew(() =>
                {
                    succeeded = DeviceInterface.DeviceHideDisplayInfo(deviceInfo.NetworkInformation, out internalError);
                });

                bool status = runner.Wait(7500);
                if (!status)
                {
                    runner.Dispose();
                }

                if (!succeeded)
                {
                    error = internalError;
                    return false;
                }

                this.GetLiveDeviceInfo(serialNumber, out deviceInfo, out internalError);

                error = "OK";

                return true;
            }
            catch (Exception)
            {
                error = "Unknown error";
                return false;
            }
        }

        /// <summary>
        /// Gets the live device information.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="error">The error.</param>
        /// <returns><c>true</c> if operation was succesful, <c>false</c> otherwise.</returns>
        public bool GetLiveDeviceInfo(string serialNumber, out DeviceInfo deviceInfo, out string error)
        {
            // The cached entry supplies the network information for a fresh download, and the
            // downloaded result replaces the entry through UpdateDeviceInfo.
            deviceInfo = this.networkDeviceList.GetDeviceInfoBySerialNumber(serialNumber);
            if (deviceInfo == null)
            {
                error = "Resource Not found";

                return false;
            }

            deviceInfo = DeviceInterface.DownloadDeviceInformation(deviceInfo.NetworkInformation);

            this.networkDeviceList.UpdateDeviceInfo(deviceInfo);

            // error is "OK" exactly when the download returned information, and the boolean result
            // follows the same test.
            error = deviceInfo == null ? "Unknown error" : "OK";

            if (deviceInfo != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the device network configuration.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="newNetworkConfig">The new network configuration.</param>
        /// <returns><c>true</c> if the network config was changed, <c>false</c> otherwise.</returns>
        public bool SetDeviceNetworkConfig(string deviceId, NetworkConfig newNetworkConfig)
        {
            // Requires an open design and a non-null config. The device's whole Network object is
            // replaced and the design is saved.
            if (this.Design == null
                || newNetworkConfig == null)
            {
                return false;
            }

            Device device = this.Design.GetDevice(deviceId);

            if (device == null)
            {
                return false;
            }

            device.Network = newNetworkConfig;

            return SaveDesign();
        }

        /// <summary>
        /// Sets the monitor configuration.
        /// </summary>
        /// <param name="monitorConfig">The monitor configuration.</param>
        /// <returns><c>true</c> if the monitor config was changed, <c>false</c> otherwise.</returns>
        public bool SetMonitorConfig(MonitorConfig monitorConfig)
        {
            // Walks from the selected media to its selected device config and then to the output
            // whose MonitorConfig.Id matches. A missing link at any step returns false.
            if (this.Design == null)
            {
                return false;
            }

            BackgroundMedia selectedMedia = this.Design.GetSelectedBackgroundMedia();

            if (selectedMedia == null)
            {
                return false;
            }

            DeviceConfig selectedDeviceConfig = selectedMedia.GetSelectedDeviceConfig();

            if (selectedDeviceConfig == null)
            {
                return false;
            }

            OutputConfig selectedOututConfig = selectedDeviceConfig.OutputConfigList.FirstOrDefault(outputConfig => outputConfig.MonitorConfig.Id == monitorConfig.Id);
            if (selectedOututConfig == null)
            {
                return false;
            }

            // The whole MonitorConfig object is replaced by the argument, not copied field by
            // field, and the design is saved.
            selectedOututConfig.MonitorConfig = monitorConfig;

            return SaveDesign();
        }

        /// <summary>
        /// Sets the monitor position in mm.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="deviceConfigId">The device configuration identifier.</param>
        /// <param name="outpuId">The outpu identifier.</param>
        /// <param name="leftPositionInMm">The left position in mm.</param>
        /// <param name="topPositionInMm">The top position in mm.</param>
        /// <returns><c>true</c> if the monitor position was changed, <c>false</c> otherwise.</returns>
        public bool SetMonitorPositionInMm(string deviceId, int deviceConfigId, int outpuId, double leftPositionInMm, double topPositionInMm)
        {   
            // Delegates to the open design. Nothing is saved here, so the new position persists
            // only after a later SaveDesign.
            return this.Design.SetMonitorPosition(deviceId, deviceConfigId, outpuId, leftPositionInMm, topPositionInMm);
        }

        /// <summary>
        /// Sets the output rectangle.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="deviceConfigId">The device configuration identifier.</param>
        /// <param name="outpuId">The outpu identifier.</param>
        /// <param name="newSourceRect">The new source rect.</param>
        /// <returns><c>true</c> if the output rectangle was changed, <c>false</c> otherwise.</returns>
        public bool SetOutputRectangle(string deviceId, int deviceConfigId, int outpuId, SimpleRectangle newSourceRect)
        {
            // Delegates to the open design without saving.
            return this.Design.SetOutputRectangle(deviceId, deviceConfigId, outpuId, newSourceRect);
        }

        /// <summary>
        /// Sets the monitor arrangement.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="deviceConfigId">The device configuration identifier.</param>
        /// <param name="monitorArrangement">The monitor arrangement.</param>
        /// <returns><c>true</c> if the monitor arrangement was changed, <c>false</c> otherwise.</returns>
        public bool SetMonitorArrangement(string deviceId, int deviceConfigId, OutputLayout monitorArrangement)
        {
            // Delegates to the open design without saving.
            return this.Design.SetMonitorArrangement(deviceId, deviceConfigId, monitorArrangement);
        }

        /// <summary>
        /// Sets the selected output state.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="deviceConfigId">The device configuration identifier.</param>
        /// <param name="outputIndex">Index of the output.</param>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        /// <returns><c>true</c> if the output state was changed, <c>false</c> otherwise.</returns>
        public bool SetSelectedOutputState(string deviceId, int deviceConfigId, int outputIndex, bool isEnabled)
        {
            Device device = this.Design.GetDevice(deviceId);
            if (device == null)
            {
                return false;
            }

            DeviceConfig config = device.GetDeviceConfig(deviceConfigId);
            if (config == null)
            {
                return false;
            }

            // The output index must lie within the list. Example: with four outputs, index 4
            // returns false and nothing changes.
            if (outputIndex < 0 || outputIndex >= config.OutputConfigList.Count)
            {
                return false;
            }

            // The enabled state is set first, then the timings name is updated, then the config's
            // layout type is recomputed, and the design is saved last.
            config.OutputConfigList[outputIndex].Enabled = isEnabled;
            config.OutputConfigList[outputIndex].UpdateDetailTimingsName();
            config.UpdateLayoutType();
            
            return this.SaveDesign();
        }
    }
}
