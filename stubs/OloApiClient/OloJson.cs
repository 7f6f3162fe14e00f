// Stand-in for the ordering API client library's JSON settings, shared with the server stand-in so both sides agree.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace OloApiClient
{
    public static class OloJson
    {
        /// <summary>
        /// camelCase names, enums as their names, names matched without regard to case.
        /// </summary>
        public static readonly JsonSerializerOptions Options = Configure(new JsonSerializerOptions());

        public static JsonSerializerOptions Configure(JsonSerializerOptions options)
        {
            options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
            options.PropertyNameCaseInsensitive = true;
            options.Converters.Add(new JsonStringEnumConverter());
            return options;
        }
    }
}
