namespace RaldaZa.Messages
{
  using System;

  /// <summary>
  /// What changed in the monitor database
  /// </summary>
  [Flags]
  public enum MonitorDBChangeFlags
  {
    UNDEFINED = 0,
    MONITOR_ADDED = 1 << 0,
    MONITOR_DELETED = 1 << 1,
    MONITOR_EDITTED = 1 << 2,
    MONITOR_RENAMED = 1 << 3
  }
}
