/*
 * Holds one alert's type, text and visibility for binding. Each ShowAlert replaces the last alert,
 * and a timer, if one is started, hides it only when no later ShowAlert or Dismiss has come in
 * between.
 */
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// A message shown in an AlertControl for some seconds (0: until dismissed or replaced).
    /// </summary>
    public class Alert : ViewModelBase
    {
        public enum AlertTypes
        {
            Error,
            Success
        }

        private AlertTypes alertType;
        private string message;
        private bool isVisible;

        // Counts the alerts shown, so that the timer of an older alert doesn't dismiss a newer one.
        private int alertCount;

        public AlertTypes AlertType
        {
            get { return alertType; }
            set { Set(ref alertType, value); }
        }

        public string Message
        {
            get { return message; }
            set { Set(ref message, value); }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { Set(ref isVisible, value); }
        }

        public void ShowAlert(AlertTypes type, string alertMessage, int seconds)
        {
            // Interlocked.Increment returns the new count, and that value becomes this alert's
            // number for its timer to compare.
            int shownAlert = Interlocked.Increment(ref alertCount);
            AlertType = type;
            Message = alertMessage;
            IsVisible = true;

            // A seconds value of 0, which is the default for ShowErrorAlert and ShowSuccessAlert,
            // or below 0 starts no timer, so the alert stays until Dismiss or the next ShowAlert.
            if (seconds > 0)
            {
                Task.Delay(seconds * 1000).ContinueWith(task =>
                {
                    // Example: an alert shown for 5 s takes number 1 and another shown 2 s later
                    // takes 2; at 5 s the first timer reads 2, not 1, and leaves the second alert
                    // visible.
                    if (shownAlert == Volatile.Read(ref alertCount))
                    {
                        IsVisible = false;
                    }
                });
            }
        }

        public void ShowErrorAlert(string alertMessage, int seconds = default)
        {
            ShowAlert(AlertTypes.Error, alertMessage, seconds);
        }

        public void ShowSuccessAlert(string alertMessage, int seconds = default)
        {
            ShowAlert(AlertTypes.Success, alertMessage, seconds);
        }

        public void Dismiss()
        {
            Interlocked.Increment(ref alertCount);
            IsVisible = false;
        }
    }
}
