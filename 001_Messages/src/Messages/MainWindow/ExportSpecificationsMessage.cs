namespace RaldaZa.Messages
{
  /// <summary>
  /// Message sent when the user asks to export the specifications of the active design
  /// </summary>
  public class ExportSpecificationsMessage
  {
  }
}
