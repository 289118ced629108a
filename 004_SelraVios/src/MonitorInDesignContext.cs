namespace SelraVio
{
    /// <summary>
    /// This class describe a monitor in a design
    /// </summary>
    public class MonitorInDesignContext
    {
        /// <summary>
        /// Gets or sets the monitor Id
        /// </summary>
        public string MonitorId { get; set; }

        /// <summary>
        /// Gets or sets the name of the design that includes this monitor
        /// </summary>
        public string DesignName { get; set; }

        /// <summary>
        /// Gets or sets the name of input source for this monitor
        /// </summary>
        public string MediaName { get; set; }

        /// <summary>
        /// Gets or sets the Device name
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets the Device Id
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the Ouput Id
        /// </summary>
        public int OutputId { get; set; }
    }
}
