namespace RaldaZa.Messages
{
  public class UpdateActiveBackgroundMediaMessage
  {
    public string BackgroundMediaName;

    public BackgroundMediaChangeFlags ChangeFlags;

    /// <summary>
    ///  Initializes a new instance of the <see cref="UpdateActiveBackgroundMediaMessage"/> class
    /// </summary>
    /// <param name="mediaName">Media name</param>
    /// <param name="changeFlags">Change flags</param>
    public UpdateActiveBackgroundMediaMessage(string mediaName = null, BackgroundMediaChangeFlags changeFlags = BackgroundMediaChangeFlags.UNDEFINED)
    {
      // Both arguments are optional; a bare instance carries a null media name and UNDEFINED
      // change flags.
      BackgroundMediaName = mediaName;
      ChangeFlags = changeFlags;
    }
  }
}
