namespace RaldaZa.Messages
{
  using System;

  /// <summary>
  /// What changed on a background media (UNDEFINED, NONE, NO_CHANGE and NOT_APPLICABLE: nothing in particular, reload all)
  /// </summary>
  [Flags]
  public enum BackgroundMediaChangeFlags
  {
    UNDEFINED = 0,
    NONE = UNDEFINED,
    NO_CHANGE = UNDEFINED,
    NOT_APPLICABLE = UNDEFINED,
    MEDIA_ADDED = 1 << 0,
    MEDIA_DELETED = 1 << 1,
    MEDIA_RENAMED = 1 << 2,
    MEDIA_SELECTION_CHANGED = 1 << 3,
    MEDIA_PATH_CHANGED = 1 << 4,
    MEDIA_RECTANGLE_CHANGED = 1 << 5,
    MEDIA_VISIBILITY_CHANGED = 1 << 6,
    MEDIA_ASPECT_RATIO_ENABLED = 1 << 7,
    MEDIA_ASPECT_RATIO_DISABLED = 1 << 8
  }
}
