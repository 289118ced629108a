namespace RaldaZa.Messages.DeviceWall
{
  /// <summary>
  ///   message sent to MainVM to set the ViewPerspectiveMode of the View
  /// </summary>
  public class UpdateViewPerspectiveMessage
  {
    public UpdateViewPerspectiveMessage()
    {
    }
  }
}
