namespace RaldaZa.Messages.DeviceConfig
{
    using System.Linq;

    /// <summary>
    /// A message that is sent from SSM to GO-UI if the association between a physical and virtual device has been changed.
    /// </summary>
    public class UpdateVirtualPhysicalDeviceAssociationLocalMessage
    {
    }
}
