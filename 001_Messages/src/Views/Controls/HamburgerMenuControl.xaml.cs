/*
 * A hamburger menu user control whose code-behind only loads its XAML and exposes three dependency
 * properties for bindings and styles: whether the menu is collapsed, a brush for its lines and a
 * brush for its mouse-over background. None of them has a change callback, so any reaction to
 * their values has to come from the markup that binds to them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RaldaZa.Views.Controls
{
    /// <summary>
    /// Interaction logic for HamburgerMenuControl.xaml
    /// </summary>
    public partial class HamburgerMenuControl : UserControl
    {
        public HamburgerMenuControl()
        {
            InitializeComponent();
        }

        #region Dependency properties
        /// <summary>
        /// Defaults to true, so a control that never sets it starts collapsed.
        /// </summary>
        public static readonly DependencyProperty IsMenuCollapsedProperty = DependencyProperty.Register("IsMenuCollapsed", typeof(bool), typeof(HamburgerMenuControl), new PropertyMetadata(true));
        /// <summary>
        /// The defaults are the shared White and DarkGray brushes from the Brushes class, used
        /// whenever no value is set.
        /// </summary>
        public static readonly DependencyProperty LinesColorProperty = DependencyProperty.Register("LinesColor", typeof(Brush), typeof(HamburgerMenuControl), new PropertyMetadata(Brushes.White));
        public static readonly DependencyProperty MouseOverBackgroundColorProperty = DependencyProperty.Register("MouseOverBackgroundColor", typeof(Brush), typeof(HamburgerMenuControl), new PropertyMetadata(Brushes.DarkGray));

        #endregion

        #region Public Properties        
        public bool IsMenuCollapsed
        {
            get => (bool)GetValue(IsMenuCollapsedProperty);
            set => SetValue(IsMenuCollapsedProperty, value);
        }

        public Brush LinesColor
        {
            get => (Brush) GetValue(LinesColorProperty);
            set => SetValue(LinesColorProperty, value);
        }

        public Brush MouseOverBackgroundColor
        {
            get => (Brush)GetValue(MouseOverBackgroundColorProperty);
            set => SetValue(MouseOverBackgroundColorProperty, value);
        }
        #endregion
    }
}
