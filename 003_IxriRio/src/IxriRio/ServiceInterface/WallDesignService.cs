/*
 * Exposes HTTP endpoints for listing, creating, opening, saving, renaming, closing and deleting
 * wall designs. Each handler builds a trace prefix and logs entry, then delegates to the static
 * SessionInstance imported from MinoVan.Session, so every request works on that same shared
 * session object. The handler wraps the outcome in a MyResponse carrying a success flag, an HTTP
 * status, a message and an optional payload. Get-active, save and rename first require an active
 * session and answer 403 without one. The other handlers call the session directly.
 */
using System.Collections.Generic;
using System.Net;
using ServiceStack;
using IxriRio.ServiceModel;
using SelraVio;
using static MinoVan.Session;
using QH2GOLogger;

namespace IxriRio.ServiceInterface
{
    /// <summary>
    /// ServiceStack picks a handler by request DTO type and by method name, where Get, Post, Put
    /// and Delete match that verb and Any matches every verb.
    /// </summary>
    public class WallDesignService : Service
    {
        /// <summary>
        /// Answers any verb with a bare string instead of a MyResponse wrapper, so callers of this
        /// route get different JSON from every other handler here.
        /// </summary>
        public object Any(UnitTestRoute request)
        {
            var response = new UnitTestRoute();
            return "Unit Testing";
        }

        public object Get(WallDesignRoute.GetWallDesigns request)
        {
            // The prefix has the form "<assembly and class> - <method>(<request type name>)". For
            // this request the type name is GetWallDesigns, since Type.Name of a nested class
            // omits its outer class. Every handler repeats this so that log lines can be matched
            // per endpoint.
            var traceMsgPrefix = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Entered"));

            // Entry and exit are logged back to back because the only work is reading the list in
            // the return statement.
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Exited"));
            // There is no active-session check here, so the list is returned whatever state the
            // session is in.
            return new MyResponse<List<string>>(true, HttpStatusCode.OK, "Retrieved Successfully", SessionInstance.DesignNameList);
        }

        public object Get(WallDesignRoute.GetActiveWallDesign request)
        {
            var traceMsgPrefix = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Entered"));

            // Without an active session, the response is 403 with no design payload rather than a
            // null design with 200.
            if (!SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", traceMsgPrefix, "No Active Design"));
                return new MyResponse<WallDesign>(false, HttpStatusCode.Forbidden, "No Active Design");
            }

            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Exited"));
            // SessionInstance.Design is read only after the active check passes.
            return new MyResponse<WallDesign>(true, HttpStatusCode.OK, "OK", SessionInstance.Design);
        }


        public object Post(WallDesignRoute.NewWallDesign request)
        {
            var traceMsgPrefix = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Entered"));

            // The width, height and unit are bundled into a PhysicalWall before the call.
            // NewDesign's boolean alone chooses between 200 and 500.
            if (SessionInstance.NewDesign(request.DesignName, request.DesignMode, new PhysicalWall(request.Width, request.Height, request.UnitMeasurement)))
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Exited"));
                return new MyResponse<string>(true, HttpStatusCode.OK, "Created Successfully");
            }

            this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", traceMsgPrefix, "Unable to Add"));
            return new MyResponse<string>(false, HttpStatusCode.InternalServerError, "Unable to Add");
        }

        public object Put(WallDesignRoute.SetPhysicalWall request)
        {
            var traceMsgPrefix = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Entered"));

            // The whole request DTO is handed to the session rather than individual fields.
            if (SessionInstance.SetPhysicalWall(request))
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Exited"));
                return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
            }

            this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", traceMsgPrefix, "Unable to Add"));
            // On failure the payload is false, mirroring the success flag, and the status is 500.
            return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Apply configuration on device " , false);
        }

        public object Post(WallDesignRoute.OpenWallDesign request)
        {
            var traceMsgPrefix = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Entered"));

            // Design is read after LoadDesign returns true, so the payload is whatever the session
            // holds once the load has finished.
            if (SessionInstance.LoadDesign(request.DesignName))
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Exited"));
                return new MyResponse<WallDesign>(true, HttpStatusCode.OK, "Opened Successfully", SessionInstance.Design);
            }

            this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", traceMsgPrefix, "Resource Not found"));
            // Any false from LoadDesign is reported as 404, whatever the cause inside the session.
            return new MyResponse<WallDesign>(false, HttpStatusCode.NotFound, "Resource Not found");
        }

        
        public object Post(WallDesignRoute.SaveWallDesign request)
        {
            var traceMsgPrefix = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Entered"));

            // Saving is refused before SaveDesign is called when no session is active. This branch
            // types the response as MyResponse<WallDesign> while the other two use string, which
            // compiles because the method returns object.
            if (!SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", traceMsgPrefix, "No Active Design"));
                return new MyResponse<WallDesign>(false, HttpStatusCode.Forbidden, "No Active Design");
            }

            if (SessionInstance.SaveDesign())
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Exited"));
                return new MyResponse<string>(true, HttpStatusCode.OK, "Saved Successfully");
            }

            this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", traceMsgPrefix, "Unable to Save"));
            // A failed save maps to 403, not 500 as in the create handler.
            return new MyResponse<string>(false, HttpStatusCode.Forbidden, "Unable to Save");
        }

        public object Post(WallDesignRoute.CloseWallDesign request)
        {
            var traceMsgPrefix = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Entered"));

            // Close has no active-session check of its own. Only CloseDesign's boolean decides
            // between 200 and 403.
            if (SessionInstance.CloseDesign())
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Exited"));
                return new MyResponse<string>(true, HttpStatusCode.OK, "Closed Successfully");
            }
                        
            this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", traceMsgPrefix, "Unable to Close"));
            return new MyResponse<string>(false, HttpStatusCode.Forbidden, "Unable to Close");
        }

        public object Put(WallDesignRoute.RenameWallDesign request)
        {
            var traceMsgPrefix = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Entered"));

            // Rename needs an active session because RenameDesign takes only the new name and acts
            // on the session's current design.
            if (!SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", traceMsgPrefix, "No Active Design"));
                return new MyResponse<string>(false, HttpStatusCode.Forbidden, "No Active Design");
            }

            if (SessionInstance.RenameDesign(request.DesignName))
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Exited"));
                return new MyResponse<string>(true, HttpStatusCode.OK, "OK");
            }

            this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", traceMsgPrefix, "Unable to Edit"));
            // A rename that the session rejects is reported as 403.
            return new MyResponse<string>(false, HttpStatusCode.Forbidden, "Unable to Edit");
        }

        public object Delete(WallDesignRoute.DeleteWallDesign request)
        {
            var traceMsgPrefix = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Entered"));

            // Delete goes by name and does not check for an active session, so it can be called
            // with no design open.
            if (SessionInstance.DeleteDesign(request.DesignName))
            {
                this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Exited"));
                return new MyResponse<string>(true, HttpStatusCode.OK, "OK");
            }

            this.Log("PowerwallServiceLogger").Error(string.Format("{0} - {1}", traceMsgPrefix, "Unable to Delete"));
            // A false from DeleteDesign is reported as 403.
            return new MyResponse<string>(false, HttpStatusCode.Forbidden, "Unable to Delete");
        }

        public object Put(WallDesignRoute.SaveLastWallDesignName request)
        {
            var traceMsgPrefix = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Entered"));
            // Any result of SaveLastDesignName is ignored, so this handler answers 200 with an
            // empty message unless the call throws.
            SessionInstance.SaveLastDesignName();
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Exited"));
            return new MyResponse<string>(true, HttpStatusCode.OK, string.Empty);
        }

        public object Get(WallDesignRoute.GetLastWallDesignName request)
        {
            var traceMsgPrefix = string.Format("{0} - {1}({2})", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName(), request.GetType().Name);
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Entered"));
            // The stored name is passed through unchanged as the payload, and the response is
            // always 200, even if the value is null or empty.
            var response = SessionInstance.GetLastDesignName();
            this.Log("PowerwallServiceLogger").Debug(string.Format("{0} - {1}", traceMsgPrefix, "Exited"));
            return new MyResponse<string>(true, HttpStatusCode.OK, "OK", response);
        }
    }
}
