// Stand-in for the ordering API client library's error type: a server error with its message and status code.
using System;
using System.Net;

namespace OloApiClient
{
    public class OloApiException : Exception
    {
        public OloApiException(string message, HttpStatusCode statusCode)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
