namespace RaldaZa.Model
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// The client's dialogs (message boxes and confirmations), as the view models use them.
    /// </summary>
    public interface IInternalDialogService
    {
        /// <summary>
        /// The only synchronous overload, and the only one that can show a don't-show-again option.
        /// </summary>
        bool ShowMessage(string message, string title, bool dontShowThisMessageAgainVisible);
        Task ShowMessage(string message, string title);
        Task<bool> ShowMessage(string message, string title, string confirmationText, string cancellationText, Action<bool> afterHideCallback);
        Task ShowMessageBox(string message, string title);
    }
}
