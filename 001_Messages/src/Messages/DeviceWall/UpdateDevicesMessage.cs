namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to refresh the overlaycanvas and overlays
  /// </summary>
  public class UpdateDevicesMessage
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateDevicesMessage"/> class
    /// </summary>
    public UpdateDevicesMessage()
    {
    }
  }
}
