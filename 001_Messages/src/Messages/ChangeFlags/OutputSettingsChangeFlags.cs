namespace RaldaZa.Messages
{
  using System;

  /// <summary>
  /// What changed in the list of output settings
  /// </summary>
  [Flags]
  public enum OutputSettingsChangeFlags
  {
    UNDEFINED = 0,
    ADDED = 1 << 0,
    DELETED = 1 << 1,
    EDITTED = 1 << 2,
    RENAMED = 1 << 3
  }
}
