namespace RaldaZa.Messages.DeviceWall
{
  /// <summary>
  ///   message sent to MainVM that a background media has been added
  /// </summary>
  public class BackgroundMediaAddedMessage
  {
    public string NewMediaName;

    /// <summary>
    /// The name is stored as given; null or empty names are not rejected here.
    /// </summary>
    public BackgroundMediaAddedMessage(string newMediaName)
    {
      this.NewMediaName = newMediaName;
    }
  }
}
