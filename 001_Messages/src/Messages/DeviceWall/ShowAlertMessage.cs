namespace RaldaZa.Messages
{
  using static RaldaZa.ViewModel.Alert;

  /// <summary>
  /// Message used to show an popup message to user
  /// </summary>
  public class ShowAlertMessage
  {
    /// <summary>
    /// Alert duration
    /// </summary>
    public int Duration;

    /// <summary>
    /// Alert Type
    /// </summary>
    public AlertTypes AlertType;

    /// <summary>
    /// Alert Message
    /// </summary>
    public string Message;

    /// <summary>
    ///  Initializes a new instance of the <see cref="ShowAlertMessage"/> class
    /// </summary>
    /// <param name="alertType">Alert Type</param>
    /// <param name="message">Message</param>
    /// <param name="duration">Duraion</param>
    public ShowAlertMessage(AlertTypes alertType, string message, int duration)
    {
      // Duration is stored as given; its unit and how zero or negative values behave rest with the
      // receiver.
      Duration = duration;
      AlertType = alertType;
      // The text is not checked; a null string passes through unchanged.
      Message = message;
    }
  }
}
