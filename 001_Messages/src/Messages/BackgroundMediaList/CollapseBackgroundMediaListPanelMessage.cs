namespace RaldaZa.Messages.BackgroundMediaList
{
  /// <summary>
  ///   message sent to MainVM to collapse the backgroundmedialist
  /// </summary>
  public class CollapseBackgroundMediaListPanelMessage
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public CollapseBackgroundMediaListPanelMessage()
    {
    }
  }
}
