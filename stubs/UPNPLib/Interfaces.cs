// Stand-in for the Windows UPnP COM library (UPNPLib): the interfaces that UpnpMonitor uses
// (the device finder, its callback, and the document access of a found device).
namespace UPNPLib
{
    /// <summary>
    /// Receives what an asynchronous find sees: devices that answer, devices that go, and the end of the first search.
    /// </summary>
    public interface IUPnPDeviceFinderCallback
    {
        void DeviceAdded(int findData, UPnPDevice device);

        void DeviceRemoved(int findData, string uniqueDeviceName);

        void SearchComplete(int findData);
    }

    /// <summary>
    /// Finds devices of one type; a find runs from StartAsyncFind until CancelAsyncFind.
    /// </summary>
    public interface UPnPDeviceFinder
    {
        int CreateAsyncFind(string typeUri, int flags, object callback);

        void StartAsyncFind(int findData);

        void CancelAsyncFind(int findData);
    }

    /// <summary>
    /// The URL of a found device's description document.
    /// </summary>
    public interface IUPnPDeviceDocumentAccess
    {
        string GetDocumentURL();
    }
}
