/*
 * Message class with no fields, so its type alone carries the signal.
 */
namespace RaldaZa.Messages.MainWindow
{
  public class IsLeftPanelOverCanvasMessage
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public IsLeftPanelOverCanvasMessage()
    {
    }
  }
}
