#region <<< USING >>>

using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using QH2GOLogger;
using SelraVio;
using ServiceStack;

#endregion

namespace RaldaZa.Model.DataLink
{
  /// <summary>
  /// The client's link to the Powerwall service (SelraVio.Constants.SERVICE_BASE_URL)
  /// </summary>
  public sealed class RestServiceLink
  {
    #region << fields >> .................................................................................

    /// <summary>
    /// The private constructor makes this the only instance, so every request shares the one client
    /// below.
    /// </summary>
    private static readonly RestServiceLink instance = new RestServiceLink();

    private static readonly ILogger log = LogManager.GetLogger<App>();

    /// <summary>
    /// The JSON client on the service address
    /// </summary>
    public readonly JsonServiceClient client = new JsonServiceClient(Constants.SERVICE_BASE_URL);

    #endregion

    #region << properties >> .............................................................................

    /// <summary>
    /// The single link of the client
    /// </summary>
    public static RestServiceLink Instance
    {
      get { return instance; }
    }

    #endregion

    #region << methods >> ................................................................................

    private RestServiceLink()
    {
    }

    /// <summary>
    /// Run the request up to 3 times, 100 ms apart (a WebException ends it at once)
    /// </summary>
    /// <param name="attemptRequest"></param>
    /// <returns>true when the request ran without error</returns>
    public static bool AttemptRequest(Action attemptRequest)
    {
      // Up to 3 attempts. The 100 ms pause follows every failure, including the last, so three
      // failures cost about 300 ms before false.
      var numberOfAttempts = 3;
      while (numberOfAttempts > 0)
      {
        try
        {
          attemptRequest();
          return true;
        }
        catch (WebException)
        {
          // A WebException gives up at once, with no retry.
          return false;
        }
        catch (Exception)
        {
          Thread.Sleep(100);
          numberOfAttempts--;
        }
      }

      return false;
    }

    /// <summary>
    /// Send a request to the service with the data link's logging (Entered; the error text of a failure; Exited after a success)
    /// </summary>
    /// <param name="request">the request on the link's client</param>
    /// <param name="operation">the calling method (set by the compiler)</param>
    /// <param name="caller">the calling file, named after its class (set by the compiler)</param>
    /// <returns>the service's answer</returns>
    public static MyResponse<T> Send<T>(Func<JsonServiceClient, MyResponse<T>> request, [CallerMemberName] string operation = null, [CallerFilePath] string caller = null)
    {
      // Example: caller "...\SettingsServiceInterface.cs" and operation "GetMonitorDB" give
      // "RaldaZa.Model.DataLink.SettingsServiceInterface.GetMonitorDB - ".
      var fullMethodName = typeof(RestServiceLink).Namespace + "." + Path.GetFileNameWithoutExtension(caller) + "." + operation + " - ";
      log.Debug(fullMethodName + "Entered");

      // An exception thrown by the request passes straight out, without the failure log. Only an
      // answer whose IsSuccess is false is logged.
      MyResponse<T> result = request(Instance.client);

      if (!result.IsSuccess)
      {
        log.Fatal(fullMethodName + result.ErrorText);
      }
      else
      {
        log.Debug(fullMethodName + "Exited");
      }

      return result;
    }

    /// <summary>
    /// As Send, and throw the error text of a failure
    /// </summary>
    /// <param name="request">the request on the link's client</param>
    /// <param name="operation">the calling method (set by the compiler)</param>
    /// <param name="caller">the calling file, named after its class (set by the compiler)</param>
    /// <returns>the answer's object</returns>
    public static T Call<T>(Func<JsonServiceClient, MyResponse<T>> request, [CallerMemberName] string operation = null, [CallerFilePath] string caller = null)
    {
      // Passes operation and caller on, so the log names the original caller rather than Call.
      MyResponse<T> result = Send(request, operation, caller);

      if (!result.IsSuccess)
      {
        throw new Exception(result.ErrorText);
      }

      return result.ResponseObject;
    }

    #endregion
  }
}
