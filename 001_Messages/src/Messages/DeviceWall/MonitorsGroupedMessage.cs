namespace RaldaZa.Messages
{
  /// <summary>
  /// Message telling whether the monitors of the physical wall are grouped
  /// </summary>
  public class MonitorsGroupedMessage
  {
    /// <summary>
    /// Whether the monitors are grouped
    /// </summary>
    public bool AreMonitorsGrouped;

    /// <summary>
    ///  Initializes a new instance of the <see cref="MonitorsGroupedMessage"/> class
    /// </summary>
    /// <param name="areMonitorsGrouped">Whether the monitors are grouped</param>
    public MonitorsGroupedMessage(bool areMonitorsGrouped)
    {
      AreMonitorsGrouped = areMonitorsGrouped;
    }
  }
}
