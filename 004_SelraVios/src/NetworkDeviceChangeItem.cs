namespace SelraVio
{
    /// <summary>
    /// Define a single device change news's record
    /// </summary>
    public class NetworkDeviceChangeItem
    {
        /// <summary>
        /// Change type
        /// </summary>
        /// <remarks>
        /// See <see cref="SelraVio.NetworkDeviceChange"/>
        /// </remarks>
        public NetworkDeviceChange EventType;
        /// <summary>
        /// The constructor does not set this property, so it stays null until assigned.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventType">The change type</param>
        /// <remarks>See <see cref="SelraVio.NetworkDeviceChange"/></remarks>
        public NetworkDeviceChangeItem(NetworkDeviceChange eventType)
        {
            EventType = eventType;
        }
    }
}
