namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to refresh the overlaycanvas and overlays
  /// </summary>
  public class UpdateActiveDeviceMessage
  {
    public string DeviceId;

    public DeviceChangeFlags DeviceChangeFlags;

    /// <summary>
    ///  Initializes a new instance of the <see cref="UpdateActiveDeviceMessage"/> class
    /// </summary>
    /// <param name="deviceId">Device Id</param>
    /// <param name="deviceChangeFlags">Flags indicating what changed on the device</param>
    public UpdateActiveDeviceMessage(string deviceId = null, DeviceChangeFlags deviceChangeFlags = DeviceChangeFlags.UNDEFINED)
    {
      // Both parameters are optional, so an argument-free call yields a null device id and
      // UNDEFINED change flags.
      DeviceId = deviceId;
      DeviceChangeFlags = deviceChangeFlags;
    }
  }
}
