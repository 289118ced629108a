namespace RaldaZa.Messages
{
  /// <summary>
  /// Message sent when the active design is being closed
  /// </summary>
  public class DesignClosingMessage
  {
  }
}
