namespace RaldaZa.Messages
{
  /// <summary>
  /// Message sent when the active design is about to be switched for another one
  /// </summary>
  public class SwitchDesignMessage
  {
  }
}
