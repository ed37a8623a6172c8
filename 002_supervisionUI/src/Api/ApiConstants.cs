/*
 * Endpoint URLs and client credentials for building and signing requests; CLIENT_KEY ends every
 * checksum input, and SESSIONLESS_TOKEN keys the checksum before login.
 */
namespace supervisionUI.Api
{
    public static class ApiConstants
    {
        private const string URL_STAGING = "https://staging.service.example/api/";
        private const string URL_LIVE = "https://www.service.example/api/";
        public const string URL = URL_LIVE;

        internal const string CLIENT_IDENTITY = "YOUR_CLIENT_IDENTITY";
        internal const string CLIENT_KEY = "YOUR_CLIENT_KEY";
        internal const string CLIENT_VERSION = "1.0";
        internal const string SESSIONLESS_TOKEN = "NO-TOKEN";
    }
}
