// Stand-in for ServiceStack's HttpError: an exception carrying an HTTP status code.
using System;
using System.Net;

namespace ServiceStack
{
    public class HttpError : Exception
    {
        public HttpError(HttpStatusCode statusCode) : base(statusCode.ToString())
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
