namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to update the Active device Locate status
  /// </summary>
  public class UpdateActiveDeviceLocateStatusMessage
  {
    /// <summary>
    /// Indicates if active device is currently locating
    /// </summary>
    public bool? IsActiveDeviceLocateStarted;

    /// <summary>
    ///  Initializes a new instance of the <see cref="UpdateActiveDeviceLocateStatusMessage"/> class
    /// </summary>
    ///  <param name="isLocateStarted">Value indicating current locate status</param>
    public UpdateActiveDeviceLocateStatusMessage(bool? isLocateStarted)
    {
      // Null is a valid third value beside true and false, and is stored unchanged.
      IsActiveDeviceLocateStarted = isLocateStarted;
    }
  }
}
