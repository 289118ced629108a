// Stand-in for MahApps.Metro's message dialogs (DialogManager.ShowMessageAsync and its settings and results):
// a plain WPF MessageBox owned by the window.
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// The buttons of a message dialog.
    /// </summary>
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    /// <summary>
    /// The button that closed a message dialog.
    /// </summary>
    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    /// <summary>
    /// Settings of a message dialog.
    /// </summary>
    public class MetroDialogSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether the owner window may close while the dialog shows.
        /// The message box here is modal, so its owner cannot close before the box does.
        /// </summary>
        public bool OwnerCanCloseWithDialog { get; set; }
    }

    /// <summary>
    /// Shows message dialogs over a MetroWindow.
    /// </summary>
    public static class DialogManager
    {
        /// <summary>
        /// Shows the message with OK (Affirmative) or OK and Cancel (AffirmativeAndNegative) and returns the button the user chose.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(
            this MetroWindow window,
            string title,
            string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative,
            MetroDialogSettings settings = null)
        {
            MessageBoxButton buttons = style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
            MessageBoxResult result = MessageBox.Show(window, message, title, buttons);
            return Task.FromResult(result == MessageBoxResult.OK ? MessageDialogResult.Affirmative : MessageDialogResult.Negative);
        }
    }
}
