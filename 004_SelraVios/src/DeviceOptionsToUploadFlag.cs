using System;

namespace SelraVio
{
    /// <summary>
    /// ALL is zero, so a bitwise test for it is always true; compare the whole value to ALL with
    /// equality.
    /// </summary>
    [Flags]
    public enum DeviceOptionsToUploadFlag
    {
        /// <summary>All device options</summary>
        ALL = 0,

        /// <summary>Upload Device settings</summary>
        DEVICE_DEVICE_CONFIG = 1 << 0,
        /// <summary>Upload Device Network settings</summary>
        DEVICE_NETWORK_CONFIG = 1 << 1
    }
}
