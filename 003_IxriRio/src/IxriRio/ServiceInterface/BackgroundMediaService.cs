/*
 * Handles HTTP requests that create, remove, select, rename and change background media on the
 * design held by the shared session. Every handler builds a log prefix and logs entry. It then
 * returns 403 Forbidden while no session is active, and otherwise passes the request data to the
 * matching Design method. The boolean that Design method returns becomes 200 OK or 500
 * InternalServerError, wrapped in MyResponse<bool>. Most handlers also turn an
 * IndexOutOfRangeException into 404 NotFound; Post, Delete and SetBackgroundMediaVisibility have
 * no catch, so that exception leaves them unhandled.
 */
using QH2GOLogger;
using MinoVan;
using IxriRio.ServiceModel.Routes.BackgroundMediaRoute;
using SelraVio;
using ServiceStack;
using System;
using System.Net;

/// <summary>
/// Background Media Service
/// </summary>
namespace IxriRio.ServiceInterface
{
    /// <summary>
    /// ServiceStack picks a method by HTTP verb name and request DTO type, so the many Put
    /// overloads are told apart only by their parameter type, and each DTO maps to exactly one
    /// handler.
    /// </summary>
    public class BackgroundMediaService : Service
    {
        /// <summary>
        /// Adds a named background media item, placing it with the request's Left, Top, Width and
        /// Height.
        /// </summary>
        public object Post(AddBackgroundMedia request)
        {

            // The request's type name is added to the prefix because several handlers share the
            // method name Put, e.g. "... - Put(RenameBackgroundMedia)" versus "... -
            // Put(EditBackgroundMedia)".
            String methodLogName = $"{Utils.GetCurrentAssemblyAndClassName()} - {Utils.GetCurrentMethodName()}({request.GetType().Name})";
            this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Entered"}");
            // Checked before any Design access, since Design is reached through the session; the
            // response carries false as data with the 403 status.
            if (!Session.SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"No Active Session"}");
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, "No Active Session", false);
            }
            // Besides position and size, the rectangle receives a minimum and a maximum media size
            // that Utils derives from the physical wall's unit measurement, so the same numbers
            // are paired with different limits per unit; the whole request is passed as well.
            var result = Session.SessionInstance.Design.AddBackgroundMedia(request.MediaName, new SimpleRectangle(request.Left, request.Top, request.Width, request.Height, Utils.GetMinimumMediaRectangleSize(Session.SessionInstance.Design.PhysicalWall.UnitMeasurement), Utils.GetMaximumMediaRectangleSize(Session.SessionInstance.Design.PhysicalWall.UnitMeasurement)), request);
            // A true result yields 200 with "OK"; false yields 500 and echoes the false result as
            // data.
            if (result)
            {
                this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Exited"}");
                return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", result);
            }
            this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"Unable to Add"}");
            return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Add", result);
        }

        /// <summary>
        /// Removes the media item named in the request; with no try block, any exception from the
        /// Design propagates to ServiceStack instead of being mapped to a 404 here.
        /// </summary>
        public object Delete(DeleteBackgroundMedia request)
        {
            String methodLogName = $"{Utils.GetCurrentAssemblyAndClassName()} - {Utils.GetCurrentMethodName()}({request.GetType().Name})";
            this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Entered"}");
            if (!Session.SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"No Active Session"}");
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, "No Active Session", false);
            }
            // Success or failure is decided entirely by the boolean the Design returns for this
            // name.
            var result = Session.SessionInstance.Design.DeleteBackgroundMedia(request.MediaName);
            if (result)
            {
                this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Exited"}");
                return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", result);
            }
            this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"Unable to Delete"}");
            return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Delete", result);
        }

        /// <summary>
        /// Selects the named media item on the design.
        /// </summary>
        public object Put(SelectBackgroundMedia request)
        {
            String methodLogName = $"{Utils.GetCurrentAssemblyAndClassName()} - {Utils.GetCurrentMethodName()}({request.GetType().Name})";
            this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Entered"}");
            if (!Session.SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"No Active Session"}");
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, "No Active Session", false);
            }
            // Only IndexOutOfRangeException is caught here and reported as 404; any other
            // exception type escapes the handler.
            try
            {
                if (Session.SessionInstance.Design.SelectBackgroundMedia(request.MediaName))
                {
                    this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Exited"}");
                    return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
                }
                // A false return from the Design, as opposed to an exception, is reported as 500
                // with the generic "Unable to Edit" message.
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"Unable to Edit"}");
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Edit", false);
            }
            catch (IndexOutOfRangeException)
            {
                // This path is logged at Fatal level even though the client receives an ordinary
                // 404 response.
                this.Log("PowerwallServiceLogger").Fatal($"{methodLogName} - {"Resource Not found"}");
                return new MyResponse<bool>(false, HttpStatusCode.NotFound, "Resource Not found", false);
            }
        }

        /// <summary>
        /// Renames a media item; both the old and the new name come from the request, and the
        /// Design's boolean alone decides between 200 and 500.
        /// </summary>
        public object Put(RenameBackgroundMedia request)
        {
            String methodLogName = $"{Utils.GetCurrentAssemblyAndClassName()} - {Utils.GetCurrentMethodName()}({request.GetType().Name})";
            this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Entered"}");
            if (!Session.SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"No Active Session"}");
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, "No Active Session", false);
            }
            try
            {
                if (Session.SessionInstance.Design.RenameBackgroundMedia(request.OldName, request.NewName))
                {
                    this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Exited"}");
                    return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
                }
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"Unable to Edit"}");
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Edit", false);
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal($"{methodLogName} - {"Resource Not found"}");
                return new MyResponse<bool>(false, HttpStatusCode.NotFound, "Resource Not found", false);
            }
        }

        /// <summary>
        /// Passes the whole EditBackgroundMedia request to the Design, so which fields change is
        /// decided there, not in this handler.
        /// </summary>
        public object Put(EditBackgroundMedia request)
        {
            String methodLogName = $"{Utils.GetCurrentAssemblyAndClassName()} - {Utils.GetCurrentMethodName()}({request.GetType().Name})";
            this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Entered"}");
            if (!Session.SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"No Active Session"}");
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, "No Active Session", false);
            }
            try
            {
                if (Session.SessionInstance.Design.EditBackgroundMedia(request))
                {
                    this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Exited"}");
                    return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
                }
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"Unable to Edit"}");
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Edit", false);
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal($"{methodLogName} - {"Resource Not found"}");
                return new MyResponse<bool>(false, HttpStatusCode.NotFound, "Resource Not found", false);
            }
        }

        /// <summary>
        /// Applies aspect ratio settings to the named media item, passing both the name and the
        /// full request.
        /// </summary>
        public object Put(SetBackgroundMediaAspectRatioInfo request)
        {
            String methodLogName = $"{Utils.GetCurrentAssemblyAndClassName()} - {Utils.GetCurrentMethodName()}({request.GetType().Name})";
            this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Entered"}");
            if (!Session.SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"No Active Session"}");
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, "No Active Session", false);
            }
            try
            {
                if (Session.SessionInstance.Design.SetBackgroundMediaAspectRatio(request.MediaName, request))
                {
                    this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Exited"}");
                    return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
                }
                // Unlike the other edit handlers, failure here reports a device configuration
                // message, and the log text and response message share the same string including
                // its trailing space.
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"Unable to Apply configuration on device "}");
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Apply configuration on device ", false);
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal($"{methodLogName} - {"Resource Not found"}");
                return new MyResponse<bool>(false, HttpStatusCode.NotFound, "Resource Not found", false);
            }
        }

        /// <summary>
        /// Sets the media source for the named item, passing the name separately along with the
        /// full request.
        /// </summary>
        public object Put(SetBackgroundMediaSource request)
        {
            String methodLogName = $"{Utils.GetCurrentAssemblyAndClassName()} - {Utils.GetCurrentMethodName()}({request.GetType().Name})";
            this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Entered"}");
            if (!Session.SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"No Active Session"}");
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, "No Active Session", false);
            }
            try
            {
                if (Session.SessionInstance.Design.SetBackgroundMediaSource(request.MediaName, request))
                {
                    this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Exited"}");
                    return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
                }
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"Unable to Edit"}");
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Edit", false);
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal($"{methodLogName} - {"Resource Not found"}");
                return new MyResponse<bool>(false, HttpStatusCode.NotFound, "Resource Not found", false);
            }
        }

        /// <summary>
        /// Unlike Post, no minimum or maximum size is computed here; the raw request goes to the
        /// Design together with the media name.
        /// </summary>
        public object Put(SetBackgroundMediaRectangle request)
        {
            String methodLogName = $"{Utils.GetCurrentAssemblyAndClassName()} - {Utils.GetCurrentMethodName()}({request.GetType().Name})";
            this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Entered"}");
            if (!Session.SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"No Active Session"}");
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, "No Active Session", false);
            }
            try
            {
                if (Session.SessionInstance.Design.SetBackgroundMediaRectangle(request.MediaName, request))
                {
                    this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Exited"}");
                    return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
                }
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"Unable to Edit"}");
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Edit", false);
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal($"{methodLogName} - {"Resource Not found"}");
                return new MyResponse<bool>(false, HttpStatusCode.NotFound, "Resource Not found", false);
            }
        }

        /// <summary>
        /// Shows or hides the named media item using the request's IsVisible flag.
        /// </summary>
        public object Put(SetBackgroundMediaVisibility request)
        {
            String methodLogName = $"{Utils.GetCurrentAssemblyAndClassName()} - {Utils.GetCurrentMethodName()}({request.GetType().Name})";
            this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Entered"}");
            if (!Session.SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"No Active Session"}");
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, "No Active Session", false);
            }
            // Not inside a try block, so an IndexOutOfRangeException from this call is not turned
            // into a 404 as in the neighbouring Put handlers.
            var result = Session.SessionInstance.Design.SetBackgroundMediaVisibility(request.MediaName, request.IsVisible);
            if (result)
            {
                this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Exited"}");
                return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", result);
            }
            this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"Unable to Edit"}");
            return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Edit", result);
        }

        /// <summary>
        /// Asks the Design to maximize the named media item; only the name is passed, so the new
        /// size is computed entirely by the Design.
        /// </summary>
        public object Put(MaximizeBackgroundMediaSize request)
        {
            String methodLogName = $"{Utils.GetCurrentAssemblyAndClassName()} - {Utils.GetCurrentMethodName()}({request.GetType().Name})";
            this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Entered"}");
            if (!Session.SessionInstance.IsSessionActive)
            {
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"No Active Session"}");
                return new MyResponse<bool>(false, HttpStatusCode.Forbidden, "No Active Session", false);
            }
            try
            {
                if (Session.SessionInstance.Design.MaximizeBackgroundMediaSize(request.MediaName))
                {
                    this.Log("PowerwallServiceLogger").Debug($"{methodLogName} - {"Exited"}");
                    return new MyResponse<bool>(true, HttpStatusCode.OK, "OK", true);
                }
                this.Log("PowerwallServiceLogger").Error($"{methodLogName} - {"Unable to Edit"}");
                return new MyResponse<bool>(false, HttpStatusCode.InternalServerError, "Unable to Edit", false);
            }
            catch (IndexOutOfRangeException)
            {
                this.Log("PowerwallServiceLogger").Fatal($"{methodLogName} - {"Resource Not found"}");
                return new MyResponse<bool>(false, HttpStatusCode.NotFound, "Resource Not found", false);
            }
        }
    }
}
