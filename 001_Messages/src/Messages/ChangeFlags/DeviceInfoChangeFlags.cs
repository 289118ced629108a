namespace RaldaZa.Messages
{
  using System;

  /// <summary>
  /// What changed on the information of a network device (UNDEFINED and NOT_APPLICABLE: nothing in particular, reload all)
  /// </summary>
  [Flags]
  public enum DeviceInfoChangeFlags
  {
    UNDEFINED = 0,
    NOT_APPLICABLE = UNDEFINED,
    DEVICE_INFO_SELECTION_CHANGED = 1 << 0,
    DEVICE_INFO_LOCATE_STATUS_CHANGED = 1 << 1,
    DEVICE_INFO_LOCK_STATUS_CHANGED = 1 << 2
  }
}
