using System.Reflection;
using System.Windows;

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// The name and version of the program.
    /// </summary>
    public partial class AboutPopup : Window
    {
        public AboutPopup()
        {
            InitializeComponent();
            // Shows the executing assembly's four-part version number.
            this.VersionTextBlock.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
