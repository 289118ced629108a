using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using RaldaZa.ViewModel;
using RaldaZa.ViewModel.Messages.NetworkSettings;
using SelraVio;

namespace RaldaZa.Views.Components.DeviceConfigComponents
{
    /// <summary>
    ///     Interaction logic for NetworkSettingsPanel.xaml
    /// </summary>
    public partial class NetworkSettingsPanel
    {
        public static readonly DependencyProperty AlertControlProperty = DependencyProperty.Register("AlertControl",
            typeof(Alert), typeof(NetworkSettingsPanel), new PropertyMetadata(null));

        public NetworkSettingsPanel()
        {
            // Assigned before InitializeComponent, so the XAML sees an existing alert from the
            // start.
            AlertControl = new Alert();

            InitializeComponent();
            // Lets other parts of the app ask this panel to send its settings; the message content
            // is not used.
            Messenger.Default.Register<SetDeviceNetworkConfigMessage>(this, SetDeviceNetworkConfig);
        }

        public Alert AlertControl
        {
            get => (Alert) GetValue(AlertControlProperty);
            set => SetValue(AlertControlProperty, value);
        }

        /// <summary>
        /// Returns null after showing an error alert when a manual section is invalid. Otherwise it
        /// dismisses the alert and returns the config. In automatic mode, invalid addresses are not
        /// an error; those fields are simply left unset.
        /// </summary>
        public NetworkConfig BuildUserNetworkConfig()
        {
            // Pre-validation of the network config parameters - Check each parameters individually for valid IPv4 value

            var isIpValid = ViewModelCommon.IsIPv4Valid(IpIpv4AddressControl.Address);
            var isSubnetValid = ViewModelCommon.IsIPv4Valid(SubnetIpv4AddressControl.Address);
            var isDefaultGatewayValid = ViewModelCommon.IsIPv4Valid(DefaultGatewayIpv4AddressControl.Address);
            var isPreferredDnsValid = ViewModelCommon.IsIPv4Valid(PreferredDnsIpv4AddressControl.Address);
            var networkConfig = new NetworkConfig();

            // DHCP
            if (AutoDhcpRadioButton.IsChecked.Value) //  Auto; validates if the IP, subnet and gateway are valid
            {
                networkConfig.DHCP = true;

                // All three must be valid or none is copied, so a partial address set is never
                // sent. Non-short-circuit & makes no difference because every flag is already
                // computed.
                if (isIpValid & isSubnetValid & isDefaultGatewayValid)
                {
                    networkConfig.IPAddress = IpIpv4AddressControl.Address;
                    networkConfig.SubnetMask = SubnetIpv4AddressControl.Address;
                    networkConfig.Gateway = DefaultGatewayIpv4AddressControl.Address;
                }
            }
            else //  Manual
            {
                // Manual mode requires IP, subnet and gateway together; any one failing rejects
                // the whole config.
                if (!isIpValid || !isSubnetValid || !isDefaultGatewayValid)
                {
                    var alert = (string) Application.Current.Resources["RsErrorMessageInvalidNetworkConfiguration"];
                    AlertControl.ShowErrorAlert(alert);
                    return null;
                }

                networkConfig.DHCP = false;
                networkConfig.IPAddress = IpIpv4AddressControl.Address;
                networkConfig.SubnetMask = SubnetIpv4AddressControl.Address;
                networkConfig.Gateway = DefaultGatewayIpv4AddressControl.Address;
            }

            //  DNS
            if (AutoDnsRadioButton.IsChecked.Value) // Auto; validates preferred DNS
            {
                networkConfig.AutomaticDNS = true;
                // With automatic DNS, a typed DNS address is still sent when valid, otherwise left
                // unset.
                if (isPreferredDnsValid)
                {
                    networkConfig.PreferredDNS = PreferredDnsIpv4AddressControl.Address;
                }
            }
            else //  Manual
            {
                networkConfig.AutomaticDNS = false;
                if (!isPreferredDnsValid)
                {
                    var alert = (string) Application.Current.Resources["RsErrorMessageInvalidNetworkConfiguration"];
                    AlertControl.ShowErrorAlert(alert);
                    return null;
                }

                networkConfig.PreferredDNS = PreferredDnsIpv4AddressControl.Address;
            }

            // Reached only when both sections passed, so an alert from an earlier attempt is
            // cleared.
            AlertControl.Dismiss();
            return networkConfig;
        }


        /// <summary>
        ///     Set Automatic (from DHCP) IP address
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoDhcpRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Uncheck the manual button
            ManualDhcpRadioButton.IsChecked = false;

            // Reset the IP, Subnet and Gateway modules
            IpIpv4AddressControl.Address = string.Empty;
            // Cleared before sending so manual values left in the boxes are not carried into the
            // DHCP config.
            SubnetIpv4AddressControl.Address = string.Empty;
            DefaultGatewayIpv4AddressControl.Address = string.Empty;

            // Set the config
            SetDeviceNetworkConfig();
        }

        /// <summary>
        ///     Set Automatic (from DHCP) DNS server configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoDnsRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Reset the Preferred DNS module
            PreferredDnsIpv4AddressControl.Address = string.Empty;

            // Set the config
            SetDeviceNetworkConfig();
        }

        /// <summary>
        ///     Set the Network config using the SetDeviceNetworkConfigCommand
        /// </summary>
        /// <param name="message"></param>
        private void SetDeviceNetworkConfig(SetDeviceNetworkConfigMessage message)
        {
            SetDeviceNetworkConfig();
        }

        /// <summary>
        ///     Set the Network config using the SetDeviceNetworkConfigCommand
        /// </summary>
        private void SetDeviceNetworkConfig()
        {
            // Validates if the user config is valid
            var networkConfig = BuildUserNetworkConfig();
            // Null means a manual section failed and the alert is already shown; nothing is sent.
            if (networkConfig == null)
            {
                return;
            }

            // Validate if the NetworkSettingsModel is valid
            if (!(DataContext is NetworkSettingsModel networkSettingsModel))
            {
                // Without a NetworkSettingsModel as DataContext there is no command to run.
                return;
            }

            // The panel has no MAC input, so it is copied from the active config; the other fields
            // come from the user.
            networkConfig.MacAddress = networkSettingsModel.ActiveNetworkConfig.MacAddress;

            // Execute the SetDeviceNetworkConfigCommand command via the model
            if (networkSettingsModel.SetNetworkConfigCommand.CanExecute(networkConfig))
            {
                // CanExecute is checked with the same config that will be executed.
                networkSettingsModel.SetNetworkConfigCommand.Execute(networkConfig);
            }
        }

        /// <summary>
        ///     Set Manual IP address
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManualDhcpRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Set the config
            SetDeviceNetworkConfig();
        }

        /// <summary>
        ///     Set Manual DNS server configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManualDnsRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Set the config
            SetDeviceNetworkConfig();
        }

        /// <summary>
        /// Sends only when the panel is hidden. Sending on show would push settings as soon as it
        /// opens.
        /// </summary>
        private void NetworkConfigUserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Must be false -> else the update will happend as soon as the usercontrol is called
            if ((bool) e.NewValue) return;

            // Set the config
            SetDeviceNetworkConfig();
        }

        /// <summary>
        /// Every keystroke in an address control sends the config. In manual mode an incomplete
        /// address shows the error alert while the user is still typing.
        /// </summary>
        private void Ipv4AddressControl_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Set the config
            SetDeviceNetworkConfig();
        }
    }
}
