using System.Windows;
using System.Windows.Controls;
using RaldaZa.ViewModel;

namespace RaldaZa.Views.Controls
{
    /// <summary>
    /// Shows the message of an Alert (its DataContext) while the alert is visible.
    /// </summary>
    public partial class AlertControl : UserControl
    {
        public AlertControl()
        {
            InitializeComponent();
        }

        private void DismissButton_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as Alert)?.Dismiss();
        }
    }
}
