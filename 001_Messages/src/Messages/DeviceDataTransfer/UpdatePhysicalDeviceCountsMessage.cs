namespace RaldaZa.ViewModel.Messages.DeviceDataTransfer
{
  /// <summary>
  /// Message sent when the counts of physical devices (found, reachable, associated) must be shown again
  /// </summary>
  public class UpdatePhysicalDeviceCountsMessage
  {
  }
}
