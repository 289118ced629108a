namespace RaldaZa.Messages.DeviceList
{
  /// <summary>
  ///   message sent to MainVM to collapse the devicelist
  /// </summary>
  public class CollapseDeviceListPanelMessage
  {
    /// <summary>
    /// No payload; the message type alone tells the receiver to collapse.
    /// </summary>
    public CollapseDeviceListPanelMessage()
    {
    }
  }
}
