using System.Windows;

namespace RaldaZa
{
    /// <summary>
    /// The client application: its resources (App.xaml) and its start window, MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
