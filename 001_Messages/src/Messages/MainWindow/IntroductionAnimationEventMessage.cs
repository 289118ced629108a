namespace RaldaZa.Messages
{
  /// <summary>
  /// Message sent when the introduction animation of the device wall starts or ends
  /// </summary>
  public class IntroductionAnimationEventMessage
  {
    /// <summary>
    /// The grid of the device wall panel holding the introduction media
    /// </summary>
    public System.Windows.Controls.Grid DeviceWallPanelGridContainer;

    /// <summary>
    /// Start or end of the introduction animation
    /// </summary>
    public IntroductionAnimationStatus IntroductionAnimationFlag;

    /// <summary>
    ///  Initializes a new instance of the <see cref="IntroductionAnimationEventMessage"/> class
    /// </summary>
    /// <param name="deviceWallPanelGridContainer">The grid of the device wall panel</param>
    /// <param name="introductionAnimationFlag">Start or end of the introduction animation</param>
    public IntroductionAnimationEventMessage(System.Windows.Controls.Grid deviceWallPanelGridContainer, IntroductionAnimationStatus introductionAnimationFlag)
    {
      DeviceWallPanelGridContainer = deviceWallPanelGridContainer;
      IntroductionAnimationFlag = introductionAnimationFlag;
    }
  }
}
