namespace RaldaZa.Messages
{
  /// <summary>
  ///   message sent to VM to delete device(is sent to vmLocator.ActiveDesignViewModel.Devices)
  /// </summary>
  public class DeleteDeviceMessage
  {
    public string DeviceId;

    /// <summary>
    /// The id is not checked here; a null id passes straight through.
    /// </summary>
    public DeleteDeviceMessage(string deviceId)
    {
      this.DeviceId = deviceId;
    }
  }
}
