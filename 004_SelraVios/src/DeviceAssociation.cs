
/*
 * Pairs a virtual device id with a physical device id as plain strings set through SetField; the
 * constructor assigns both without checking for null or for existing devices.
 */
namespace SelraVio
{
    public class DeviceAssociation : NotifyBase
    {
        private string virtualDeviceId;
        public string VirtualDeviceId
        {
            get => virtualDeviceId;
            set => SetField(ref virtualDeviceId, value);
        }

        private string physicalDeviceId;
        public string PhysicalDeviceId
        {
            get => physicalDeviceId;
            set => SetField(ref physicalDeviceId, value);
        }

        public DeviceAssociation(string virtualDeviceId, string physicalDeviceId)
        {
            VirtualDeviceId = virtualDeviceId;
            PhysicalDeviceId = physicalDeviceId;
        }
    }
}
