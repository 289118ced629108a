namespace RaldaZa.Messages.InputManagement
{
  using SelraVio;

  /// <summary>
  /// This message enables to notify the update about database inputs.  It is removed when the VMA has been
  /// updated.
  /// </summary>
  public class UpdateUIInputInfoListMessage
  {
    /// <summary>
    /// Selected input setting
    /// </summary>
    public string SelectInputSetting;

    /// <summary>
    /// Powerwall status
    /// </summary>
    public PowerWallStatus PWStatus;

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="selectInputSetting">selected input setting </param>
    /// <param name="pWStatus">Powerwall status</param>
    public UpdateUIInputInfoListMessage(string selectInputSetting = null, PowerWallStatus pWStatus = PowerWallStatus.Default)
    {
      // Every argument is optional: a bare instance holds a null selection and
      // PowerWallStatus.Default. The field is SelectInputSetting, not SelectedInputSetting.
      SelectInputSetting = selectInputSetting;
      PWStatus = pWStatus;
    }
  }
}
