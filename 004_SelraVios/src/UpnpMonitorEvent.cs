/*
 * Events a UPnP monitor reports: device added or deleted, discovery started or stopped.
 */
namespace SelraVio
{
    public enum UpnpMonitorEvent
    {
        DEVICE_ADDED,
        DEVICE_DELETED,
        DISCOVERY_START,
        DISCOVERY_STOPPED
    }
}
