namespace RaldaZa.Messages.DeviceConfig
{
    using System.Linq;

    /// <summary>
    /// Message that is sent from SSM to GO-UI if a device has been disconnected or a new device has been connected. The GO-UI will request the new connected devices
    /// from SSM if this message is received.
    /// </summary>
    public class UpdateDevicesIdMessage
    {
    }
}
