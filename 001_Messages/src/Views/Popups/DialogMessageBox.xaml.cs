using System.Windows;

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// Message with a close button and an optional "don't show this message again" box; its DataContext is a
    /// DialogPopUpContext and DialogService attaches what the close button does.
    /// </summary>
    public partial class DialogMessageBox : Window
    {
        /// <summary>
        /// Whether the user ticked "don't show this message again".
        /// </summary>
        public bool dontShowThisPopupAgain;

        public DialogMessageBox()
        {
            InitializeComponent();
        }

        private void DontShowThisPopupAgain_Click(object sender, RoutedEventArgs e)
        {
            this.dontShowThisPopupAgain = this.chkDontShowThisPopupAgain.IsChecked == true;
        }
    }
}
