using System;
using System.Configuration;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Falcon
{
    /// <summary>
    /// Posts a request's XML to the service. The address is the calling program's appSetting
    /// FalconServiceUrl, or whatever it sets here.
    /// </summary>
    public class Network
    {
        public static string ServiceUrl { get; set; } =
            ConfigurationManager.AppSettings["FalconServiceUrl"] ?? "https://www.service.example/api/";

        public async Task<string> sendData(string apiName, string request)
        {
            using (HttpClient client = new HttpClient { BaseAddress = new Uri(ServiceUrl) })
            using (HttpResponseMessage reply = await client.PostAsync(apiName, new StringContent(request, Encoding.UTF8, "application/xml")).ConfigureAwait(false))
            {
                return await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }
}
