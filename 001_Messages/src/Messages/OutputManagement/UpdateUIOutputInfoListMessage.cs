namespace RaldaZa.Messages.OutputManagement
{
  using SelraVio;

  /// <summary>
  /// This message enables to notify the update about database outputs.  It is removed when the VMA has been
  /// updated.
  /// </summary>
  public class UpdateUIOutputInfoListMessage
  {
    /// <summary>
    /// Selected output setting
    /// </summary>
    public string SelectOutputSetting;
    
    /// <summary>
    /// Powerwall status
    /// </summary>
    public PowerWallStatus PwStatus;

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="selectOutputSetting">selected output setting</param>
    /// <param name="pWStatus">Powerwall status</param>
    public UpdateUIOutputInfoListMessage(string selectOutputSetting = null, PowerWallStatus pWStatus = PowerWallStatus.Default)
    {
      // Both arguments are optional, so a bare instance holds a null selection and
      // PowerWallStatus.Default; the field is SelectOutputSetting.
      SelectOutputSetting = selectOutputSetting;
      PwStatus = pWStatus;
    }
  }
}
