// Stand-in for MahApps.Metro's MetroWindow: a window that shows its flyouts over its content (template in Themes/Generic.xaml).
using System.Windows;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A window with flyouts.
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty FlyoutsProperty =
            DependencyProperty.Register(nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow));

        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        /// <summary>
        /// Gets or sets the flyouts shown over the window's content.
        /// </summary>
        public FlyoutsControl Flyouts
        {
            get { return (FlyoutsControl)this.GetValue(FlyoutsProperty); }
            set { this.SetValue(FlyoutsProperty, value); }
        }
    }
}
