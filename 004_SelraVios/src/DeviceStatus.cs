/*
 * Lists the three states a device can be in: ready, uploading or downloading.
 */
namespace SelraVio
{
    public enum DeviceStatus
    {
        Ready, 
        Uploading,
        Downloading
    }
}
