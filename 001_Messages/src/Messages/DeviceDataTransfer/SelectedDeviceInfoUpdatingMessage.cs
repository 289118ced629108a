namespace RaldaZa.ViewModel.Messages.DeviceDataTransfer
{
  /// <summary>
  /// Message sent while the information of the selected network device is being updated
  /// </summary>
  public class SelectedDeviceInfoUpdatingMessage
  {
  }
}
