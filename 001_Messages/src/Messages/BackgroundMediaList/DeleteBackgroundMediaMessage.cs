namespace RaldaZa.ViewModel.Messages.BackgroundMediaList
{
  /// <summary>
  /// Message asking to delete a background media
  /// </summary>
  public class DeleteBackgroundMediaMessage
  {
    /// <summary>
    /// Name of the background media to delete
    /// </summary>
    public string MediaName;

    /// <summary>
    ///  Initializes a new instance of the <see cref="DeleteBackgroundMediaMessage"/> class
    /// </summary>
    /// <param name="mediaName">Name of the background media to delete</param>
    public DeleteBackgroundMediaMessage(string mediaName)
    {
      MediaName = mediaName;
    }
  }
}
