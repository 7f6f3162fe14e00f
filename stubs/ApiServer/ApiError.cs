// Stand-in for the ordering API server's refusals: answered as {"message": "..."} with a status code.
using System;

namespace ApiServer
{
    public class ApiError : Exception
    {
        public ApiError(int statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }

        public static ApiError BadRequest(string message) => new ApiError(400, message);

        public static ApiError NotFound(string message) => new ApiError(404, message);

        public static ApiError Unauthorized() => new ApiError(401, "Please sign in to continue.");
    }
}
