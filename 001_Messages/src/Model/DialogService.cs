/*
 * Shows modal popups that belong to the application's main window, centered on it and hidden from
 * the taskbar. The two ShowMessage overloads that take no button texts build a DialogMessageBox
 * with a DialogPopUpContext as its data context. They block in ShowDialog, and any exception
 * raised while the window is shown is logged rather than rethrown. The confirm/cancel overload
 * shows a DialogPopup from CreateDialog, whose button handlers close the window and then report
 * the choice through callbacks. ShowMessageBox does its work through the application dispatcher
 * and returns that operation's task.
 */
namespace RaldaZa.Model
{
    using GalaSoft.MvvmLight.Views;
    using RaldaZa.Common;
    using RaldaZa.Views.Popups;
    using SelraVio;
    using System;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Displays dialog service instance.
    /// </summary>
    public sealed partial class DialogService : IInternalDialogService, IDialogService
    {
        /// <summary>
        /// Static logger shared by every instance; in this class only the catch blocks of the two
        /// ShowMessage overloads write to it.
        /// </summary>
        private static QH2GOLogger.ILogger log = QH2GOLogger.LogManager.GetLoggerByName("PowerwallUILog.log");

        /// <summary>
        /// Shows Message.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="title">Message title.</param>
        /// <param name="dontShowThisMessageAgainVisible">Dont Show This Message Again when dialog is visible.</param>
        /// <returns>Dont show this message again response.</returns>
        public bool ShowMessage(string message, string title, bool dontShowThisMessageAgainVisible)
        {
            // MethodName
            string logStr = string.Format("{0} - {1}", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName());

            // The popup reads its text from this context through its data context; the visibility
            // flag is forwarded unchanged.
            DialogPopUpContext context = new DialogPopUpContext();
            context.Message = message;
            context.Title = title;
            context.DontShowThisMessageAgainVisible = dontShowThisMessageAgainVisible;
            DialogMessageBox dialogPopup = new DialogMessageBox();

            dialogPopup.DataContext = context;
            dialogPopup.ShowInTaskbar = false;
            // Setting Owner keeps the popup attached to the main window, and CenterOwner uses that
            // owner to place it.
            dialogPopup.Owner = Application.Current.MainWindow;
            dialogPopup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialogPopup.ResizeMode = ResizeMode.NoResize;
            // This is set only by the close button's handler, so closing the window any other way
            // returns false whatever the popup's own field holds.
            bool dontShowThisMessageAgainUserResponse = false;

            // The lambda copies the popup's field into the captured local before calling Close, so
            // the value is in place by the time ShowDialog returns below.
            dialogPopup.btnDialogClose.Click += (s, e) =>
            {
                ////User selected dont show this messagebox again.
                dontShowThisMessageAgainUserResponse = dialogPopup.dontShowThisPopupAgain;
                dialogPopup.Close();
            };

            try
            {
                // ShowDialog blocks until the window closes; if it throws, the error is logged
                // with the class and method prefix in logStr and the current response is still
                // returned.
                dialogPopup.ShowDialog();
            }
            catch
            {
                log.Error(logStr + " - Unknown error");
            }

            return dontShowThisMessageAgainUserResponse;
        }

        /// <summary>
        /// Shows Message.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="title">Message title.</param>
        /// <returns>Task.</returns>
        public Task ShowMessage(string message, string title)
        {
            // MethodName
            string logStr = string.Format("{0} - {1}", Utils.GetCurrentAssemblyAndClassName(), Utils.GetCurrentMethodName());

            DialogPopUpContext context = new DialogPopUpContext();
            context.Message = message;
            context.Title = title;

            DialogMessageBox dialogPopup = new DialogMessageBox();

            dialogPopup.DataContext = context;
            dialogPopup.ShowInTaskbar = false;
            dialogPopup.Owner = Application.Current.MainWindow;
            dialogPopup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialogPopup.ResizeMode = ResizeMode.NoResize;

            dialogPopup.btnDialogClose.Click += (s, e) =>
            {
                dialogPopup.Close();
            };

            try
            {
                dialogPopup.ShowDialog();
            }
            catch
            {
                log.Error(logStr + " - Unknown error");
            }

            // Returns an already completed task, because the dialog has closed before this line
            // runs.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Shows message.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="title">Message title.</param>
        /// <param name="confirmationText">Confirmation text.</param>
        /// <param name="cancellationText">Cancellation text.</param>
        /// <param name="afterHideCallback">Callback dependancy.</param>
        /// <returns>Task.</returns>
        public async Task<bool> ShowMessage(
            string message,
            string title,
            string confirmationText,
            string cancellationText,
            Action<bool> afterHideCallback)
        {
            // This becomes true only through the OK handler and false through the Cancel handler;
            // closing the window another way leaves it false and never invokes afterHideCallback.
            bool response = false;
            // The plain callback is passed as null, so CreateDialog wires both OK and Cancel to
            // the response lambda.
            var dialogWindow = this.CreateDialog(
                message, title, confirmationText, cancellationText, null, r => { response = r; afterHideCallback?.Invoke(r); });
            // Nothing is awaited, so ShowDialog blocks here and the returned task is already
            // complete, with any callback already run.
            dialogWindow.ShowDialog();
            return response;
        }

        /// <summary>
        /// Shows message.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="title">Message title.</param>
        /// <returns>Task.</returns>
        public Task ShowMessageBox(string message, string title)
        {
            // InvokeAsync runs the body on the UI thread; the returned task completes once
            // ShowDialog returns, that is, when the popup closes.
            return Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // default confirmationText is Resources["RsOk"]
                DialogPopUpContext context = new DialogPopUpContext();
                context.Message = message;
                context.Title = title;
                context.ConfirmationText = (string)Application.Current.Resources["RsOk"];
                context.CancellationText = null;

                // Unlike CreateDialog, no button handlers are attached here.
                var dialogPopUp = new DialogPopup()
                {
                    DataContext = context,
                    ShowInTaskbar = false,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                dialogPopUp.ShowDialog();
            }).Task;
        }

        /// <summary>
        /// Create message dialog.
        /// </summary>
        /// <param name="message">Multilines message.</param>
        /// <param name="title">Message title.</param>
        /// <param name="confirmationText">Confirmation button score.</param>
        /// <param name="cancellationText">Cancellation button score.</param>
        /// <param name="afterHideCallback">Callback dependency.</param>
        /// <param name="afterHideCallbackWithResponse">Callback with response dependency.</param>
        /// <returns>dialog popup.</returns>
        private DialogPopup CreateDialog(
            string message,
            string title,
            string confirmationText = null,
            string cancellationText = null,
            Action afterHideCallback = null,
            Action<bool> afterHideCallbackWithResponse = null)
        {
            // Only null falls back to the "RsOk" resource string; an empty string is kept as
            // given.
            if (confirmationText == null)
            {
                confirmationText = (string)Application.Current.Resources["RsOk"];
            }

            DialogPopUpContext context = new DialogPopUpContext();
            context.Message = message;
            context.Title = title;
            context.ConfirmationText = confirmationText;
            context.CancellationText = cancellationText;

            var dialogPopUp = new DialogPopup()
            {
                DataContext = context,
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // When both callbacks are supplied only this one is wired: OK closes the window and
            // calls it, and Cancel gets no handler from this method.
            if (afterHideCallback != null)
            {
                dialogPopUp.btnDialogOk.Click += (s, e) =>
                {
                    dialogPopUp.Close();
                    afterHideCallback();
                };
            }

            // Example: afterHideCallback null and a response callback given, so OK reports true
            // and Cancel reports false, each after Close.
            if (afterHideCallbackWithResponse != null && afterHideCallback == null)
            {
                dialogPopUp.btnDialogOk.Click += (s, e) =>
                {
                    dialogPopUp.Close();
                    afterHideCallbackWithResponse(true);
                };

                dialogPopUp.btnDialogCancel.Click += (s, e) =>
                {
                    dialogPopUp.Close();
                    afterHideCallbackWithResponse(false);
                };
            }

            // The popup is returned without being shown; the caller must call ShowDialog.
            return dialogPopUp;
        }
    }
}
