/*
 * Serves monitor, input-setting, output-setting, timing, device-configuration and source-media
 * settings through ServiceStack. There is one handler per request DTO type, chosen by HTTP verb
 * and parameter type. Each handler builds a label for logging, logs entry, and delegates to either
 * the static Session.SessionInstance or a static helper class. It then logs exit and wraps the
 * result in a MyResponse that carries a success flag, an HttpStatusCode, a message, a payload and
 * a PowerWallStatus. The handlers share no fields, so any shared state sits behind
 * Session.SessionInstance and the helpers. Every handler catches any exception from its delegate
 * call and answers with a failure MyResponse instead of letting it propagate.
 */
using MinoVan;
using SelraVio;
using QH2GOLogger;

using ServiceStack;
using IxriRio.ServiceModel;
using System.Collections.Generic;
using System.Net;

namespace IxriRio.ServiceInterface
{
    /// <summary>
    /// Derives from the ServiceStack Service base, which sends a request to the public method whose
    /// name matches the HTTP verb (Get, Put, Post, Delete) and whose parameter type matches the
    /// request DTO. The Get and Put overloads therefore coexist as long as each DTO type appears
    /// once per verb. All methods return object, so each one can hand back a MyResponse with
    /// whatever type argument it builds.
    /// </summary>
    public class SettingsService : Service
    {
        /// <summary>
        /// Reads the default monitor from the session and returns it as the payload. Nothing on the
        /// request is read beyond its type name.
        /// </summary>
        public object Get(SettingsRoute.GetDefaultMonitorInfo request)
        {
            // Built before the try, so a failure here leaves the method as an exception rather
            // than a failure MyResponse. The last part is the request's simple type name, here
            // GetDefaultMonitorInfo, which gives a label of the form "<assembly and class> -
            // <method>(GetDefaultMonitorInfo)". Every log line below uses that label as its
            // prefix.
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                // The Entered and Exited Debug lines bracket the delegate call. An Entered line
                // followed by neither Exited nor Fatal means the call has not returned.
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // Whatever the session returns, including null, is passed through unchecked as the
                // payload with success true.
                MonitorInfo monitorinfoobj = Session.SessionInstance.GetDefaultMonitorInfo();
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                // Read handlers send PowerWallStatus.Default; only handlers whose delegate returns
                // a PowerWallStatus forward a specific value.
                return new MyResponse<MonitorInfo>(true, System.Net.HttpStatusCode.OK, "OK", monitorinfoobj, PowerWallStatus.Default);
            }
            catch (System.Exception ex)
            {
                // The Fatal line identifies the handler only through methodname. The client gets
                // success false, InternalServerError and a null payload.
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<MonitorInfo>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Stores the posted monitor as the default. The session reports the outcome as a bool, so
        /// there is no PowerWallStatus to forward, and Default is sent in every branch.
        /// </summary>
        public object Put(SettingsRoute.SetDefaultMonitorInfo request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // The request DTO is cast to MonitorInfo before being handed over. If that cast
                // throws, the catch below answers with "Server error" rather than "Unable to
                // Edit".
                if (Session.SessionInstance.SetDefaultMonitorInfo((MonitorInfo)request))
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    return new MyResponse<bool>(true, System.Net.HttpStatusCode.OK, "OK", true, PowerWallStatus.Default);
                }
                else
                {
                    // A false return from the session is logged at Error level. This keeps a
                    // refused update apart from an exception, which is logged at Fatal.
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Edit"));
                    return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Edit", false, PowerWallStatus.Default);
                }

            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", false, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Returns every output detail timing from OutputDetailTimingsHelper. This handler and the
        /// next read from static helpers rather than through Session.SessionInstance.
        /// </summary>
        public object Get(SettingsRoute.GetOutputDetailTimings request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // The helper's list is sent as the payload unchanged; an empty list still produces
                // success true and OK.
                List<OutputSetting> outputdetailtimings = OutputDetailTimingsHelper.GetAllDetailTimings(); ;
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                return new MyResponse<List<OutputSetting>>(true, System.Net.HttpStatusCode.OK, "OK", outputdetailtimings, PowerWallStatus.Default);
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<List<OutputSetting>>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Returns only the timing names as strings, from the same helper class as the full timing
        /// list above, rather than whole OutputSetting objects.
        /// </summary>
        public object Get(SettingsRoute.GetOutputDetailTimingsNames request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                List<string> outputdetailtimingnames = OutputDetailTimingsHelper.GetOutputDetailTimingNames(); ;
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                return new MyResponse<List<string>>(true, System.Net.HttpStatusCode.OK, "OK", outputdetailtimingnames, PowerWallStatus.Default);
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<List<string>>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Returns the monitor list from MonitorDBHelper as List&lt;MonitorInfo&gt;. An empty list
        /// is returned as an OK response, not as a failure.
        /// </summary>
        public object Get(SettingsRoute.GetMonitorDB request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                List<MonitorInfo> monitorDBobj = MonitorDBHelper.GetMonitorDB(); ;
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                return new MyResponse<List<MonitorInfo>>(true, System.Net.HttpStatusCode.OK, "OK", monitorDBobj, PowerWallStatus.Default);
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<List<MonitorInfo>>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Looks up design-context entries for request.MonitorId through the session. No check is
        /// made on MonitorId here, so an unknown id yields whatever list, or exception, the session
        /// produces.
        /// </summary>
        public object Get(SettingsRoute.GetMonitorInDesignContextList request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // The session's list goes straight into the payload, with no filtering or copying
                // in this method.
                List<MonitorInDesignContext> monitorIdList = Session.SessionInstance.GetMonitorInDesignContextList(request.MonitorId);

                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                return new MyResponse<List<MonitorInDesignContext>>(true, System.Net.HttpStatusCode.OK, "OK", monitorIdList, PowerWallStatus.Default);
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<List<MonitorInfo>>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Adds a new monitor through the session. The success payload is null, so the client
        /// learns the outcome only from the flag, the status code and the message.
        /// </summary>
        public object Post(SettingsRoute.AddMonitorInfo request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // The cast to MonitorInfo happens inside the try, so a failed conversion is
                // reported as "Server error".
                if (Session.SessionInstance.AddMonitorInfo((MonitorInfo)request))
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    return new MyResponse<List<MonitorInfo>>(true, System.Net.HttpStatusCode.OK, "OK", null, PowerWallStatus.Default);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Add"));
                    // A false from AddMonitorInfo becomes "Unable to Add" with
                    // InternalServerError. PowerWallStatus stays Default because the session call
                    // returns only a bool.
                    return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Add", null, PowerWallStatus.Default);
                }
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Adds an input setting. The session returns a PowerWallStatus, and only Success counts as
        /// success; every other value takes the "Unable to Add" branch.
        /// </summary>
        public object Post(SettingsRoute.AddInputSetting request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // The status is kept in a local so the same value can both choose the branch and
                // be sent back to the client.
                PowerWallStatus status = Session.SessionInstance.AddInputSetting((InputSetting)request);
                if (status == PowerWallStatus.Success)
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    // The session's status is forwarded in both branches, so on failure the client
                    // sees which PowerWallStatus was reported. Only the catch branch, which has no
                    // status, falls back to Default.
                    return new MyResponse<bool>(true, System.Net.HttpStatusCode.OK, "OK", true, status);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Add"));
                    return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Add", false, status);
                }
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Runs on the Post verb but removes input settings. The request is cast to
        /// List&lt;InputSetting&gt;, and the whole list goes to the session in one call, so a
        /// single status covers every entry.
        /// </summary>
        public object Post(SettingsRoute.DeleteInputSetting request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // For an empty list, the outcome depends entirely on what DeleteInputSettings
                // returns; this method adds no check of its own.
                PowerWallStatus status = Session.SessionInstance.DeleteInputSettings((List<InputSetting>)request);
                if (status == PowerWallStatus.Success)
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    // Success returns true as the payload together with the forwarded Success
                    // status.
                    return new MyResponse<bool>(true, System.Net.HttpStatusCode.OK, "OK", true, status);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Delete"));
                    return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Delete", false, status);
                }
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }
        
        /// <summary>
        /// Passes OriginalInputSettingName as a separate argument alongside the InputSetting cast
        /// from the same request DTO. Only Success from the session counts as success.
        /// </summary>
        public object Put(SettingsRoute.EditInputSettingInfo request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // Both arguments come from one request object, so the original name and the new
                // values always arrive together.
                PowerWallStatus status = Session.SessionInstance.EditInputSettingInfo(request.OriginalInputSettingName, (InputSetting)request);
                if (status == PowerWallStatus.Success)
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    return new MyResponse<bool>(true, System.Net.HttpStatusCode.OK, "OK", true, status);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Edit"));
                    return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Edit", false, status);
                }

            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Adds an output setting the same way AddInputSetting adds an input setting. Success is
        /// the only accepted status, and the session's status is forwarded whether the call
        /// succeeds or fails.
        /// </summary>
        public object Post(SettingsRoute.AddOutputSetting request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // The request is cast to OutputSetting inside the try, so a conversion failure
                // lands in the catch branch below.
                PowerWallStatus status = Session.SessionInstance.AddOutputSetting((OutputSetting)request);
                if (status == PowerWallStatus.Success)
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    return new MyResponse<bool>(true, System.Net.HttpStatusCode.OK, "OK", true, status);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Add"));
                    return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Add", false, status);
                }
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                // The output-setting handlers report PowerWallStatus.Failure from their catch,
                // while the input-setting and monitor handlers report Default. A client testing
                // for Failure therefore sees exceptions only from these handlers.
                return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", false, PowerWallStatus.Failure);
            }
        }

        /// <summary>
        /// Removes output settings in bulk, like DeleteInputSetting. The request is cast to
        /// List&lt;OutputSetting&gt;, and one status comes back for the whole list.
        /// </summary>
        public object Post(SettingsRoute.DeleteOutputSetting request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // A single session call handles every entry in the cast list, so this method has
                // no per-item result to report.
                PowerWallStatus status = Session.SessionInstance.DeleteOutputSettings((List<OutputSetting>)request);
                if (status == PowerWallStatus.Success)
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    return new MyResponse<bool>(true, System.Net.HttpStatusCode.OK, "OK", true, status);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Delete"));
                    return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Delete", false, status);
                }
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", false, PowerWallStatus.Failure);
            }
        }

        /// <summary>
        /// Edits an output setting keyed by OriginalOutputSettingName, using the values cast from
        /// the request to OutputSetting.
        /// </summary>
        public object Put(SettingsRoute.EditOutputSettingInfo request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // Any non-Success status is forwarded in the "Unable to Edit" response, and
                // exceptions carry Failure.
                PowerWallStatus status = Session.SessionInstance.EditOutputSettingInfo(request.OriginalOutputSettingName,(OutputSetting)request);
                if (status == PowerWallStatus.Success)
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    return new MyResponse<bool>(true, System.Net.HttpStatusCode.OK, "OK", true, status);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Edit"));
                    return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Edit", false, status);
                }

            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", false, PowerWallStatus.Failure);
            }
        }

        /// <summary>
        /// Renames an output setting from OldOutputSettingName to NewOutputSettingName. Both
        /// strings go to the session unchanged, with no check here for null, empty or equal names.
        /// </summary>
        public object Put(SettingsRoute.RenameOutputSetting request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // Only PowerWallStatus.Success counts as renamed; every other status reaches the
                // client in the failure response.
                PowerWallStatus status = Session.SessionInstance.RenameOutputSetting(request.OldOutputSettingName, request.NewOutputSettingName);
                if (status == PowerWallStatus.Success)
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    return new MyResponse<bool>(true, System.Net.HttpStatusCode.OK, "OK", true, status);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Rename"));
                    return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Rename", false, status);
                }

            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                // The client receives the message "Unknown error" while the log records "Server
                // error", so searching the logs for the client's text will not find this entry.
                return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unknown error", false, PowerWallStatus.Failure);
            }
        }

        /// <summary>
        /// Edits the monitor addressed by request.MonitorId, using the values cast to MonitorInfo.
        /// The session returns a bool, so every branch here sends Default as the status.
        /// </summary>
        public object Put(SettingsRoute.EditMonitorInfo request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                if (Session.SessionInstance.EditMonitorInfo(request.MonitorId,(MonitorInfo)request))
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    // As with AddMonitorInfo, a successful edit returns no payload; the updated
                    // record can be read again through the GetMonitorDB handler.
                    return new MyResponse<List<MonitorInfo>>(true, System.Net.HttpStatusCode.OK, "OK", null, PowerWallStatus.Default);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Edit"));
                    return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Edit", null, PowerWallStatus.Default);
                }

            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<string> (false,System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// The only Delete-verb handler. It passes request.MonitorIdList to the session in one call
        /// and treats a false return as "Unable to Delete". One bool covers the whole id list.
        /// </summary>
        public object Delete(SettingsRoute.DeleteMonitorInfoList request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // No check is made here for a null or empty MonitorIdList; the session's bool
                // alone decides the branch.
                if (Session.SessionInstance.DeleteMonitorInfoList(request.MonitorIdList))
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    return new MyResponse<List<MonitorInfo>>(true, System.Net.HttpStatusCode.OK, "OK", null, PowerWallStatus.Default);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Delete"));
                    return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Delete", null, PowerWallStatus.Default);
                }

            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Renames a monitor manufacturer from OldMonitorManufacturer to NewMonitorManufacturer
        /// through the session. Because the session returns a bool, PowerWallStatus stays Default
        /// in every branch.
        /// </summary>
        public object Put(SettingsRoute.RenameMonitorManufacturer request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // Both names come straight from the request without trimming or comparison.
                if (Session.SessionInstance.RenameMonitorManufacturer(request.OldMonitorManufacturer, request.NewMonitorManufacturer))
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    return new MyResponse<bool>(true, System.Net.HttpStatusCode.OK, "OK", true, PowerWallStatus.Default);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Edit"));
                    return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Edit", false, PowerWallStatus.Default);
                }

            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                // As in the other rename handlers, the client message is "Unknown error" although
                // the log says "Server error".
                return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unknown error", false, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Renames an input setting. Unlike the manufacturer rename, the session returns a
        /// PowerWallStatus, which is forwarded so the client sees the specific non-Success value on
        /// failure.
        /// </summary>
        public object Put(SettingsRoute.RenameInputSetting request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // Old and new names go to the session as given; no check is made here for null,
                // empty or equal names.
                PowerWallStatus status = Session.SessionInstance.RenameInputSetting(request.OldInputSettingName, request.NewInputSettingName);
                if (status == PowerWallStatus.Success)
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    return new MyResponse<bool>(true, System.Net.HttpStatusCode.OK, "OK", true, status);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Rename"));
                    return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Rename", false, status);
                }
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                // Exceptions report Default here, while the output-setting rename reports Failure
                // for the same case.
                return new MyResponse<bool>(false, System.Net.HttpStatusCode.InternalServerError, "Unknown error", false, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Lists all input settings from InputSettingsHelper rather than through the session, and
        /// sends the returned list as it is.
        /// </summary>
        public object Get(SettingsRoute.GetInputSettings request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));
                // A null or empty list from the helper still produces success true and OK.
                List<InputSetting> inputSettingObj = InputSettingsHelper.GetAllInputSettings(); ;
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                return new MyResponse<List<InputSetting>>(true, System.Net.HttpStatusCode.OK, "OK", inputSettingObj, PowerWallStatus.Default);
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<List<InputSetting>>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Differs from EditInputSettingInfo: this handler writes through
        /// InputSettingsHelper.SetInputSetting, bypassing Session.SessionInstance, and passes no
        /// original name.
        /// </summary>
        public object Put(SettingsRoute.EditInputSetting request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));

                // The helper returns a bool, so no PowerWallStatus is available and Default is
                // sent in every branch.
                if (InputSettingsHelper.SetInputSetting((InputSetting)request))
                {
                    this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                    // Success returns MyResponse<string> with a null payload; the flag and the
                    // message carry the outcome.
                    return new MyResponse<string>(true, System.Net.HttpStatusCode.OK, "OK", null, PowerWallStatus.Default);
                }
                else
                {
                    this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", methodname, "Unable to Edit"));
                    return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Unable to Edit", null, PowerWallStatus.Default);
                }

            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<string>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Returns the default device configurations from MiscSettingsHelper. Nothing from the
        /// request is read.
        /// </summary>
        public object Get(SettingsRoute.GetDefaultDeviceConfigurations request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));
                // The helper's list becomes the payload unchanged, and an empty list counts as
                // success.
                List<DeviceConfig> deviceConfigs = MiscSettingsHelper.GetDefaultDeviceConfigs();
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                return new MyResponse<List<DeviceConfig>>(true, System.Net.HttpStatusCode.OK, "OK", deviceConfigs, PowerWallStatus.Default);
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<List<DeviceConfig>>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }

        /// <summary>
        /// Returns all source media from SourcesMediaHelper, typed as List&lt;SourceMediaBase&gt;.
        /// Nothing from the request is read.
        /// </summary>
        public object Get(SettingsRoute.GetSourcesMedia request)
        {
            string methodname = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            try
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Entered"));
                // Any exception from the helper gives success false, InternalServerError and a
                // null list.
                List<SourceMediaBase> sourcesMedia = SourcesMediaHelper.GetAllSourcesMedia();
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", methodname, "Exited"));
                return new MyResponse<List<SourceMediaBase>>(true, System.Net.HttpStatusCode.OK, "OK", sourcesMedia, PowerWallStatus.Default);
            }
            catch (System.Exception ex)
            {
                this.Log("PowerwallServiceLogger").Fatal(string.Format("{0} - {1}", methodname, "Server error"));
                return new MyResponse<List<SourceMediaBase>>(false, System.Net.HttpStatusCode.InternalServerError, "Server error", null, PowerWallStatus.Default);
            }
        }
    }
}
