// Stand-in for MahApps.Metro's FlyoutsControl: holds a window's flyouts, laid over one another (template in Themes/Generic.xaml).
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The flyouts of a MetroWindow.
    /// </summary>
    public class FlyoutsControl : ItemsControl
    {
        static FlyoutsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlyoutsControl), new FrameworkPropertyMetadata(typeof(FlyoutsControl)));
        }
    }
}
