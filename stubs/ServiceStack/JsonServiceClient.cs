// Stand-in for ServiceStack's JsonServiceClient: JSON over HTTP with HttpWebRequest; JSON by ServiceStack.Text.
// A non-2xx answer or a failed connection raises WebException (from HttpWebRequest itself).
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ServiceStack.Text;

namespace ServiceStack
{
    public class JsonServiceClient
    {
        private readonly string baseUrl;

        public JsonServiceClient(string baseUrl)
        {
            this.baseUrl = baseUrl;
        }

        public T Get<T>(string relativeOrAbsoluteUrl)
        {
            return Send<T>("GET", relativeOrAbsoluteUrl, null);
        }

        /// <summary>Runs on the thread pool, so waiting on it (.Result) from a UI thread does not deadlock.</summary>
        public Task<T> GetAsync<T>(string relativeOrAbsoluteUrl)
        {
            // The whole request runs synchronously on a pool thread, unlike ServiceStack's own
            // GetAsync, which makes the request with asynchronous I/O.
            return Task.Run(() => Get<T>(relativeOrAbsoluteUrl));
        }

        public T Post<T>(string relativeOrAbsoluteUrl, object requestDto)
        {
            return Send<T>("POST", relativeOrAbsoluteUrl, requestDto);
        }

        public T Put<T>(string relativeOrAbsoluteUrl, object requestDto)
        {
            return Send<T>("PUT", relativeOrAbsoluteUrl, requestDto);
        }

        public T Delete<T>(string relativeOrAbsoluteUrl)
        {
            return Send<T>("DELETE", relativeOrAbsoluteUrl, null);
        }

        private T Send<T>(string verb, string url, object body)
        {
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                url = baseUrl.TrimEnd('/') + "/" + url.TrimStart('/');
            }

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = verb;
            request.Accept = "application/json";
            if (verb == "POST" || verb == "PUT")
            {
                // A string is JSON already and goes as it is.
                var json = body as string ?? (body == null ? "" : JsonSerializer.SerializeToString(body, body.GetType()));
                var bytes = Encoding.UTF8.GetBytes(json);
                request.ContentType = "application/json";
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            // A non-2xx answer throws here as a WebException, unlike ServiceStack's client, which
            // throws WebServiceException with the status and error details.
            var response = (HttpWebResponse)request.GetResponse();
            if (typeof(T) == typeof(HttpWebResponse))
            {
                return (T)(object)response;
            }

            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return JsonSerializer.DeserializeFromString<T>(reader.ReadToEnd());
            }
        }
    }
}
