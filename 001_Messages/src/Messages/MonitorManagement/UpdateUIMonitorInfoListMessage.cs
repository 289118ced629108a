namespace RaldaZa.Messages.MonitorManagement
{
/// <summary>
/// This message enables to notify the update about database monitors. Will be called in VMLocator upon monitorDB Update
/// </summary>
  public class UpdateUIMonitorInfoListMessage
  {
    #region Public fields

    /// <summary>
    /// Selected manufacturer in UI
    /// </summary>
    public string SelectedManufacturer;

    /// <summary>
    /// Selected model im UI
    /// </summary>
    public string SelectedModel;

    #endregion Public fields

    #region Public constructors

    /// <summary>
    /// Both selections are optional; an argument-free instance carries a null manufacturer and
    /// model, which receivers must handle.
    /// </summary>
    public UpdateUIMonitorInfoListMessage(string selectedManufacturer = null, string selectedModel = null)
    {
      this.SelectedManufacturer = selectedManufacturer;
      this.SelectedModel = selectedModel;
    }
    #endregion Public constructors
  }
}
