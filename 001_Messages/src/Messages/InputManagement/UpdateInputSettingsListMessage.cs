namespace RaldaZa.Messages
{
  using SelraVio;

  /// <summary>
  /// Message enabling to inform the View the Input Settings list must be updated 
  /// </summary>
  public class UpdateInputSettingsListMessage
  {
    /// <summary>
    /// The flag indicating what must be updated (list or selection)
    /// </summary>
    public InputSettingsChangeFlags InputSettingsChangeFlags;

    /// <summary>
    /// Selected input setting name
    /// </summary>
    public string SelectedInputSetting;
    /// <summary>
    /// Powerwall status from SelraVio; it is PowerWallStatus.Default when the constructor is not
    /// given one.
    /// </summary>
    public SelraVio.PowerWallStatus PWStatus;

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="inputSettingsChangeFlags">the change flags indicating what changed (list, selection...)</param>
    /// <param name="selectedInputSetting">The selected input setting</param>
    /// <param name="pWStatus">Status if powerwall</param>
    public UpdateInputSettingsListMessage(InputSettingsChangeFlags inputSettingsChangeFlags, string selectedInputSetting = null, SelraVio.PowerWallStatus pWStatus = PowerWallStatus.Default)
    {
      // The change flags are the only required argument; the selected setting name stays null
      // unless the caller passes one.
      InputSettingsChangeFlags = inputSettingsChangeFlags;
      SelectedInputSetting = selectedInputSetting;
      PWStatus = pWStatus;
    }
  }
}
