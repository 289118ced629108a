namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to update the selected monitor
  /// </summary>
  public class UpdateSelectedMonitorMessage
  {
    public string MonitorConfigId;

    public MonitorChangeFlags MonitorChangeFlag;

    /// <summary>
    ///  Initializes a new instance of the <see cref="UpdateSelectedMonitorMessage"/> class
    /// </summary>
    /// <param name="monitorConfigId">Monitor config id</param>
    /// <param name="monitorChangeFlag">Flag indicating what changed on the monitor</param>
    public UpdateSelectedMonitorMessage(string monitorConfigId, MonitorChangeFlags monitorChangeFlag)
    {
      // Unlike most update messages here, both arguments are required, so there is no UNDEFINED
      // default flag.
      MonitorConfigId = monitorConfigId;
      MonitorChangeFlag = monitorChangeFlag;
    }
  }
}
