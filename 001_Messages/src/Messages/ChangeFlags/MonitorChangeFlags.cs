namespace RaldaZa.Messages
{
  using System;

  /// <summary>
  /// What changed on a monitor
  /// </summary>
  [Flags]
  public enum MonitorChangeFlags
  {
    UNDEFINED = 0,
    MONITOR_INFO_CHANGED = 1 << 0,
    MONITOR_POSITION_CHANGED = 1 << 1,
    MONITOR_ROTATION_CHANGED = 1 << 2
  }
}
