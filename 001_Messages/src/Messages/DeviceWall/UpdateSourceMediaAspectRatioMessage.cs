namespace RaldaZa.Messages
{
  /// <summary>
  ///  Message used when the background source media aspect ratio has changed.
  /// </summary>
  public class UpdateSourceMediaAspectRatioMessage
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateSourceMediaAspectRatioMessage"/> class.
    /// </summary>
    public UpdateSourceMediaAspectRatioMessage()
    {
    }
  }
}
