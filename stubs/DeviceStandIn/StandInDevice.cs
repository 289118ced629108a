// Stand-in for one video-wall controller: serves the device API and the UPnP description document on
// http://ADDRESS:9080/ (HttpListener) and answers SSDP searches on loopback. Start() and Stop() run it in-process.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ServiceStack.Text;
using SelraVio;

namespace DeviceStandIn
{
    public class StandInDevice
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly DeviceApi api;
        private readonly SsdpResponder ssdpResponder;

        public StandInDevice(StandInOptions options)
        {
            options.Validate();
            Options = options;
            BaseUrl = Constants.HTTP_PREFIX + options.Address + ":" + Constants.DEVICE_API_PORT_NUMBER + "/";
            api = new DeviceApi(options);
            ssdpResponder = new SsdpResponder(IPAddress.Parse(options.Address), options.SerialNumber, BaseUrl + "description.xml");
        }

        public StandInOptions Options { get; }

        public string BaseUrl { get; }

        public void Start()
        {
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Serve);
            ssdpResponder.Start();
        }

        public void Stop()
        {
            ssdpResponder.Stop();
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }

                // Segments of the path, URL-decoded (preset names come with %20), without the trailing empty one
                var path = context.Request.RawUrl.Split('?')[0].Split('/').Skip(1).Select(Uri.UnescapeDataString).ToList();
                if (path.Count > 0 && path[path.Count - 1] == "")
                {
                    path.RemoveAt(path.Count - 1);
                }

                string text = null;
                string contentType = "application/json";
                HttpStatusCode status;
                if (context.Request.HttpMethod == "GET" && path.Count == 1 && path[0] == "description.xml")
                {
                    status = HttpStatusCode.OK;
                    text = api.GetDescription();
                    contentType = "text/xml";
                }
                else
                {
                    status = api.Handle(context.Request.HttpMethod, path, body, out var result);
                    if (result != null)
                    {
                        text = JsonSerializer.SerializeToString(result, result.GetType());
                    }
                }

                response.StatusCode = (int)status;
                if (text != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    response.ContentType = contentType;
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                response.Close();
            }
        }
    }
}
