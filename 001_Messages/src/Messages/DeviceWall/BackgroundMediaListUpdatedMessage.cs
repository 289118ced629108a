namespace RaldaZa.Messages.DeviceWall
{
  /// <summary>
  ///   message sent to MainVM that background medialist is updated
  /// </summary>
  public class BackgroundMediaListUpdatedMessage
  {
    /// <summary>
    /// Carries no data, so the receiver cannot tell which entry changed.
    /// </summary>
    public BackgroundMediaListUpdatedMessage()
    {
    }
  }
}
