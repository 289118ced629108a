/*
 * Bit flags naming what changed on a device, one bit per change, so several changes combine with |
 * into one value and are tested with &.
 */
namespace RaldaZa.Messages
{
  using System;

  /// <summary>
  /// What changed on a device (UNDEFINED, NONE and NOT_APPLICABLE: nothing in particular, reload all)
  /// </summary>
  [Flags]
  public enum DeviceChangeFlags
  {
    UNDEFINED = 0,
    /// <summary>
    /// NONE and NOT_APPLICABLE equal UNDEFINED (0), so they can't be told apart, and HasFlag on
    /// them is true for any value.
    /// </summary>
    NONE = UNDEFINED,
    NOT_APPLICABLE = UNDEFINED,
    DEVICE_ADDED = 1 << 0,
    DEVICE_DELETED = 1 << 1,
    DEVICE_RENAMED = 1 << 2,
    DEVICE_SELECTION_CHANGED = 1 << 3,
    DEVICE_LAYOUT_CHANGED = 1 << 4,
    DEVICE_CONFIGURATION_ADDED = 1 << 5,
    DEVICE_CONFIGURATION_DELETED = 1 << 6,
    DEVICE_CONFIGURATION_SELECTION_CHANGED = 1 << 7,
    DEVICE_CURRENT_CONFIGURATION_SELECTION_CHANGED = 1 << 8,
    DEVICE_COPY_PROTECTION_SUPPORT_CHANGED = 1 << 9,
    DEVICE_NETWORK_CONFIG_CHANGED = 1 << 10,
    DEVICE_UPLOADED = 1 << 11,
    DEVICE_DOWNLOADED = 1 << 12,
    INPUT_SETTINGS_CHANGED = 1 << 13,
    OUTPUT_SELECTION_CHANGED = 1 << 14
  }
}
