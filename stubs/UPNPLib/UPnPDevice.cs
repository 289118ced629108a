// Stand-in for the Windows UPnP COM library (UPNPLib): UPnPDevice, a device found by SSDP,
// as read from its description document.
namespace UPNPLib
{
    public class UPnPDevice : IUPnPDeviceDocumentAccess
    {
        private readonly string documentUrl;

        internal UPnPDevice(string manufacturerName, string uniqueDeviceName, string documentUrl)
        {
            ManufacturerName = manufacturerName;
            UniqueDeviceName = uniqueDeviceName;
            this.documentUrl = documentUrl;
        }

        public string ManufacturerName { get; }

        public string UniqueDeviceName { get; }

        public string GetDocumentURL()
        {
            return documentUrl;
        }
    }
}
