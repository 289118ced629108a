namespace RaldaZa.Messages
{
  using System;

  /// <summary>
  /// What changed in the list of input settings
  /// </summary>
  [Flags]
  public enum InputSettingsChangeFlags
  {
    UNDEFINED = 0,
    ADDED = 1 << 0,
    DELETED = 1 << 1,
    EDITTED = 1 << 2,
    RENAMED = 1 << 3
  }
}
