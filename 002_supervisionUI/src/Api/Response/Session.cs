/*
 * Session returned by login; its Token signs later requests, and server_time is converted from
 * Unix seconds to a DateTime.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace supervisionUI.Api.Response
{
    internal class Session
    {
        public string Token { get; set; }
        [JsonProperty("server_time"), JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime ServerTimeUTC { get; set; }
    }
}
