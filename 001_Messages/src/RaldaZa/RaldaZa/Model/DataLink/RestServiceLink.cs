#region <<< USING >>>

using System;
using System.Net;
using System.Threading;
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

    private static readonly RestServiceLink instance = new RestServiceLink();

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

    #endregion
  }
}
