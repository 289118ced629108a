namespace RaldaZa.Messages
{
  using SelraVio;

  /// <summary>
  /// Wraps one SelraVio DeviceStatus value; it carries no device id.
  /// </summary>
  public class UpdateDeviceStatusMessage
  {
    public DeviceStatus NewDeviceStatus;

    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateDeviceStatusMessage"/> class.
    /// </summary>
    /// <param name="newDeviceStatus">New device status</param>
    public UpdateDeviceStatusMessage(DeviceStatus newDeviceStatus)
    {
      NewDeviceStatus = newDeviceStatus;
    }
  }
}
