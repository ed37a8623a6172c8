/*
 * Client block of the login request; only the session hash can be set, while identity and version
 * come from ApiConstants.
 */
using Newtonsoft.Json;

namespace supervisionUI.Api.Request
{
    internal class ApiClient
    {
        [JsonProperty("session_hash")]
        public string SessionHash { get; set; }
        public string identity { get; } = ApiConstants.CLIENT_IDENTITY;
        public string version { get; } = ApiConstants.CLIENT_VERSION;
    }
}
