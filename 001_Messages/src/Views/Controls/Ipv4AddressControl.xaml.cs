using System.Windows;
using System.Windows.Controls;

namespace RaldaZa.Views.Controls
{
    /// <summary>
    /// Entry of an IPv4 address (text); raises TextChanged when the text changes.
    /// </summary>
    public partial class Ipv4AddressControl : UserControl
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register("Address",
            typeof(string), typeof(Ipv4AddressControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Ipv4AddressControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised when the text of the address changes.
        /// </summary>
        public event TextChangedEventHandler TextChanged;

        /// <summary>
        /// The address as typed.
        /// </summary>
        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        private void AddressTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }
    }
}
