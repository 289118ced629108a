namespace RaldaZa.Messages.DeviceConfig
{
  /// <summary>
  ///   message sent to VM to Update the maximize source media button from UI side
  /// </summary>
  public class UpdateMaximizeSourceMediaButtonStateMessage 
  {
    /// <summary>
    /// Carries no data; receiving the message is the whole signal.
    /// </summary>
    public UpdateMaximizeSourceMediaButtonStateMessage() { }
  }
}
