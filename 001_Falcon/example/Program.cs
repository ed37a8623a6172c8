using System;
using System.Linq;
using FalconWebApi;
using FalconWebApiRequest;
using FalconWebApiResponse;

namespace FalconExample
{
    /// <summary>
    /// Runs every FalconApiCalls call in a user's order against the service at the given address,
    /// and prints each reply's status with the figures that the library computes.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: FalconExample.exe <service address> <email> <password> <device identifier>");
                return 2;
            }
            Falcon.Network.ServiceUrl = args[0];
            FalconApiCalls api = new FalconApiCalls();
            mwsRequestStringRequestUser user = new mwsRequestStringRequestUser { email = args[1], password = args[2] };
            mwsRequestStringRequestClient client = new mwsRequestStringRequestClient { identity = "YOUR_CLIENT_IDENTITY", version = "1.0", key = "YOUR_CLIENT_KEY" };
            mwsRequestStringRequestDevice device = new mwsRequestStringRequestDevice { device_identifier = args[3] };

            mwsResponse login = Print("doLogin", api.doLogin(user, client));
            if (login.Status.code != "000")
                return 1;
            string token = login.Session.token;
            mwsResponseOrganizationUserManagedUsers users = login.Organization.User.ManagedUsers;
            Console.WriteLine("  managed users: " + users.length);
            if (users.ManagedUser == null)
                return 1;
            string first = users.ManagedUser.First().uuid, last = users.ManagedUser.Last().uuid;

            Print("RegisterDevice", api.RegisterDevice(device, new mwsRequestStringRequestManagedUser { uuid = first }, token));
            PrintDevice(Print("GetDeviceInfo", api.GetDeviceInfo(device, token)));
            Console.WriteLine("  MDM profile: " + Print("GetMdmProfileForHash", api.GetMdmProfileForHash(device, token)).Device?.mdm_profile_url);
            Console.WriteLine("  filter tokens: " + Print("GetFilterToken", api.GetFilterToken(device, token)).noOfFilterTokens);
            PrintDevice(Print("UpdateActiveUser", api.UpdateActiveUser(device, first + ":" + last, token)));

            mwsResponse networks = Print("GetExemptedNetworksList", api.GetExemptedNetworksList(token));
            Console.WriteLine("  networkExemptionStatus: " + networks.networkExemptionStatus);
            foreach (mwsResponseManagedUsersManagedUser u in networks.ManagedUsers?.ManagedUser ?? new mwsResponseManagedUsersManagedUser[0])
                Console.WriteLine("  " + u.uuid + " exempted networks: " + u.noOfNetworkExemption);

            mwsResponse summaries = Print("GetFilterSummaries", api.GetFilterSummaries(token));
            foreach (mwsResponseFilterSummariesFilterSummary s in summaries.FilterSummaries?.FilterSummary ?? new mwsResponseFilterSummariesFilterSummary[0])
                Console.WriteLine("  " + s.uuid + " filter level: " + s.filterLevel);

            PrintDevice(Print("SuperviseUpdate", api.SuperviseUpdate(user, client, device)));
            return 0;
        }

        static mwsResponse Print(string call, mwsResponse response)
        {
            Console.WriteLine(call + ": " + response.Status.code + " " + response.Status.message);
            return response;
        }

        static void PrintDevice(mwsResponse response)
        {
            if (response.Device != null)
                Console.WriteLine("  device " + response.Device.device_identifier + ": managed user " + response.Device.managed_user +
                    ", active users " + response.Device.active_managed_users + ", supervised " + response.Device.supervised);
        }
    }
}
