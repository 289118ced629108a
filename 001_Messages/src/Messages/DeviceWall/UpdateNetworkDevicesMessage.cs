namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to refresh the network devices on the wall
  /// </summary>
  public class UpdateNetworkDevicesMessage
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateNetworkDevicesMessage"/> class
    /// </summary>
    public UpdateNetworkDevicesMessage()
    {
    }
  }
}
