namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to show a help page to user
  /// </summary>
  public class ShowHelpMessage
  {
    /// <summary>
    /// Help page name
    /// </summary>
    public string PageName;

    /// <summary>
    ///  Initializes a new instance of the <see cref="ShowHelpMessage"/> class
    /// </summary>
    /// <param name="pageName">Help page name</param> 
    public ShowHelpMessage(string pageName)
    {
      // The page name is passed through unchecked, so an unknown or null name reaches the
      // receiver.
      PageName = pageName;
    }
  }
}
