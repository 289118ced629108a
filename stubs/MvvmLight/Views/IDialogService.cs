// Stand-in for MVVM Light's GalaSoft.MvvmLight.Views.IDialogService, with the members that the client's DialogService has.
using System;
using System.Threading.Tasks;

namespace GalaSoft.MvvmLight.Views
{
    /// <summary>
    /// Shows messages to the user.
    /// </summary>
    public interface IDialogService
    {
        Task ShowMessage(string message, string title);

        Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback);

        Task ShowMessageBox(string message, string title);
    }
}
