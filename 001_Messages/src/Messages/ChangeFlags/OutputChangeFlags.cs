/*
 * Bit flags naming what changed on an output, one bit per change (1 << 0 to 1 << 6), so changes
 * combine with |.
 */
namespace RaldaZa.Messages
{
  using System;

  /// <summary>
  /// What changed on an output
  /// </summary>
  [Flags]
  public enum OutputChangeFlags
  {
    UNDEFINED = 0,
    OUTPUT_SELECTION_CHANGED = 1 << 0,
    OUTPUT_STATE_CHANGED = 1 << 1,
    OUTPUT_RECTANGLE_CHANGED = 1 << 2,
    OUTPUT_ROTATION_CHANGED = 1 << 3,
    PIN_SOURCE_CHANGED = 1 << 4,
    FORCE_OUTPUT_MODE_CHANGED = 1 << 5,
    DETAIL_TIMINGS_NAME_CHANGED = 1 << 6
  }
}
