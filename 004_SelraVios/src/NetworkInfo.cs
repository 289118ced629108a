namespace SelraVio
{
    /// <summary>
    /// This class represents network in formation of the device such as IP and Mac addresses
    /// </summary>
    public class NetworkInfo : NotifyBase
    {
        /// <summary>
        /// Gets or sets IP string
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// Gets or sets Mac Address string
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// Gets or sets whether the Network info is showing dummy data or actual data
        /// </summary>
        public bool IsFake { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkInfo"/> class
        /// </summary>
        public NetworkInfo()
        {
            this.IPAddress = string.Empty;
            this.MacAddress = string.Empty;
            // A default instance is marked as dummy data; only the two-argument constructor clears
            // the flag.
            this.IsFake = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkInfo"/> class
        /// </summary>
        /// <param name="IPAddress">IP address</param>
        /// <param name="MacAddress">Mac Address</param>
        public NetworkInfo(string IPAddress, string MacAddress)
        {
            this.IPAddress = IPAddress;
            this.MacAddress = MacAddress;
            // Values are stored as given, without any parsing or format check.
            this.IsFake = false;
        }
    }
}
