namespace RaldaZa.Messages
{
  /// <summary>
  /// Message sent when the main window is closing
  /// </summary>
  public class MainWindowClosingMessage
  {
  }
}
