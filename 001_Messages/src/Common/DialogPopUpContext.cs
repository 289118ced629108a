namespace RaldaZa.Common
{
    /// <summary>
    /// What a DialogPopup or DialogMessageBox shows (its DataContext, filled by DialogService).
    /// </summary>
    public class DialogPopUpContext
    {
        /// <summary>
        /// The message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The title of the window.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The text of the confirmation button.
        /// </summary>
        public string ConfirmationText { get; set; }

        /// <summary>
        /// The text of the cancellation button; none means no cancellation button.
        /// </summary>
        public string CancellationText { get; set; }

        /// <summary>
        /// Whether the "don't show this message again" box is shown.
        /// </summary>
        public bool DontShowThisMessageAgainVisible { get; set; }
    }
}
