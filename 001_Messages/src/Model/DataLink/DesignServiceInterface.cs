/*
 * Wraps a REST service for wall designs in static methods that share one client,
 * `RestServiceLink.Instance.client`. Each method logs entry, sends one request and reads the
 * `MyResponse` wrapper's `IsSuccess` flag. On success it returns the payload, and on failure it
 * logs at fatal level and throws. Routes are built by joining a route name, optional path segments
 * and a ".json" suffix. Only `GetDesigns` goes through `RestServiceLink.AttemptRequest`; the other
 * methods call the client directly. The logger is the only field, so calls need no set order on
 * this side.
 */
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
  /// This class is the RaldaZa interface to the SelraVio API objects
  /// </summary>
  public static class DesignServiceInterface
  {
    #region << fields >> .................................................................................

    /// <summary>
    /// One logger, keyed to the `App` type, is shared by every method. Messages are told apart by
    /// the type-and-method prefix each log call builds.
    /// </summary>
    private static readonly ILogger log = LogManager.GetLogger<App>();

    #endregion

    #region << methods >> ................................................................................

    /// <summary>
    /// Obtain the design
    /// </summary>
    /// <returns></returns>
    public static WallDesign GetDesign()
    {
      // `DeclaringType` comes from reflection on the running method, and the method name comes
      // from `Utils`. The same prefix is rebuilt for the entry, failure and exit lines.
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      // This is a synchronous GET with no body. The reply is deserialized into
      // `MyResponse<WallDesign>`, and success is judged by its flag below, not by the HTTP status
      // alone.
      MyResponse<WallDesign> result = RestServiceLink.Instance.client.Get<MyResponse<WallDesign>>("GetActiveWallDesign.json");

      // A reply with `IsSuccess` false reaches this check instead of throwing in the client. The
      // check turns `ErrorText` into the message of a plain `Exception`, so callers see one
      // exception type for service-side failures.
      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Obtain the design names
    /// </summary>
    /// <returns></returns>
    public static List<string> GetDesigns()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");
      // The result starts as a fresh instance so the lambda can assign to a definitely assigned
      // variable. If the lambda never sets it, the check below reads this instance's fields.
      MyResponse<List<string>> result = new MyResponse<List<string>>();
      RestServiceLink.AttemptRequest(() =>
      {
        // `.Result` blocks on the async GET. A fault inside the task surfaces as an
        // `AggregateException` to whatever `AttemptRequest` does with it.
        result = RestServiceLink.Instance.client.GetAsync<MyResponse<List<string>>>("GetWallDesigns.json").Result;
      });

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Create a new design
    /// </summary>
    /// <param name="designName"></param>
    /// <param name="designMode"></param>
    /// <param name="physicalWall"></param>
    public static void NewDesign(string designName, DesignMode designMode, PhysicalWall physicalWall)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      // The route is "NewWallDesign/" + `designName` + "/" + the JSON form of `designMode` +
      // ".json", with `designName` inserted as given. The wall itself goes as a JSON string in the
      // POST body.
      MyResponse<string> result = RestServiceLink.Instance.client.Post<MyResponse<string>>("NewWallDesign/"
                                                                              + designName + "/" + designMode.ToJson() + ".json", physicalWall.ToJson());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");

    }

    /// <summary>
    /// Save changes to a physical wall 
    /// </summary>
    /// <param name="physicalWall"></param>
    public static bool SetPhysicalWall(PhysicalWall physicalWall)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      // The wall is sent as JSON by PUT. The bool in the reply is not read.
      MyResponse<bool> result = RestServiceLink.Instance.client.Put<MyResponse<bool>>("SetPhysicalWall.json", physicalWall.ToJson());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      // Reaching this line means the flag was true, because every failure path throws. So the
      // method returns either true or an exception, never false.
      return true;
    }

    /// <summary>
    /// Open the design in the design console
    /// </summary>
    /// <param name="designName"></param>
    /// <returns></returns>
    public static WallDesign OpenDesign(string designName)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      // `Post` is given an empty object as its body because the design name travels in the route,
      // not the payload.
      MyResponse<WallDesign> result = RestServiceLink.Instance.client.Post<MyResponse<WallDesign>>("OpenWallDesign/" + designName + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        // Unlike the other methods, this one throws an `HttpError` built from `ErrorCode`. The
        // service's `ErrorText` then appears only in the fatal log line, and callers must catch
        // this type to see the code.
        throw new HttpError(result.ErrorCode);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      return result.ResponseObject;
    }

    /// <summary>
    /// Save the design file
    /// </summary>
    public static void SaveDesign()
    {
      // `typeof` gives the same type prefix as the reflection used elsewhere, without looking up
      // the running method.
      log.Debug(typeof(DesignServiceInterface) + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      // Nothing names the design to save: both route and body are fixed, so what gets saved is
      // decided by the service.
      MyResponse<string> result = RestServiceLink.Instance.client.Post<MyResponse<string>>("SaveWallDesign.json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(typeof(DesignServiceInterface) + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(typeof(DesignServiceInterface) + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Close the design in the design console
    /// </summary>
    public static void CloseDesign()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      // As with saving, the POST carries no name, so the service decides which design is closed.
      MyResponse<string> result = RestServiceLink.Instance.client.Post<MyResponse<string>>("CloseWallDesign.json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");

    }

    /// <summary>
    /// Rename the current design
    /// </summary>
    /// <param name="designName"></param>
    public static void RenameDesign(string designName)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      // The new name is the only path segment, and PUT carries an empty object. No old name is
      // sent, so the service picks the design to rename.
      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("RenameWallDesign/" + designName + ".json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Delete a design
    /// </summary>
    /// <param name="designName"></param>
    public static void DeleteDesign(string designName)
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      // DELETE takes the name from the route alone and sends no body.
      MyResponse<string> result = RestServiceLink.Instance.client.Delete<MyResponse<string>>("DeleteWallDesign/" + designName + ".json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// No name is passed in, and the PUT body is empty, so the name stored is chosen by the
    /// service. `GetLastDesignName` reads it back from a separate route.
    /// </summary>
    public static void SaveLastDesignName()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      MyResponse<string> result = RestServiceLink.Instance.client.Put<MyResponse<string>>("SaveLastWallDesignName.json", new object());

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
    }

    /// <summary>
    /// Get the last visited design name
    /// </summary>
    /// <returns></returns>
    public static string GetLastDesignName()
    {
      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Entered");

      // A failed reply throws here, so a caller cannot tell "no last name" from a service error
      // unless the service reports success with an empty or null payload.
      MyResponse<string> result = RestServiceLink.Instance.client.Get<MyResponse<string>>("GetLastWallDesignName.json");

      if (!result.IsSuccess)
      {
        log.Fatal(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + result.ErrorText);
        throw new Exception(result.ErrorText);
      }

      log.Debug(MethodInfo.GetCurrentMethod().DeclaringType + "." + Utils.GetCurrentMethodName() + " - " + "Exited");
      // The payload is returned as deserialized, with no check for null or empty.
      return result.ResponseObject;
    }

    #endregion
  }
}
