namespace RaldaZa.Messages
{
  using SelraVio;
  using RaldaZa.ViewModel;
  /// <summary>
  /// Message notifying that the preferences settings have been updated
  /// </summary>
  public class UpdatePreferencesSetttingsMessage
  {
    public bool WillCurrentExpanderStatePreferenceBeApplied;
    /// <summary>
    /// Defaults to false when the sender passes no argument; only an explicit true sets it.
    /// </summary>
    public UpdatePreferencesSetttingsMessage(bool willCurrentExpanderStatePreferenceBeApplied = false)
    {
      WillCurrentExpanderStatePreferenceBeApplied = willCurrentExpanderStatePreferenceBeApplied;
    }
  }
}
