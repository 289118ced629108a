// Stand-in for MahApps.Metro's Flyout: a panel with a header, shown at one side of its window while IsOpen is true
// (template in Themes/Generic.xaml).
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The side of the window where a flyout shows.
    /// </summary>
    public enum Position
    {
        Right
    }

    /// <summary>
    /// A panel that slides over its window.
    /// </summary>
    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout), new PropertyMetadata(false));

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(nameof(Position), typeof(Position), typeof(Flyout), new PropertyMetadata(Position.Right));

        static Flyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        /// <summary>
        /// Gets or sets a value indicating whether the flyout shows.
        /// </summary>
        public bool IsOpen
        {
            get { return (bool)this.GetValue(IsOpenProperty); }
            set { this.SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the side of the window where the flyout shows.
        /// </summary>
        public Position Position
        {
            get { return (Position)this.GetValue(PositionProperty); }
            set { this.SetValue(PositionProperty, value); }
        }
    }
}
