/*
 * Serializes any object to JSON and leaves out null-valued properties, so request fragments omit
 * fields that were never set.
 */
using Newtonsoft.Json;

namespace supervisionUI.Api.Extensions
{
    internal static class ApiExtensions
    {
        private static readonly JsonSerializerSettings JsonSettingsIgnoreNull =
            new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };

        public static string SerializeIgnoreNull(this object obj)
        {
            return JsonConvert.SerializeObject(obj, JsonSettingsIgnoreNull);
        }
    }
}
