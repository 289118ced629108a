using System.Linq;

namespace SelraVio
{
    /// <summary>
    /// Device Change types
    /// </summary>
    public enum NetworkDeviceChange
    {
        /// <summary>
        /// Device added to Network
        /// </summary>
        DEVICE_ADDED,

        /// <summary>
        /// Device removed from Network
        /// </summary>
        DEVICE_DELETED
    }
}
