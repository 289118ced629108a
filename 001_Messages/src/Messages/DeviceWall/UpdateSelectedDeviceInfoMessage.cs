namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to update the selected device information
  /// </summary>
  public class UpdateSelectedDeviceInfoMessage
  {
    public string DeviceSerialNumber;

    public DeviceInfoChangeFlags DeviceInfoChangeFlags;

    /// <summary>
    ///  Initializes a new instance of the <see cref="UpdateSelectedDeviceInfoMessage"/> class
    /// </summary>
    /// <param name="deviceSerialNumber">Device serial number</param>
    /// <param name="deviceInfoChangeFlags">Flags indicating what changed</param>
    public UpdateSelectedDeviceInfoMessage(string deviceSerialNumber = null, DeviceInfoChangeFlags deviceInfoChangeFlags = DeviceInfoChangeFlags.UNDEFINED)
    {
      // The device is identified by serial number, not by id; both arguments fall back to null and
      // UNDEFINED when omitted.
      DeviceSerialNumber = deviceSerialNumber;
      DeviceInfoChangeFlags = deviceInfoChangeFlags;
    }
  }
}
