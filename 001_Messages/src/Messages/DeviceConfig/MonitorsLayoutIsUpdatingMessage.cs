namespace RaldaZa.Messages.DeviceConfig
{
  /// <summary>
  ///   message sent to MainVM that monitors should be updated
  /// </summary>
  public class MonitorsLayoutIsUpdatingMessage
  {
    /// <summary>
    /// The flag is stored exactly as given; the type holds no other state.
    /// </summary>
    public bool IsMonitorUpdating;

    public MonitorsLayoutIsUpdatingMessage(bool isMonitorUpdating)
    {
      this.IsMonitorUpdating = isMonitorUpdating;
    }
  }
}
