/*
 * Sends signed JSON requests to the remote service through one lazily created instance and a
 * shared HttpClient. LoginAsync builds a login envelope, signs it with the sessionless token and
 * stores the returned session. SuperviseUpdateAsync reads that session, so it does nothing until a
 * login has succeeded. Both calls go through CallApiAsync, which rejects a non-OK HTTP code and
 * any nonzero status code in the body before returning the typed payload.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;

using System.Reflection;
using Newtonsoft.Json;
using supervisionUI.IMobileDevice;
using supervisionUI.IMobileDevice.Models;
using supervisionUI.iTunes;
using supervisionUI.Api.Request;
using supervisionUI.Api.Response;
using Newtonsoft.Json.Converters;
using supervisionUI.Api.Extensions;

namespace supervisionUI.Api
{
    internal class Api
    {
        public static Api Instance => lazy.Value;

        /// <summary>
        /// Lazy defers construction until Instance is first read, and its default thread-safety
        /// mode creates only one Api even when several threads read it at once.
        /// </summary>
        private static readonly Lazy<Api> lazy = new Lazy<Api>(() => new Api());
        /// <summary>
        /// Relative paths such as "session/login" resolve against this BaseAddress, which is read
        /// from application settings once, when the type initializes.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient()
        {
            BaseAddress = new Uri(Properties.Settings.Default.ServiceUrl)
        };

        /// <summary>
        /// Set only by LoginAsync; null means no login has succeeded yet.
        /// </summary>
        private Session session;

        private Api() { }

        private async System.Threading.Tasks.Task<T> CallApiAsync<T>(string api, string data)
        {
            StringContent content = new StringContent(data, Encoding.UTF8, "application/json");
            Logger.Log("Api:" + api, LogLevel.INFO, "CallApiAsync");
            var result = await HttpClient.PostAsync(api, content);
            Logger.Log("HttpResponseCode:" + result.StatusCode.ToString(), LogLevel.INFO, "CallApiAsync");
            if (result.StatusCode != HttpStatusCode.OK)
                throw new ApiException("HTTP Error:" + result.StatusCode.ToString());

            string resultString = result.Content.ReadAsStringAsync().Result;

            // Check if response status is 0
            ApiResponse<BaseResponse> baseResponse = JsonConvert.DeserializeObject<ApiResponse<BaseResponse>>(resultString);
            // The body is parsed twice: first as BaseResponse to check the status, then as the
            // requested type. The code arrives as a string, and int.Parse throws if it is not
            // numeric.
            int statusCode = int.Parse(baseResponse.response.status.code);
            if (statusCode != 0)
                throw new ApiException(baseResponse.response.status.message);

            // Unwraps the mwsResponse envelope and returns only the inner payload.
            return JsonConvert.DeserializeObject<ApiResponse<T>>(resultString).response;
        }

        public async System.Threading.Tasks.Task LoginAsync(string email, string password)
        {
            var tempClient = new ApiClient();
            Logger.Log("NewtonJson Client:" + JsonConvert.SerializeObject(tempClient), LogLevel.INFO, "LoginAsync");
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO, "LoginAsync");
            // The password is sent as its lowercase hex MD5 digest. Properties left null are
            // dropped from the JSON.
            string userSerialized = new LoginRequest { Email = email, Password = ApiUtility.MD5Hash(password) }.SerializeIgnoreNull();
            string clientSerialized = new ApiClient { SessionHash = ApiUtility.GetMacAddress() }.SerializeIgnoreNull();
            // This produces {"Request":{"User":{...},"Client":{...}}}. The checksum is computed
            // over this exact text, so the same string must be embedded unchanged in the envelope
            // below.
            string serialized = $"{{\"Request\":{{\"User\":{userSerialized},\"Client\":{clientSerialized}}}}}";
            // No session token exists before login, so the sessionless token constant serves as
            // both the prefix and the HMAC key.
            string checksum = ApiUtility.GenerateCheckSum(serialized, ApiConstants.SESSIONLESS_TOKEN, ApiConstants.CLIENT_KEY);
            Logger.Log("checksun:" + checksum, LogLevel.INFO, "LoginAsync");
            string request = $"{{\"mwsRequest\":{{\"String\":{serialized},\"Checksum\":\"{checksum}\"}}}}";

            var response = await CallApiAsync<LoginResponse>("session/login", request);
            // Replaces any earlier session, so later calls sign with the newest token.
            session = response.Session;
        }

        public async System.Threading.Tasks.Task SuperviseUpdateAsync(string deviceUdid)
        {
            // Returns silently instead of throwing, so the caller goes on without the update.
            if(session == null)
            {
                // Not Logged In , Continue normal
                return;
            }
            string tokenSerialized = $"{{\"token\":\"{session.Token}\"}}";
            //
            string deviceSerialized = $"{{\"device_identifier\":\"{deviceUdid}\",\"mdm_status\":\"checked-out\"}}";
            //
            string serialized = "{\"Request\":{\"Session\":" + tokenSerialized + ",\"Device\":" + deviceSerialized + "}}";
            //
            string checksum = ApiUtility.GenerateCheckSum(serialized, session.Token, ApiConstants.CLIENT_KEY);
            //
            string request = $"{{\"mwsRequest\":{{\"String\":{serialized},\"Checksum\":\"{checksum}\"}}}}";

            // Only success matters here, and the payload is discarded. An HTTP or status failure
            // surfaces as an ApiException.
            await CallApiAsync<BaseResponse>("organization/device/supervise/update", request);
        }
    }

    internal class ApiException : Exception
    {
        public ApiException(string message) : base(message)
        { }

        /// <summary>
        /// Keeps only the message; the wrapped exception is not stored as the inner exception.
        /// </summary>
        public ApiException(Exception ex) : base(ex.Message)
        { }
    }
}
