namespace RaldaZa.ViewModel.Messages.BackgroundMediaList
{
  /// <summary>
  /// Message asking to show or hide a background media
  /// </summary>
  public class UpdateBackgroundMediaVisibilityMessage
  {
    /// <summary>
    /// Name of the background media
    /// </summary>
    public string MediaName;

    /// <summary>
    /// Whether the background media is visible
    /// </summary>
    public bool IsVisible;

    /// <summary>
    ///  Initializes a new instance of the <see cref="UpdateBackgroundMediaVisibilityMessage"/> class
    /// </summary>
    /// <param name="mediaName">Name of the background media</param>
    /// <param name="isVisible">Whether the background media is visible</param>
    public UpdateBackgroundMediaVisibilityMessage(string mediaName, bool isVisible)
    {
      MediaName = mediaName;
      IsVisible = isVisible;
    }
  }
}
