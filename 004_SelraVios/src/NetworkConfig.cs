/*
 * Holds the editable network settings of one device: MAC address, DHCP flag, IP address, subnet
 * mask, DNS mode with preferred and alternate servers, and gateway. The parameterless constructor
 * and Reset put the same defaults in place, DHCP and automatic DNS on and every string empty, so a
 * change to one set of defaults has to be made in both. Clone copies through the copy constructor,
 * and IsEqual compares all eight settings field by field.
 */
namespace SelraVio
{
    public class NetworkConfig : NotifyBase
    {
        #region Fields
        private string macAddress;
        private bool dhcp;
        private string ipAddress;
        private string subnetMask;
        /// <summary>
        /// When true, PreferredDNS and AlternateDNS keep whatever they hold; nothing in this class
        /// clears them.
        /// </summary>
        private bool automaticDNS;
        private string preferredDNS;
        private string alternateDNS;
        private string gateway;
        #endregion

        #region Properties
        public string MacAddress
        {
            get { return macAddress; }
            set { SetField(ref macAddress, value); }
        }
        public bool DHCP
        {
            get { return dhcp; }
            set { SetField(ref dhcp, value); }
        }
        public string IPAddress
        {
            get { return ipAddress; }
            set { SetField(ref ipAddress, value); }
        }
        public string SubnetMask
        {
            get { return subnetMask; }
            set { SetField(ref subnetMask, value); }
        }
        public bool AutomaticDNS
        {
            get { return automaticDNS; }
            set { SetField(ref automaticDNS, value); }
        }
        public string PreferredDNS
        {
            get { return preferredDNS; }
            set { SetField(ref preferredDNS, value); }
        }
        public string AlternateDNS
        {
            get { return alternateDNS; }
            set { SetField(ref alternateDNS, value); }
        }
        public string Gateway
        {
            get { return gateway; }
            set { SetField(ref gateway, value); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Stores the values as given; no address format is checked and nulls are accepted.
        /// </summary>
        public NetworkConfig(string macAddress, bool dhcp, string ipAddress, string subnetMask, bool automaticDNS, 
            string preferredDNS, string alternateDNS, string gateway)
        {
            this.MacAddress = macAddress;
            this.DHCP = dhcp;
            this.IPAddress = ipAddress;
            this.SubnetMask = subnetMask;
            this.AutomaticDNS = automaticDNS;
            this.PreferredDNS = preferredDNS;
            this.AlternateDNS = alternateDNS;
            this.Gateway = gateway;
        }

        public NetworkConfig()
        {
            this.MacAddress = string.Empty;
            this.DHCP = true;
            this.IPAddress = string.Empty;
            this.SubnetMask = string.Empty;
            this.AutomaticDNS = true;
            this.PreferredDNS = string.Empty;
            this.AlternateDNS = string.Empty;
            this.Gateway = string.Empty;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public NetworkConfig(NetworkConfig other)
        {
            // All fields are strings or bools, so this field-by-field copy gives an independent
            // instance whose edits do not reach other.
            this.MacAddress = other.MacAddress;
            this.DHCP = other.DHCP;
            this.IPAddress = other.IPAddress;
            this.SubnetMask = other.SubnetMask;
            this.AutomaticDNS = other.AutomaticDNS;
            this.PreferredDNS = other.PreferredDNS;
            this.AlternateDNS = other.AlternateDNS;
            this.Gateway = other.Gateway;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the concrete type rather than object, and the result shares no mutable state
        /// with this instance.
        /// </summary>
        public NetworkConfig Clone()
        {
            return new NetworkConfig(this);
        }

        /// <summary>
        /// Sets the same values as the parameterless constructor, each through its property setter.
        /// </summary>
        public void Reset()
        {
            this.MacAddress = string.Empty;
            this.DHCP = true;
            this.IPAddress = string.Empty;
            this.SubnetMask = string.Empty;
            this.AutomaticDNS = true;
            this.PreferredDNS = string.Empty;
            this.AlternateDNS = string.Empty;
            this.Gateway = string.Empty;
        }

        /// <summary>
        /// Compares every setting with ordinal, case-sensitive string equality, so "AA:BB" and
        /// "aa:bb" as MAC address count as different; other must not be null.
        /// </summary>
        public bool IsEqual(NetworkConfig other)
        {
            return MacAddress == other.MacAddress && DHCP == other.DHCP && IPAddress == other.IPAddress
                && SubnetMask == other.SubnetMask && AutomaticDNS == other.AutomaticDNS && PreferredDNS == other.PreferredDNS
                && AlternateDNS == other.AlternateDNS && Gateway == other.Gateway;
        }
        #endregion

    }
}
