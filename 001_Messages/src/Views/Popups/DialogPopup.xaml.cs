using System.Windows;

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// Message with a confirmation and an optional cancellation button; its DataContext is a DialogPopUpContext and
    /// DialogService attaches what the buttons do.
    /// </summary>
    public partial class DialogPopup : Window
    {
        /// <summary>
        /// Only loads the XAML. Text and button actions arrive through the DataContext.
        /// </summary>
        public DialogPopup()
        {
            InitializeComponent();
        }
    }
}
