namespace RaldaZa.Messages
{
  using SelraVio;

  /// <summary>
  /// This class is used to create a message to trigger udapte of layout
  /// </summary>
  public class UpdateOutputSettingsListMessage
  {
    /// <summary>
    /// Change flags indicating what changed in the viewdatableoutputs list
    /// </summary>
    public OutputSettingsChangeFlags OutputSettingsChangeFlags;

    /// <summary>
    /// Selected output setting name
    /// </summary>
    public string SelectedOutputSetting;
    /// <summary>
    /// Named PwStatus here but PWStatus in UpdateInputSettingsListMessage; code handling both
    /// messages must use each spelling.
    /// </summary>
    public SelraVio.PowerWallStatus PwStatus;

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="outputSettingsChangeFlags">the change flags indicating what changed (list, selection...)</param>
    /// <param name="selectedOutputSetting">The selected output setting</param>
    /// <param name="pWStatus">Status if powerwall</param>
    public UpdateOutputSettingsListMessage(OutputSettingsChangeFlags outputSettingsChangeFlags, string selectedOutputSetting = null, SelraVio.PowerWallStatus pWStatus = PowerWallStatus.Default)
    {
      // Only the change flags are required; the selection stays null and the status
      // PowerWallStatus.Default when omitted.
      OutputSettingsChangeFlags = outputSettingsChangeFlags;
      SelectedOutputSetting = selectedOutputSetting;
      PwStatus = pWStatus;
    }
  }
}
