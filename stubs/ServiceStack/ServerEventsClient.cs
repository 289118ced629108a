// Stand-in for ServiceStack's ServerEventsClient: reads the host's event stream (GET <baseUrl>/event-stream)
// and hands each message, as a plain string, to the callback. It reconnects after a second when the stream ends or fails.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ServiceStack.Text;

namespace ServiceStack
{
    public class ServerEventsClient
    {
        private readonly string eventStreamUrl;
        private readonly Action<string> onMessage;
        private CancellationTokenSource cancellation;

        public ServerEventsClient(string baseUrl, Action<string> onMessage)
        {
            eventStreamUrl = baseUrl.TrimEnd('/') + "/event-stream";
            this.onMessage = onMessage;
        }

        public void Start()
        {
            Stop();
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            Task.Run(() => Listen(token));
        }

        public void Stop()
        {
            if (cancellation != null)
            {
                cancellation.Cancel();
                cancellation = null;
            }
        }

        private async Task Listen(CancellationToken token)
        {
            using (var http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan })
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        using (var response = await http.GetAsync(eventStreamUrl, HttpCompletionOption.ResponseHeadersRead, token))
                        using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync(token)))
                        {
                            string line;
                            while ((line = await reader.ReadLineAsync(token)) != null)
                            {
                                if (line.StartsWith("data: "))
                                {
                                    var data = line.Substring("data: ".Length);
                                    // A string message comes JSON-quoted: hand over the plain string.
                                    onMessage(data.StartsWith("\"") ? JsonSerializer.DeserializeFromString<string>(data) : data);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // The host is not there (yet) or went away: try again below.
                    }

                    try
                    {
                        await Task.Delay(1000, token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
            }
        }
    }
}
