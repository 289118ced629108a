namespace RaldaZa.Messages
{
  using System;

  /// <summary>
  /// What changed on a design (UNDEFINED, NONE, NO_CHANGE and NOT_APPLICABLE: nothing in particular, reload all)
  /// </summary>
  [Flags]
  public enum DesignChangeFlags
  {
    UNDEFINED = 0,
    NONE = UNDEFINED,
    NO_CHANGE = UNDEFINED,
    NOT_APPLICABLE = UNDEFINED,
    NEW_DESIGN_ADDED = 1 << 0,
    DESIGN_DELETED = 1 << 1,
    DESIGN_RENAMED = 1 << 2,
    DESIGN_SELECTION_CHANGED = 1 << 3,
    SAVE_DESIGN_REQUIRED = 1 << 4
  }
}
