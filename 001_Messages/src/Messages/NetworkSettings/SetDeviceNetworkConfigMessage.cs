namespace RaldaZa.ViewModel.Messages.NetworkSettings
{
  /// <summary>
  /// Message sent when the network configuration of the active device has been set
  /// </summary>
  public class SetDeviceNetworkConfigMessage
  {
  }
}
