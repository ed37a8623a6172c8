/*
 * Drives each FalconApiCalls call against the fixture's service and checks status codes, returned
 * fields and what reaches the log. xUnit makes a new instance for each test, so each test has its
 * own random device and its own client. The session token, however, lives in ValtedorUtility's
 * shared instance and must be reset before each login. The counts asserted below, such as two
 * managed users and two filter summaries, rest on the data the service starts with.
 */
using System;
using System.IO;
using System.Linq;
using Falcon;
using FalconWebApi;
using FalconWebApiRequest;
using FalconWebApiResponse;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class FalconApiCallsTests
    {
        readonly FalconApiCalls api = new FalconApiCalls();
        readonly mwsRequestStringRequestUser user = new mwsRequestStringRequestUser { email = "admin@school.example", password = "secret" };
        /// <summary>
        /// This is a field of the instance, so SuperviseUpdateSignedWithAWrongClientKeyIsRefused
        /// can overwrite its key without touching any other test.
        /// </summary>
        readonly mwsRequestStringRequestClient client = new mwsRequestStringRequestClient { identity = "tests", version = "1.0", key = ValtedorUtility.CLIENT_KEY };
        readonly mwsRequestStringRequestDevice device = new mwsRequestStringRequestDevice { device_identifier = Guid.NewGuid().ToString() };
        /// <summary>
        /// These are fixed uuids that the service must know as managed users; UpdateActiveUser
        /// takes them joined with ':'.
        /// </summary>
        const string Alice = "9f1c2a10-0001-4c1e-9a00-000000000001", Bob = "9f1c2a10-0002-4c1e-9a00-000000000002";

        public FalconApiCallsTests(ServiceFixture service) => Network.ServiceUrl = service.Address;

        /// <summary>
        /// The token is reset first because a token left by an earlier login makes doLogin fail
        /// with 004, as LoginSignedWithAnOldSessionGets004AndFallsBackToNoToken shows.
        /// </summary>
        string Login()
        {
            ValtedorUtility.getInstance.setToken(ValtedorUtility.SESSIONLESS_TOKEN);
            return api.doLogin(user, client).Session.token;
        }

        /// <summary>
        /// It asserts 000 here so that a test building on the registered device fails at
        /// registration and not later on a puzzling value.
        /// </summary>
        string LoginAndRegister()
        {
            string token = Login();
            Assert.Equal("000", api.RegisterDevice(device, new mwsRequestStringRequestManagedUser { uuid = Alice }, token).Status.code);
            return token;
        }

        /// <summary>
        /// Returns only the text that the call appended to FalconWebAPILog.txt in the working
        /// directory. It records the log's length before the call and cuts that much off
        /// afterwards. For example, a log of 500 characters that grows to 620 gives its last 120.
        /// The file must exist after the call, or ReadAllText throws.
        /// </summary>
        static string LogWrittenBy(Action call)
        {
            int start = File.Exists("FalconWebAPILog.txt") ? File.ReadAllText("FalconWebAPILog.txt").Length : 0;
            call();
            return File.ReadAllText("FalconWebAPILog.txt").Substring(start);
        }

        [Fact]
        public void LoginKeepsTheTokenAndCountsManagedUsers()
        {
            ValtedorUtility.getInstance.setToken(ValtedorUtility.SESSIONLESS_TOKEN);
            mwsResponse response = null;
            string log = LogWrittenBy(() => response = api.doLogin(user, client));
            Assert.Equal("000", response.Status.code);
            Assert.Equal(response.Session.token, ValtedorUtility.getInstance.getToken());
            Assert.Equal("2", response.Organization.User.ManagedUsers.length);
            Assert.DoesNotContain(user.password, log);
            Assert.DoesNotContain(response.Session.token, log);
        }

        [Fact]
        public void LoginWithWrongPasswordIsRefused()
        {
            ValtedorUtility.getInstance.setToken(ValtedorUtility.SESSIONLESS_TOKEN);
            mwsResponse response = api.doLogin(new mwsRequestStringRequestUser { email = user.email, password = "wrong" }, client);
            Assert.Equal("002", response.Status.code);
            Assert.Equal(ValtedorUtility.SESSIONLESS_TOKEN, ValtedorUtility.getInstance.getToken());
        }

        [Fact]
        public void LoginSignedWithAnOldSessionGets004AndFallsBackToNoToken()
        {
            Login();
            // The Login above leaves a live token, so this doLogin is signed with it and gets 004.
            // The token then falls back to sessionless, which lets the third login succeed.
            Assert.Equal("004", api.doLogin(user, client).Status.code);
            Assert.Equal(ValtedorUtility.SESSIONLESS_TOKEN, ValtedorUtility.getInstance.getToken());
            Assert.Equal("000", api.doLogin(user, client).Status.code);
        }

        [Fact]
        public void RegisterDeviceBindsTheManagedUser()
        {
            string token = Login();
            mwsResponse response = api.RegisterDevice(device, new mwsRequestStringRequestManagedUser { uuid = Alice }, token);
            Assert.Equal(Alice, response.Device.managed_user);
        }

        [Fact]
        public void GetDeviceInfoTellsOfTheRegisteredDevice()
        {
            string token = LoginAndRegister();
            mwsResponse response = api.GetDeviceInfo(device, token);
            Assert.Equal("000", response.Status.code);
            Assert.Equal(device.device_identifier, response.Device.device_identifier);
            Assert.Equal(Alice, response.Device.managed_user);
            Assert.False(response.Device.supervised);
        }

        [Fact]
        public void GetMdmProfileForHashGivesTheProfileUrl()
        {
            string token = LoginAndRegister();
            mwsResponse response = null;
            Assert.DoesNotContain(token, LogWrittenBy(() => response = api.GetMdmProfileForHash(device, token)));
            Assert.StartsWith(Network.ServiceUrl + "mdm_profile/", response.Device.mdm_profile_url);
            Assert.Equal("007", api.GetMdmProfileForHash(new mwsRequestStringRequestDevice { device_identifier = "unregistered" }, token).Status.code);
        }

        [Fact]
        public void GetFilterTokenCountsTheTokensOfTheDevicesUsers()
        {
            string token = LoginAndRegister();
            // Right after registration only Alice is the device's user, which gives one token.
            // Once Alice and Bob are both active, there are two.
            Assert.Equal("1", api.GetFilterToken(device, token).noOfFilterTokens);
            api.UpdateActiveUser(device, Alice + ":" + Bob, token);
            Assert.Equal("2", api.GetFilterToken(device, token).noOfFilterTokens);
        }

        [Fact]
        public void UpdateActiveUserSetsTheDevicesActiveUsers()
        {
            string token = LoginAndRegister();
            Assert.Equal("000", api.UpdateActiveUser(device, Bob + ":" + Alice, token).Status.code);
            Assert.Equal(Bob + ":" + Alice, api.GetDeviceInfo(device, token).Device.active_managed_users);
        }

        [Fact]
        public void GetExemptedNetworksListCountsEachUsersNetworks()
        {
            mwsResponse response = api.GetExemptedNetworksList(Login());
            Assert.Equal("1", response.networkExemptionStatus);
            Assert.Equal("2", response.ManagedUsers.noOfManagedUsers);
            // These are per-user counts in the service's order: the first managed user has two
            // exempted networks and the second has none.
            Assert.Equal(new[] { "2", "0" }, response.ManagedUsers.ManagedUser.Select(u => u.noOfNetworkExemption));
        }

        [Fact]
        public void GetFilterSummariesTellsCustomFromDefault()
        {
            mwsResponse response = api.GetFilterSummaries(Login());
            Assert.Equal("2", response.FilterSummaries.noOfFilterSummaries);
            Assert.Equal(new[] { "Custom", "Default" }, response.FilterSummaries.FilterSummary.Select(s => s.filterLevel));
        }

        [Fact]
        public void SuperviseUpdateMarksTheDeviceSupervised()
        {
            string token = LoginAndRegister();
            // SuperviseUpdate takes the user and client instead of the token, and the supervised
            // flag is read back through GetDeviceInfo.
            Assert.Equal("000", api.SuperviseUpdate(user, client, device).Status.code);
            Assert.True(api.GetDeviceInfo(device, token).Device.supervised);
        }

        [Fact]
        public void SuperviseUpdateSignedWithAWrongClientKeyIsRefused()
        {
            string token = LoginAndRegister();
            client.key = "WRONG_KEY";
            Assert.Equal("003", api.SuperviseUpdate(user, client, device).Status.code);
            Assert.False(api.GetDeviceInfo(device, token).Device.supervised);
        }

        [Fact]
        public void CallWithAnUnknownTokenGets004()
        {
            // A token the service never issued gets 004, the same code as a login signed with an
            // old session.
            Assert.Equal("004", api.GetFilterSummaries("unknown-token").Status.code);
        }
    }
}
