/*
 * Exposes device operations as ServiceStack service methods, one per request type, picked by HTTP
 * verb (Get, Put, Delete, Post) and request DTO. Most handlers first check
 * Session.SessionInstance.IsSessionActive and answer Forbidden when no session is active. The six
 * setters from SetDeviceNetworkConfig onward skip that check and call the session directly. Every
 * handler hands its work to the shared Session.SessionInstance singleton or its Design, and wraps
 * the outcome in a MyResponse holding a success flag, an HTTP status, a message and an optional
 * payload. Handlers with a try block turn an IndexOutOfRangeException into NotFound. The upload
 * and physical-configuration handlers first compute a scale factor from the design's background
 * medias.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using QH2GOLogger;
using MinoVan;
using IxriRio.ServiceModel.Routes.BackgroundMediaRoute;
using IxriRio.ServiceModel.DeviceRoute;
using SelraVio;
using SelraVio.JsonObjects;
using ServiceStack;

// ReSharper disable once CheckNamespace

namespace IxriRio.ServiceInterface
{
    /// <summary>
    /// Derives from ServiceStack's Service, so each public verb-named method is routed by its
    /// request DTO type. The class has no fields, so all state read or changed here lives in
    /// Session.SessionInstance and its Design.
    /// </summary>
    public class DeviceService : Service
    {
        /// <summary>
        /// Builds the config list for a new device and returns its id. It starts from the default
        /// device configs and, only when the request names some, keeps just the defaults whose Name
        /// matches one of them, ignoring case. Example: defaults A, B, C and selected names "b" and
        /// "c" leave B and C, and B becomes selected and applied. When SelectedDeviceConfigsNames
        /// is null, every default is kept and no flags are changed here.
        /// </summary>
        public object Post(AddDevice request)
        {
            // Log prefix used by every log line in this handler. The request type name in
            // parentheses tells apart the several Put and Get overloads that share a method name.
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            // Design belongs to the session, so this check must come before any Design access.
            // Without an active session the handler returns Forbidden with a null payload.
            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error, null);
            }

            //Handle which configurations to Add to device
            List<DeviceConfig> deviceConfigs = MiscSettingsHelper.GetDefaultDeviceConfigs();

            if (request.SelectedDeviceConfigsNames != null)
            {
                var currentAppliedConfigs = Session.SessionInstance.Design.GetSelectedBackgroundMedia();
                //Delete configs that are not among the selected names
                foreach (var deviceConfig in deviceConfigs.ToList())
                {
                    // Find returns the first selected name equal to this config's Name under
                    // invariant-culture case-insensitive comparison, or null when none matches.
                    // Duplicate names in the request make no difference.
                    var tempList = request.SelectedDeviceConfigsNames.Find(selectedDeviceConfig => selectedDeviceConfig.Equals(deviceConfig.Name, StringComparison.InvariantCultureIgnoreCase));

                    if (tempList == null)
                    {
                        // Removing items from deviceConfigs inside the loop works only because the
                        // loop walks the ToList() copy. Enumerating the list itself while removing
                        // would throw InvalidOperationException.
                        deviceConfigs.Remove(deviceConfig);
                    }
                }

                // No default matched any requested name. The request is rejected as BadRequest
                // before Design.AddDevice is called, so nothing is added.
                if (deviceConfigs.Count == 0)
                {
                    this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + "Unable to Add");
                    return new MyResponse<string>(false, HttpStatusCode.BadRequest, "Unable to Add", null);
                }

                //Set first registered config as selected and currently applied
                deviceConfigs.First().IsSelected = true;
                // Both flags go on the first surviving config, so the order returned by
                // GetDefaultDeviceConfigs decides which config becomes active.
                deviceConfigs.First().IsCurrentlyApplied = true;
            }

            // Design.AddDevice returns the new device's id. The next check treats String.Empty as
            // a failed add.
            var deviceId = Session.SessionInstance.Design.AddDevice(request.DeviceName, deviceConfigs);

            // A non-empty id is returned as the payload. An empty id produces InternalServerError
            // with a null payload.
            if (deviceId != String.Empty)
            {
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<string>(true, HttpStatusCode.OK, "OK", deviceId);
            }
            this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + "Unable to Add");
            return new MyResponse<string>(false, HttpStatusCode.InternalServerError, "Unable to Add", null);
        }

        /// <summary>
        /// Normalises every output of every submitted device config from its named detail timings.
        /// It then applies the edited device to the design and re-syncs background media info.
        /// Outputs whose timing name resolves to nothing keep the width, height and refresh rate
        /// sent by the caller.
        /// </summary>
        public object Put(EditDevice request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error);
            }

            try
            {
                // Walks the request's own objects and changes them in place, so the values written
                // below are part of what EditDevice later receives.
                foreach (var dconfig in request.DeviceConfigList)
                {
                    foreach (var outputConfig in dconfig.OutputConfigList)
                    {
                        // A null result is skipped rather than treated as an error, so unknown
                        // timing names pass through unchanged.
                        var outputDetailTimings = OutputDetailTimingsHelper.GetDetailTimingsFromName(outputConfig.DetailTimingsName);

                        if (outputDetailTimings != null)
                        {
                            outputConfig.DestinationRectangle.Width = (double)outputDetailTimings.Width;
                            outputConfig.DestinationRectangle.Height = (double)outputDetailTimings.Height;
                            // The cast to double comes before the division, so fractional rates
                            // survive. For example, 59940 mHz becomes 59.94 Hz rather than 59, and
                            // 60000 mHz becomes 60.0.
                            outputConfig.RefreshRate = (double)outputDetailTimings.Refresh_mHz / 1000;
                        }
                    }
                }

                // EditDevice must run before RestoreActiveBackgroundMediaInfo so the restore sees
                // the updated device configs.
                Session.SessionInstance.Design.EditDevice(request);
                //call to fix source selections based on DeviceConfig changes
                Session.SessionInstance.Design.RestoreActiveBackgroundMediaInfo();
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<string>(true, HttpStatusCode.OK, "OK");
            }
            catch (IndexOutOfRangeException)
            {
                // Only IndexOutOfRangeException is mapped to NotFound. Other exceptions from the
                // timing lookup or the design calls leave this handler.
                this.Log("PowerwallServiceLogger").Fatal(fullMethodName + @" - " + "Resource Not found");
                return new MyResponse<string>(false, HttpStatusCode.NotFound, "Resource Not found");
            }

        }

        /// <summary>
        /// Returns the design's device for DeviceId. The Exited line is logged before GetDevice
        /// runs inside the constructor arguments, so it also appears when the lookup then throws
        /// and NotFound is returned.
        /// </summary>
        public object Get(GetDevice request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<Device>(false, HttpStatusCode.Forbidden, error, null);
            }

            try
            {
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new
                    MyResponse<Device>(true, HttpStatusCode.OK, "OK", Session.SessionInstance.Design.GetDevice(request.DeviceId));
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal(fullMethodName + @" - " + "Resource Not found");
                return new
                    MyResponse<Device>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        /// <summary>
        /// Deletion goes through Session.DeleteDevice rather than Design. Its boolean result
        /// separates success (OK) from a failed delete (InternalServerError).
        /// </summary>
        public object Delete(DeleteDevice request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error);
            }

            try
            {
                // True means the session removed the device. False produces "Unable to Delete"
                // with status 500.
                if (Session.SessionInstance.DeleteDevice(request.DeviceId))
                {
                    this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                    return new
                        MyResponse<string>(true, HttpStatusCode.OK, "OK");
                }
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + "Unable to Delete");
                return new
                    MyResponse<string>(false, HttpStatusCode.InternalServerError, "Unable to Delete");
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal(fullMethodName + @" - " + "Resource Not found");
                return new
                    MyResponse<string>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        /// <summary>
        /// Marks a device as selected through Design.SelectDevice. A false result is reported as
        /// "Unable to Edit" with InternalServerError.
        /// </summary>
        public object Put(SelectDevice request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error);
            }

            try
            {
                if (Session.SessionInstance.Design.SelectDevice(request.DeviceId))
                {
                    this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                    return new
                        MyResponse<string>(true, HttpStatusCode.OK, "OK");
                }
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + "Unable to Edit");
                return new
                    MyResponse<string>(false, HttpStatusCode.InternalServerError, "Unable to Edit");
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal(fullMethodName + @" - " + "Resource Not found");
                return new
                    MyResponse<string>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        /// <summary>
        /// Adds a config built from the session's default monitor info to an existing device and
        /// returns the updated device. In SingleView mode the new config is also placed at the
        /// wall's top-left corner: its first monitor is positioned so the visible area starts at
        /// wall origin, then media info and every output rectangle are reset to the default media
        /// rect. In other modes, or when the add returns a negative result, the device is stored
        /// without placement.
        /// </summary>
        public object Put(AddDeviceConfiguration request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<Device>(false, HttpStatusCode.Forbidden, error);
            }

            try
            {
                // GetDevice is inside the try, so an IndexOutOfRangeException from an unknown id
                // becomes NotFound.
                var device = Session.SessionInstance.Design.GetDevice(request.DeviceId);
                // The result is used as the new config's index in GetDeviceConfig below. A
                // negative value skips the placement block.
                int addDeviceResult = device.AddDeviceConfig(Session.SessionInstance.GetDefaultMonitorInfo());
                if (addDeviceResult >= 0 
                    && Session.SessionInstance.Design.DesignMode == DesignMode.SingleView)
                {
                    // placing the device config at the top left corner of the wall
                    var newConfig = device.GetDeviceConfig(addDeviceResult);
                    // The first output is the anchor for wall placement, so the new config needs
                    // at least one output.
                    var firstOutput = newConfig.OutputConfigList[0];
                    var monitorConfig = firstOutput.MonitorConfig;
                    double monitorOffsetInMM_X;
                    double monitorOffsetInMM_Y;
                    // Picks which two bezels face the wall's left and top edges once the output is
                    // rotated. Example: at 90 degrees with bottom bezel 12 mm and left bezel 8 mm,
                    // the X offset is 12 and the Y offset is 8.
                    switch (firstOutput.OutputRotation)
                    {
                        case 0:
                            monitorOffsetInMM_X = monitorConfig.MonitorInfo.LeftBezelInMm;
                            monitorOffsetInMM_Y = monitorConfig.MonitorInfo.TopBezelInMm;
                            break;
                        case 90:
                            monitorOffsetInMM_X = monitorConfig.MonitorInfo.BottomBezelInMm;
                            monitorOffsetInMM_Y = monitorConfig.MonitorInfo.LeftBezelInMm;
                            break;
                        case 180:
                            monitorOffsetInMM_X = monitorConfig.MonitorInfo.RightBezelInMm;
                            monitorOffsetInMM_Y = monitorConfig.MonitorInfo.BottomBezelInMm;
                            break;
                        case 270:
                            monitorOffsetInMM_X = monitorConfig.MonitorInfo.TopBezelInMm;
                            monitorOffsetInMM_Y = monitorConfig.MonitorInfo.RightBezelInMm;
                            break;
                        // Any rotation other than 0, 90, 180 or 270 uses the same bezels as 0.
                        default:
                            monitorOffsetInMM_X = monitorConfig.MonitorInfo.LeftBezelInMm;
                            monitorOffsetInMM_Y = monitorConfig.MonitorInfo.TopBezelInMm;
                            break;
                    }
                    // The positions are negated so the monitor's outer frame starts left of and
                    // above the origin by the bezel widths. Continuing the 90 degree example, left
                    // becomes -12 mm and top becomes -8 mm.
                    newConfig.OutputConfigList[0].MonitorConfig.LeftPositionOnWallInMm = -monitorOffsetInMM_X;
                    newConfig.OutputConfigList[0].MonitorConfig.TopPositionOnWallInMm = -monitorOffsetInMM_Y;
                    // Runs only after the first monitor's position has been written.
                    newConfig.UpdateMonitorArrangement(0, 0);

                    // resetting output to default rect
                    newConfig.SetDefaultMediaInfo();
                    // Read after SetDefaultMediaInfo so it holds the freshly reset default. The
                    // same rect is then given to both the output reset and the output arrangement.
                    var DefaultMediaRect = newConfig.DeviceConfigMediaInfo.MediaRectInMm;
                    newConfig.ResetAllOutputRectangles(DefaultMediaRect);
                    newConfig.UpdateOutputArrangement(DefaultMediaRect, 0, 0);
                }
                // Runs on every non-throwing path, including negative add results and
                // non-SingleView designs, so the device changed by AddDeviceConfig is always
                // written back.
                Session.SessionInstance.Design.EditDevice(device);
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<Device>(true, HttpStatusCode.OK, "OK", device);
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal(fullMethodName + @" - " + "Resource Not found");
                return new MyResponse<Device>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        /// <summary>
        /// Enables or disables one output, addressed by device id, config id and output index,
        /// through the session. Success carries a true payload. Failure returns InternalServerError
        /// with no payload.
        /// </summary>
        public object Put(SetSelectedOutputState request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, error);
            }

            try
            {
                if (Session.SessionInstance.SetSelectedOutputState(request.DeviceId, request.DeviceConfigId, request.OutputIndex, request.IsEnabled))
                {
                    this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                    return new
                        MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
                }
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + "Unable to Edit");
                return new
                    MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Edit");
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal(fullMethodName + @" - " + "Resource Not found");
                return new
                    MyResponse<bool>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        /// <summary>
        /// Switches which config is current on a design device, stores the device again and returns
        /// it.
        /// </summary>
        public object Put(SetDeviceCurrentConfiguration request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<Device>(false, HttpStatusCode.Forbidden, error);
            }

            try
            {
                var device = Session.SessionInstance.Design.GetDevice(request.DeviceId);
                // This changes the device object fetched just above. The following EditDevice call
                // writes that changed object back into the design.
                device.SetDeviceCurrentConfig(request.DeviceConfigurationId);
                Session.SessionInstance.Design.EditDevice(device);
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<Device>(true, HttpStatusCode.OK, "OK", device);
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal(fullMethodName + @" - " + "Resource Not found");
                return new MyResponse<Device>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        /// <summary>
        /// Removes one config from a device, writes the device back and then restores active
        /// background media info. The restore runs after EditDevice so it works on the stored
        /// device without the deleted config.
        /// </summary>
        public object Delete(DeleteDeviceConfiguration request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<Device>(false, HttpStatusCode.Forbidden, error);
            }

            try
            {
                var device = Session.SessionInstance.Design.GetDevice(request.DeviceId);
                device.DeleteDeviceConfig(request.DeviceConfigurationId);
                Session.SessionInstance.Design.EditDevice(device);
                //call to fix source selections based on DeviceConfig changes
                Session.SessionInstance.Design.RestoreActiveBackgroundMediaInfo();
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<Device>(true, HttpStatusCode.OK, "OK", device);
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal(fullMethodName + @" - " + "Resource Not found");
                return new MyResponse<Device>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        /// <summary>
        /// Selects a device config in the design, then fetches the device afterwards so the
        /// response shows the new selection.
        /// </summary>
        public object Put(SelectDeviceConfiguration request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<Device>(false, HttpStatusCode.Forbidden, error);
            }

            try
            {
                Session.SessionInstance.Design.SelectDeviceConfig(request.DeviceId, request.DeviceConfigurationId);
                var device = Session.SessionInstance.Design.GetDevice(request.DeviceId);
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<Device>(true, HttpStatusCode.OK, "OK", device);
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal(fullMethodName + @" - " + "Resource Not found");
                return new MyResponse<Device>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        /// <summary>
        /// Pushes every design device's configuration to the physical unit mapped to it by
        /// DeviceAssociation. Devices are handled background by background. The first device whose
        /// lookup or upload fails ends the request with Forbidden and that device's serial number
        /// appended. Uploads already done earlier in this call are not undone here.
        /// </summary>
        public object Put(UploadDevice request)
        {

            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" +
                                 request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error);
            }

            // The scale factor needs at least one background whose first device has a config.
            // Average on an empty list throws InvalidOperationException.
            var widthConversions = new List<double>();
            var heightConversions = new List<double>();

            foreach (var background in Session.SessionInstance.Design.BackgroundMedias)
            {
                if (background.Devices != null && background.Devices.Count > 0 && background.Devices[0].DeviceConfigList !=null && background.Devices[0].DeviceConfigList.Count > 0)
                {
                    // Each qualifying background adds one ratio: its first device's first config
                    // reference input size over the background's media rect size. Other devices
                    // and configs of that background are not sampled.
                    heightConversions.Add(background.Devices[0].DeviceConfigList[0].InputSetting.RefInputHeight / background.MediaRect.Height);
                    widthConversions.Add(background.Devices[0].DeviceConfigList[0].InputSetting.RefInputWidth / background.MediaRect.Width);
                }
            }
           
            // The tuple is ordered height first, then width. Example: height ratios 1080/540 = 2.0
            // and 1080/1080 = 1.0 average to 1.5 as Item1.
            var scaleFactor = new Tuple<double, double>(heightConversions.Average(), widthConversions.Average());
           
            // True only in MultiViews mode. This flag is passed with every upload in this call.
            var LineModeActiveTemp = (Session.SessionInstance.Design.DesignMode == DesignMode.MultiViews ? true : false);

            foreach (var background in Session.SessionInstance.Design.BackgroundMedias)
            {
                // The ToArray snapshot fixes which devices are visited for this background during
                // the uploads.
                var devicesTemp = background.Devices.ToArray();
                for (var deviceTemp = 0; deviceTemp < devicesTemp.Length; deviceTemp++)
                {
                    var device = devicesTemp[deviceTemp];
                    // Finds the association whose key equals the device id. With no match,
                    // FirstOrDefault yields the default pair, whose Value is the value type's
                    // default.
                    var deviceSerialNumber =
                        request.DeviceAssociation.FirstOrDefault(
                        x => x.Key.Equals(device.Id)).Value;
                    // counter becomes the device id's position in the association keys'
                    // enumeration order. Example: keys d1, d2, d3 and device d2 give forced 0, 1,
                    // 2 and counter 1. An id not among the keys leaves counter at 0.
                    var counter = 0;
                    var forced = -1;
                    foreach (var dev in request.DeviceAssociation.Keys.ToList())
                    {
                        forced++;
                        if (device.Id == dev)
                        {
                            counter = forced;
                        }
                    }

                    // A null device info fails the request just like a failed upload, and the
                    // short-circuit skips the upload call.
                    var tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(deviceSerialNumber);
                    //7 Send Configuration
                    if (tempInfo != null && Session.SessionInstance.UploadDeviceConfiguration(background, LineModeActiveTemp, device, tempInfo, scaleFactor, counter, request.OptionsToUpload))
                    {
                        // Logged after each successful device, so one request can write several
                        // Exited lines.
                        this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                    }
                    else
                    {
                        const string error = @"Unable to Apply configuration on device ";
                        this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                        return new MyResponse<string>(false, HttpStatusCode.Forbidden, error + deviceSerialNumber);
                    }
                }
            }
            // Reached only when every device of every background was uploaded, or when there were
            // no devices at all.
            return new MyResponse<string>(true, HttpStatusCode.OK, "OK", "Upload Successful");
        }

        /// <summary>
        /// Reads the configuration back from the physical unit with the given serial number, using
        /// the design device as the base. It returns the resulting device. There is no try block
        /// here, so exceptions from these lookups leave the handler unchanged.
        /// </summary>
        public object Put(DownloadDevice request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<Device>(false, HttpStatusCode.Forbidden, error);
            }

            Device device = Session.SessionInstance.Design.GetDevice(request.DeviceId);
            DeviceInfo tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(request.DeviceSerialNumber);
            
            // Either an unknown design device or an unknown serial number gives the same "Resource
            // Not found" message, sent with Forbidden rather than NotFound.
            if (device == null || tempInfo == null)
            {
                const string error = @"Resource Not found";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<Device>(false, HttpStatusCode.Forbidden, error);
            }

            // A null result means the download failed and is reported as "Unable to Download
            // Configuration".
            Device deviceToReturn = Session.SessionInstance.DownloadDeviceConfiguration(device, tempInfo);

            if (deviceToReturn != null)
            {
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<Device>(true, HttpStatusCode.OK, "OK", deviceToReturn);
            }
            else
            {
                const string error = @"Unable to Download Configuration";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<Device>(false, HttpStatusCode.Forbidden, error);
            }            
        }

        /// <summary>
        /// Sends left, top, right and bottom bezel values to one output of a live device, which is
        /// found by serial number. The output is identified by config name, output index and
        /// rotation. The values are forwarded unchanged; no range is checked here.
        /// </summary>
        public object Put(LiveModeSetBezel request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error);
            }

            var tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(request.DeviceSerialNumber);
            if (tempInfo == null)
            {
                const string error = @"Resource Not found";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error);
            }

            //3. SEND NUMBERS TO LIVE DEVICE
            if (Session.SessionInstance.LiveSetDeviceOutputBezel(request.Left, request.Top, request.Right, request.Bottom, request.DeviceConfigName, request.OutputIndex, request.OutputRotation, tempInfo))
            {
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<string>(true, HttpStatusCode.OK, "OK", "Set bezel Successful");
            }
            // The failure message is the one this handler returns when LiveSetDeviceOutputBezel
            // reports false.
            this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + "Unable to Set Line Mode");
            return new MyResponse<string>(false, HttpStatusCode.Forbidden, "Unable to Set Line Mode");
        }

        /// <summary>
        /// Reads the current configuration from the live device with the given serial number. An
        /// unknown serial returns Forbidden before the try block is entered.
        /// </summary>
        public object Get(GetCurrentDeviceConfiguration request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<DeviceConfig>(false, HttpStatusCode.Forbidden, "No Active Design");
            }

            var tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(request.DeviceSerialNumber);
            if (tempInfo == null)
            {
                const string error = @"Resource Not found";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error);
            }

            try
            {
                // Logged before GetCurrentDeviceConfiguration runs inside the response
                // constructor, so it also appears when that call throws and NotFound is returned.
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new
                    MyResponse<DeviceConfig>(true, HttpStatusCode.OK, "OK", Session.SessionInstance.GetCurrentDeviceConfiguration(tempInfo));
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal(fullMethodName + @" - " + "Resource Not found");
                return new
                    MyResponse<DeviceConfig>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        /// <summary>
        /// Reads a named configuration from the live device. The design device is passed along,
        /// together with WasOutputUnlinkedList, so the session can shape the result against it.
        /// </summary>
        public object Get(GetPhysicalDeviceConfiguration request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<DeviceConfig>(false, HttpStatusCode.Forbidden, "No Active Design");
            }
            //Get Design Device to strip last part of device config
            var designDevice = Session.SessionInstance.Design.GetDevice(request.DeviceId);

            // The design device was fetched above, outside the try, so an IndexOutOfRangeException
            // from that lookup is not mapped to NotFound.
            var tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(request.DeviceSerialNumber);
            if (tempInfo == null)
            {
                const string error = @"Resource Not found";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error);
            }

            try
            {
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new
                    MyResponse<DeviceConfig>(true, HttpStatusCode.OK, "OK", Session.SessionInstance.GetPhysicalDeviceConfiguration(tempInfo, request.DeviceConfigurationName, designDevice, request.WasOutputUnlinkedList
                    ));
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal(fullMethodName + @" - " + "Resource Not found");
                return new
                    MyResponse<DeviceConfig>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        /// <summary>
        /// Applies one named design config to the live device given by serial number. It computes
        /// the same scale factor and line-mode flag as the upload handler. Only selected
        /// backgrounds and, inside them, selected devices are searched. The first device config
        /// whose Name equals request.Name triggers exactly one SetPhysicalDeviceConfiguration call,
        /// and its result ends the request.
        /// </summary>
        public object Put(SetPhysicalDeviceConfiguration request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" +
                                 request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<DeviceConfig>(false, HttpStatusCode.Forbidden, "No Active Design");
            }

            //Check if device exists
            var tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(request.DeviceSerialNumber);
            if (tempInfo == null)
            {
                const string error = @"Resource Not found";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, error);
            }

            //Calculate Scale Factor
            var widthConversions = new List<double>();
            // The same precondition as the upload handler applies: at least one background must
            // qualify, or Average throws InvalidOperationException.
            var heightConversions = new List<double>();

            foreach (var background in Session.SessionInstance.Design.BackgroundMedias)
            {
                if (background.Devices != null && background.Devices.Count > 0 && background.Devices[0].DeviceConfigList != null && background.Devices[0].DeviceConfigList.Count > 0)
                {
                    heightConversions.Add(background.Devices[0].DeviceConfigList[0].InputSetting.RefInputHeight / background.MediaRect.Height);
                    widthConversions.Add(background.Devices[0].DeviceConfigList[0].InputSetting.RefInputWidth / background.MediaRect.Width);
                }
            }

            var scaleFactor = new Tuple<double, double>(heightConversions.Average(), widthConversions.Average());
            var LineModeActiveTemp = (Session.SessionInstance.Design.DesignMode == DesignMode.MultiViews ? true : false);

            //Loop on Sync monitors
            foreach (var background in Session.SessionInstance.Design.BackgroundMedias)
            {
                if (background.IsSelected)
                {
                    foreach (var device in background.Devices)
                    {
                        if (device.IsSelected)
                        {
                            // Same key-position lookup as in the upload handler: the device id's
                            // index among the association keys, or 0 when it is absent.
                            var counter = 0;
                            var forced = -1;
                            foreach (var dev in request.DeviceAssociation.Keys.ToList())
                            {
                                forced++;
                                if (device.Id == dev)
                                {
                                    counter = forced;
                                }
                            }

                            foreach (var deviceConfig in device.DeviceConfigList)
                            {
                                // This is an ordinal, case-sensitive comparison, unlike the
                                // case-insensitive name match in AddDevice.
                                if (deviceConfig.Name == request.Name)
                                {
                                    // The live device info comes from the request's serial number,
                                    // not from this design device. The request is also passed
                                    // whole, next to the config name taken from it.
                                    if (Session.SessionInstance.SetPhysicalDeviceConfiguration(background, LineModeActiveTemp, tempInfo, scaleFactor, counter, request.DeviceConfigurationName, request))
                                    {
                                        this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                                        return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
                                    }
                                    else
                                    {
                                        const string error = @"Unable to Apply configuration on device ";
                                        this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                                        return new
                                            MyResponse<bool>(false, HttpStatusCode.Forbidden, error);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when no selected background holds a selected device with a config named
            // request.Name.
            const string errorResult = @"Unable to Apply configuration on device ";
            this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + errorResult);
            return new MyResponse<string>(false, HttpStatusCode.Forbidden, errorResult);
        }

        //Start Locate device according to a given serial number
        public object Put(StartLocateDevice request)
        {
            //11. Start Locate
            if (!Session.SessionInstance.IsSessionActive)
            {
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, "No Active Design");
            }
            try
            {
                // The lookup result goes straight to StartLocateDevice without a null check.
                // Unlike the logged handlers, this one writes no log lines. A false result becomes
                // InternalServerError.
                var tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(request.DeviceSerialNumber);
                if (Session.SessionInstance.StartLocateDevice(tempInfo))
                {
                    return new MyResponse<string>(true, HttpStatusCode.OK, "OK");
                }
                return new MyResponse<string>(false, HttpStatusCode.InternalServerError, "Unable to start locate device");
            }
            catch (IndexOutOfRangeException)
            {
                // An IndexOutOfRangeException from the lookup or the locate call is mapped to
                // NotFound. Any other exception leaves the handler.
                return new MyResponse<string>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        //Stop Locate device according to a given serial number
        public object Delete(StopLocateDevice request)
        {
            // Mirrors the start-locate handler: session check, serial lookup, then
            // StopLocateDevice, with false reported as InternalServerError.
            if (!Session.SessionInstance.IsSessionActive)
            {
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, "No Active Design");
            }
            try
            {
                // As in the start handler, a failed lookup is passed on to the session unchecked.
                var tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(request.DeviceSerialNumber);
                if (Session.SessionInstance.StopLocateDevice(tempInfo))
                {
                    return new MyResponse<string>(true, HttpStatusCode.OK, "OK");
                }
                return new MyResponse<string>(false, HttpStatusCode.InternalServerError, "Unable to stop locate device");
            }
            catch (IndexOutOfRangeException)
            {
                return new MyResponse<string>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        //lock buttons of device according to a given deviceSerial number
        public object Put(LockDeviceButtons request)
        {
            //13a. Lock Device Buttons
            if (!Session.SessionInstance.IsSessionActive)
            {
                // The no-session message here reads "No Active Design", while the logged handlers
                // use "No Active Session".
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, "No Active Design");
            }
            try
            {
                // The device info is given to LockDeviceButtons without a null check. A false
                // result becomes "Unable to lock device buttons" with status 500.
                var tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(request.DeviceSerialNumber);
                if (Session.SessionInstance.LockDeviceButtons(tempInfo))
                {
                    return new MyResponse<string>(true, HttpStatusCode.OK, "OK");
                }
                return new MyResponse<string>(false, HttpStatusCode.InternalServerError, "Unable to lock device buttons");
            }
            catch (IndexOutOfRangeException)
            {
                return new MyResponse<string>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        //Unlock buttons of device according to a given deviceSerial number
        public object Delete(UnlockDeviceButtons request)
        {
            //13b. Unlock Device Buttons
            if (!Session.SessionInstance.IsSessionActive)
            {
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, "No Active Design");
            }
            try
            {
                // Mirrors the lock handler but calls UnlockDeviceButtons. Success and failure are
                // reported the same way.
                var tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(request.DeviceSerialNumber);
                if (Session.SessionInstance.UnlockDeviceButtons(tempInfo))
                {
                    return new MyResponse<string>(true, HttpStatusCode.OK, "OK");
                }
                return new MyResponse<string>(false, HttpStatusCode.InternalServerError, "Unable to unlock device buttons");
            }
            catch (IndexOutOfRangeException)
            {
                return new MyResponse<string>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        //get Locate status from device according to a given deviceSerial number
        public object Get(GetDeviceLocateStatus request)
        {
            //15. Get Locate Status
            if (!Session.SessionInstance.IsSessionActive)
            {
                return new MyResponse<bool?>(false, HttpStatusCode.Forbidden, "No Active Design");
            }
            try
            {
                var tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(request.DeviceSerialNumber);
                // The payload is a nullable bool returned as-is from GetDeviceLocateStatus, and
                // success is reported whenever that call returns. Unlike the command handlers, no
                // false result is turned into an error here.
                return new MyResponse<bool?>(true, HttpStatusCode.OK, "OK", Session.SessionInstance.GetDeviceLocateStatus(tempInfo));
            }
            catch (IndexOutOfRangeException)
            {
                return new MyResponse<bool?>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        //get buttons lock status from device according to a given deviceSerial number
        public object Get(GetDeviceButtonsLockStatus request)
        {
            //17. Get Device Buttons Lock Status
            if (!Session.SessionInstance.IsSessionActive)
            {
                return new MyResponse<bool?>(false, HttpStatusCode.Forbidden, "No Active Design");
            }
            try
            {
                var tempInfo = Session.SessionInstance.GetDeviceInfoBySerialNumber(request.DeviceSerialNumber);
                // Same shape as the locate-status query: the nullable lock state from
                // GetDeviceButtonsLockStatus becomes the payload with OK.
                return new MyResponse<bool?>(true, HttpStatusCode.OK, "OK", Session.SessionInstance.GetDeviceButtonsLockStatus(tempInfo));
            }
            catch (IndexOutOfRangeException)
            {
                return new MyResponse<bool?>(false, HttpStatusCode.NotFound, "Resource Not found");
            }
        }

        public object Put(SetDeviceCurrentInputSource request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error);
            }

            // SetLiveDeviceCurrentInputSource gets the serial number plus the whole request, and
            // reports failure through its return value. The error text it writes to error2 becomes
            // the response message as-is.
            string error2;
            // On failure this handler returns without an error log line; only the session's
            // message reaches the caller.
            if (!Session.SessionInstance.SetLiveDeviceCurrentInputSource(request.DeviceSerialNumber, request, out error2))
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error2);

            return new MyResponse<string>(true, HttpStatusCode.OK, "OK");
        }

        public object Put(DeviceShowDisplayInfo request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error);
            }

            // Same pattern as the input-source handler: the session's boolean decides the status,
            // and error2 is forwarded as the Forbidden message.
            string error2;
            if (!Session.SessionInstance.LiveDeviceShowDisplayInfo(request.DeviceSerialNumber, out error2))
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error2);

            return new MyResponse<string>(true, HttpStatusCode.OK, "OK");
        }

        public object Put(DeviceHideDisplayInfo request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error);
            }

            // Counterpart of the show handler, calling LiveDeviceHideDisplayInfo with the same
            // error forwarding.
            string error2;            
            if (!Session.SessionInstance.LiveDeviceHideDisplayInfo(request.DeviceSerialNumber, out error2))
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, error2);

            return new MyResponse<string>(true, HttpStatusCode.OK, "OK");
        }

        public object Get(GetDeviceInfo request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" + request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            if (!Session.SessionInstance.IsSessionActive)
            {
                const string error = @"No Active Session";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<SelraVio.InputSourcesInfo>(false, HttpStatusCode.Forbidden, "No Active Session");
            }

            DeviceInfo dev;
            string error2;
            // GetLiveDeviceInfo fills either dev on success or error2 on failure. The error is
            // logged and returned with Forbidden, and on success dev becomes the payload.
            if (!Session.SessionInstance.GetLiveDeviceInfo(request.DeviceSerialNumber, out dev, out error2))
            {
                this.Log("PowerwallServiceLogger").Error(fullMethodName + " - " + error2);
                return new MyResponse<DeviceInfo>(false, HttpStatusCode.Forbidden, error2);
            }                

            return new MyResponse<DeviceInfo>(true, HttpStatusCode.OK, "OK", dev);
        }

        public object Put(SetDeviceNetworkConfig request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" +
                                 request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");
            // This handler and the five after it skip the session check. The request is passed
            // whole, next to its DeviceId, and a false result becomes InternalServerError.
            if (Session.SessionInstance.SetDeviceNetworkConfig(request.DeviceId, request))
            {
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
            }
            else
            {
                const string error = @"Unable to Apply configuration on device ";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, error);
            }
        }

        public object Put(SetMonitorConfig request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" +
                                 request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");
            // The whole request goes to SetMonitorConfig, and its boolean picks between OK with a
            // true payload and status 500.
            if (Session.SessionInstance.SetMonitorConfig(request))
            {
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
            }
            else
            {
                const string error = @"Unable to Apply configuration on device ";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, error);
            }
        }

        public object Put(SetMonitorPositionInMm request)
        {

            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" +
                                 request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");
            // Moves the monitor tied to one output of one device config to the given left and top
            // wall position in millimetres.
            if (Session.SessionInstance.SetMonitorPositionInMm(request.DeviceId, request.DeviceConfigId, request.AssociatedOutputId, request.LeftInMm, request.TopInMm))
            {
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
            }
            else
            {
                const string error = @"Unable to Apply configuration on device ";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, error);
            }
        }

        public object Put(SetOutputRectangle request)
        {

            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" +
                                 request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");
            // The request itself carries the rectangle, so it is passed both for its ids and as
            // the rectangle argument.
            if (Session.SessionInstance.SetOutputRectangle(request.DeviceId, request.DeviceConfigId, request.OutputId, request))
            {
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
            }
            else
            {
                const string error = @"Unable to Apply configuration on device ";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, error);
            }
        }

        /// <summary>
        /// Applies a batch of output rectangles. The request is enumerated as tuples whose four
        /// items fill SetOutputRectangle's device id, config id, output id and rectangle
        /// parameters.
        /// </summary>
        public object Put(SetListOfOutputRectangle request)
        {

            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" +
                                 request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");

            var result = true;
            foreach (var item in request)
            {
                // A failure does not stop the loop, so every item is attempted. Example: with
                // three items where only the second fails, all three calls run and the response is
                // InternalServerError. Items that succeeded stay applied.
                if (!Session.SessionInstance.SetOutputRectangle(item.Item1, item.Item2, item.Item3, item.Item4))
                {
                    result = false;
                }
            }

            if (result)
            {
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
            }
            else
            {
                const string error = @"Unable to Apply configuration on device ";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, error);
            }
        }

        public object Put(SetMonitorArrangement request)
        {
            var fullMethodName = Utils.GetCurrentAssemblyAndClassName() + " - " + Utils.GetCurrentMethodName() + "(" +
                                 request.GetType().Name + ")";
            this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Entered");
            // Replaces one device config's monitor arrangement through the session. The boolean
            // result picks between OK and InternalServerError, as in the other setters.
            if (Session.SessionInstance.SetMonitorArrangement(request.DeviceId, request.DeviceConfigId, request.MonitorArrangement))
            {
                this.Log("PowerwallServiceLogger").Debug(fullMethodName + " - " + "Exited");
                return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
            }
            else
            {
                const string error = @"Unable to Apply configuration on device ";
                this.Log("PowerwallServiceLogger").Error(fullMethodName + @" - " + error);
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, error);
            }
        }
    }
}
