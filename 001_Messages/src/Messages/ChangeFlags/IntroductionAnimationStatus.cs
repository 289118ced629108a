namespace RaldaZa.Messages
{
  using System;

  /// <summary>
  /// Start or end of the introduction animation of the device wall
  /// </summary>
  [Flags]
  public enum IntroductionAnimationStatus
  {
    MEDIA_START = 1 << 0,
    MEDIA_END = 1 << 1
  }
}
