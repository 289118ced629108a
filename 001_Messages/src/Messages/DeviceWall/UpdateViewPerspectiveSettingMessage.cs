namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to update the viewperspective Setting according to active design
  /// </summary>
  public class UpdateViewPerspectiveSettingMessage
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateViewPerspectiveSettingMessage"/> class.
    /// </summary>
    public UpdateViewPerspectiveSettingMessage()
    {
    }
  }
}
