// Stand-in for one video-wall controller: its SSDP answer. It listens on 239.255.255.250:1900 joined on the
// loopback interface (address reused, so several stand-ins and a searcher share the port) and answers an
// M-SEARCH for the DisplayWall device type (or ssdp:all) from loopback with a unicast reply from its own address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    internal class SsdpResponder
    {
        private static readonly IPAddress SsdpGroup = IPAddress.Parse("239.255.255.250");
        private const int SsdpPort = 1900;

        private readonly IPAddress address;
        private readonly string serialNumber;
        private readonly string location;
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private UdpClient listener;
        private UdpClient sender;

        public SsdpResponder(IPAddress address, string serialNumber, string location)
        {
            this.address = address;
            this.serialNumber = serialNumber;
            this.location = location;
        }

        public void Start()
        {
            listener = new UdpClient(AddressFamily.InterNetwork);
            listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Client.Bind(new IPEndPoint(SsdpGroup, SsdpPort));
            listener.JoinMulticastGroup(SsdpGroup, IPAddress.Loopback);
            sender = new UdpClient(new IPEndPoint(address, 0));
            Task.Run(() => Listen(cancellation.Token));
        }

        public void Stop()
        {
            cancellation.Cancel();
            listener?.Dispose();
            sender?.Dispose();
        }

        private async Task Listen(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                UdpReceiveResult received;
                try
                {
                    received = await listener.ReceiveAsync(token);
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (Exception)
                {
                    return; // stopped
                }

                // Answers stay on this machine
                if (!IPAddress.IsLoopback(received.RemoteEndPoint.Address))
                {
                    continue;
                }

                var lines = Encoding.ASCII.GetString(received.Buffer).Split("\r\n");
                if (!lines[0].StartsWith("M-SEARCH * HTTP/1.1", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var line in lines.Skip(1).Where(l => l.IndexOf(':') > 0))
                {
                    headers[line.Substring(0, line.IndexOf(':')).Trim()] = line.Substring(line.IndexOf(':') + 1).Trim();
                }
                // A search for ssdp:all gets only the one answer with the device type as ST, and
                // searches for upnp:rootdevice or uuid:SERIAL get none, where a UPnP root device
                // answers those too and answers ssdp:all once per search target.
                if (!headers.TryGetValue("MAN", out var man) || !man.Contains("ssdp:discover") || !headers.TryGetValue("ST", out var st) ||
                    !(st == "ssdp:all" || st.Equals(DeviceApi.DeviceType, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                headers.TryGetValue("MX", out var mxText);
                // A missing or non-numeric MX gives 0 here and so an answer at once, where UPnP
                // has a device ignore a search without MX.
                int.TryParse(mxText, out var mx);
                _ = Answer(received.RemoteEndPoint, Math.Clamp(mx, 0, 5), token);
            }
        }

        // SSDP asks for the answer after a random delay of up to MX seconds
        private async Task Answer(IPEndPoint searcher, int mx, CancellationToken token)
        {
            try
            {
                await Task.Delay(Random.Shared.Next(mx * 1000 + 1), token);
                var answer = Encoding.ASCII.GetBytes(
                    "HTTP/1.1 200 OK\r\n" +
                    "CACHE-CONTROL: max-age=1800\r\n" +
                    "EXT:\r\n" +
                    "LOCATION: " + location + "\r\n" +
                    "SERVER: Linux UPnP/1.0 DeviceStandIn/1.0\r\n" +
                    "ST: " + DeviceApi.DeviceType + "\r\n" +
                    "USN: uuid:" + serialNumber + "::" + DeviceApi.DeviceType + "\r\n\r\n");
                await sender.SendAsync(answer, answer.Length, searcher);
            }
            catch (Exception)
            {
                // stopped meanwhile
            }
        }
    }
}
