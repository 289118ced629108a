/*
 * Message class with no data; receivers can act only on its type.
 */
namespace RaldaZa.Messages
{
  public class LeftPanelsResizedMessage
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public LeftPanelsResizedMessage()
    {
    }
  }
}
