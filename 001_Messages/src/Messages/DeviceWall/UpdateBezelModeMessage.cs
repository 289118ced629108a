namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to tell the view models whether the bezel settings are in live mode
  /// </summary>
  public class UpdateBezelModeMessage
  {
    /// <summary>
    /// Whether the bezel settings are in live mode
    /// </summary>
    public bool IsBezelInLiveMode;

    /// <summary>
    ///  Initializes a new instance of the <see cref="UpdateBezelModeMessage"/> class
    /// </summary>
    /// <param name="isBezelInLiveMode">Whether the bezel settings are in live mode</param>
    public UpdateBezelModeMessage(bool isBezelInLiveMode)
    {
      IsBezelInLiveMode = isBezelInLiveMode;
    }
  }
}
