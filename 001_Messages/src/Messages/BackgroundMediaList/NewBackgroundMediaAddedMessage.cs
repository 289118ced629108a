namespace RaldaZa.Messages
{
  /// <summary>
  /// Message sent when a new background media has been added
  /// </summary>
  public class NewBackgroundMediaAddedMessage
  {
    /// <summary>
    /// Name of the new background media
    /// </summary>
    public string NewMediaName;

    /// <summary>
    ///  Initializes a new instance of the <see cref="NewBackgroundMediaAddedMessage"/> class
    /// </summary>
    /// <param name="newMediaName">Name of the new background media</param>
    public NewBackgroundMediaAddedMessage(string newMediaName)
    {
      NewMediaName = newMediaName;
    }
  }
}
