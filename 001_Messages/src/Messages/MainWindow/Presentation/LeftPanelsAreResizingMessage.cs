namespace RaldaZa.Messages
{
  /// <summary>
  /// Message sent while the left panels are being resized
  /// </summary>
  public class LeftPanelsAreResizingMessage
  {
  }
}
