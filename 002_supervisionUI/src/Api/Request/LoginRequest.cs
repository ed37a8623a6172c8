/*
 * User block of the login request; TimeZone takes the machine's local standard time-zone name at
 * construction.
 */
using Newtonsoft.Json;
using System;

namespace supervisionUI.Api.Request
{
    internal class LoginRequest
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        public string TimeZone { get; } = TimeZoneInfo.Local.StandardName;
    }
}
