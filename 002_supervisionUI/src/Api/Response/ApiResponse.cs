/*
 * Envelope that unwraps the mwsResponse property into a typed payload.
 */
using Newtonsoft.Json;

namespace supervisionUI.Api.Response
{
    internal class ApiResponse<T>
    {
        [JsonProperty("mwsResponse")]
        public T response { get; set; }
    }
}
