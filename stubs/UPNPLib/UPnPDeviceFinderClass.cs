// Stand-in for the Windows UPnP COM library (UPNPLib): UPnPDeviceFinderClass, the device finder.
// It searches by SSDP M-SEARCH sent only through the loopback interface (multicast interface 127.0.0.1, TTL 1),
// reads each answer's LOCATION and USN, fetches the description document for manufacturer and UDN,
// and keeps searching while the find runs, so that it sees devices come and go.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace UPNPLib
{
    /// <summary>
    /// Runs each find in a loop on a background task. CreateAsyncFind registers a numbered find,
    /// StartAsyncFind launches its loop, and CancelAsyncFind removes the find and cancels its
    /// token. Each round sends one SSDP M-SEARCH and keeps the answers of the searched type whose
    /// LOCATION is a loopback URL. It fetches the description of each new device for DeviceAdded,
    /// reports DeviceRemoved for devices that stop answering, and calls SearchComplete once after
    /// the first round. The Windows UPnP finder searches the network and learns of departures from
    /// SSDP notifications; this stub sees only devices on this machine and notices departures by
    /// searching again.
    /// </summary>
    public class UPnPDeviceFinderClass : UPnPDeviceFinder
    {
        private static readonly IPEndPoint SsdpEndPoint = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);
        private static readonly HttpClient DescriptionClient = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };

        // Devices answer within MX seconds (MX 1); answers are read a little longer
        private const int SearchWindowMilliseconds = 1500;
        // Pause between two searches while a find runs
        private const int SearchPauseMilliseconds = 1500;

        private readonly Dictionary<int, AsyncFind> finds = new Dictionary<int, AsyncFind>();
        private int lastFindData;

        public int CreateAsyncFind(string typeUri, int flags, object callback)
        {
            lock (finds)
            {
                lastFindData++;
                finds.Add(lastFindData, new AsyncFind(lastFindData, typeUri, (IUPnPDeviceFinderCallback)callback));
                return lastFindData;
            }
        }

        public void StartAsyncFind(int findData)
        {
            lock (finds)
            {
                finds[findData].Start();
            }
        }

        public void CancelAsyncFind(int findData)
        {
            AsyncFind find;
            lock (finds)
            {
                if (!finds.Remove(findData, out find))
                {
                    return;
                }
            }
            find.Cancel();
        }

        private class AsyncFind
        {
            private readonly int findData;
            private readonly string typeUri;
            private readonly IUPnPDeviceFinderCallback callback;
            private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

            // Found devices by the uuid of their USN; a device that misses one search is in missedOnce
            private readonly Dictionary<string, UPnPDevice> devices = new Dictionary<string, UPnPDevice>(StringComparer.OrdinalIgnoreCase);
            private readonly HashSet<string> missedOnce = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            public AsyncFind(int findData, string typeUri, IUPnPDeviceFinderCallback callback)
            {
                this.findData = findData;
                this.typeUri = typeUri;
                this.callback = callback;
            }

            public void Start()
            {
                Task.Run(() => Run(cancellation.Token));
            }

            public void Cancel()
            {
                cancellation.Cancel();
            }

            private async Task Run(CancellationToken token)
            {
                try
                {
                    bool firstSearch = true;
                    while (!token.IsCancellationRequested)
                    {
                        var answers = await Search(token);

                        foreach (var answer in answers.Where(a => !devices.ContainsKey(a.Key)))
                        {
                            var device = await Describe(answer.Value, token);
                            if (device != null)
                            {
                                devices.Add(answer.Key, device);
                                Notify(token, () => callback.DeviceAdded(findData, device));
                            }
                        }

                        // A device is gone when it misses two searches in a row, or misses one and its description can't be had
                        foreach (var key in devices.Keys.ToList())
                        {
                            if (answers.ContainsKey(key))
                            {
                                missedOnce.Remove(key);
                                continue;
                            }
                            if (missedOnce.Add(key) && await Describe(devices[key].GetDocumentURL(), token) != null)
                            {
                                continue;
                            }
                            var udn = devices[key].UniqueDeviceName;
                            devices.Remove(key);
                            missedOnce.Remove(key);
                            Notify(token, () => callback.DeviceRemoved(findData, udn));
                        }

                        if (firstSearch)
                        {
                            firstSearch = false;
                            Notify(token, () => callback.SearchComplete(findData));
                        }

                        await Task.Delay(SearchPauseMilliseconds, token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // CancelAsyncFind
                }
            }

            // Like a COM callback, a failing callback does not stop the finder; nothing is called after CancelAsyncFind
            private static void Notify(CancellationToken token, Action call)
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    call();
                }
                catch (Exception)
                {
                }
            }

            // One M-SEARCH through loopback; returns LOCATION by USN uuid for each answer of the searched type
            private async Task<Dictionary<string, string>> Search(CancellationToken token)
            {
                var answers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                using (var window = CancellationTokenSource.CreateLinkedTokenSource(token))
                {
                    udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
                    udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 1);

                    var request = Encoding.ASCII.GetBytes(
                        "M-SEARCH * HTTP/1.1\r\n" +
                        "HOST: 239.255.255.250:1900\r\n" +
                        "MAN: \"ssdp:discover\"\r\n" +
                        "MX: 1\r\n" +
                        "ST: " + typeUri + "\r\n\r\n");
                    await udp.SendAsync(request, request.Length, SsdpEndPoint);

                    window.CancelAfter(SearchWindowMilliseconds);
                    while (true)
                    {
                        UdpReceiveResult result;
                        try
                        {
                            result = await udp.ReceiveAsync(window.Token);
                        }
                        catch (OperationCanceledException)
                        {
                            token.ThrowIfCancellationRequested();
                            return answers;
                        }

                        var headers = ReadHeaders(Encoding.ASCII.GetString(result.Buffer));
                        if (!headers.TryGetValue("ST", out var st) || !st.Equals(typeUri, StringComparison.OrdinalIgnoreCase) ||
                            !headers.TryGetValue("USN", out var usn) || !headers.TryGetValue("LOCATION", out var location))
                        {
                            continue;
                        }
                        // Descriptions are fetched from this machine only
                        if (!Uri.TryCreate(location, UriKind.Absolute, out var locationUri) || !locationUri.IsLoopback)
                        {
                            continue;
                        }
                        var separator = usn.IndexOf("::", StringComparison.Ordinal);
                        answers[separator < 0 ? usn : usn.Substring(0, separator)] = location;
                    }
                }
            }

            // The headers of an SSDP answer, which must be "HTTP/1.1 200 OK"
            private static Dictionary<string, string> ReadHeaders(string message)
            {
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var lines = message.Split("\r\n");
                if (!lines[0].StartsWith("HTTP/1.1 200", StringComparison.OrdinalIgnoreCase))
                {
                    return headers;
                }
                foreach (var line in lines.Skip(1))
                {
                    var colon = line.IndexOf(':');
                    if (colon > 0)
                    {
                        headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                }
                return headers;
            }

            // The device from its description document, or null if the document can't be had or has no UDN
            private static async Task<UPnPDevice> Describe(string location, CancellationToken token)
            {
                XDocument description;
                try
                {
                    description = XDocument.Parse(await DescriptionClient.GetStringAsync(location, token));
                }
                catch (Exception) when (!token.IsCancellationRequested)
                {
                    return null;
                }

                var device = description.Descendants().FirstOrDefault(e => e.Name.LocalName == "device");
                var udn = device?.Elements().FirstOrDefault(e => e.Name.LocalName == "UDN")?.Value.Trim();
                if (string.IsNullOrEmpty(udn))
                {
                    return null;
                }
                var manufacturer = device.Elements().FirstOrDefault(e => e.Name.LocalName == "manufacturer")?.Value.Trim();
                return new UPnPDevice(manufacturer, udn, location);
            }
        }
    }
}
