/*
 * Runs the supervisionUI Api against the fixture's service and checks the effects through a
 * separate FalconApiCalls login. The constructor points both the UI's ServiceUrl setting and
 * Network.ServiceUrl at the fixture.
 */
using System;
using System.Threading.Tasks;
using Falcon;
using FalconWebApi;
using FalconWebApiRequest;
using supervisionUI.Api;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class ApiTests
    {
        public ApiTests(ServiceFixture service)
        {
            supervisionUI.Properties.Settings.Default["ServiceUrl"] = service.Address;
            Network.ServiceUrl = service.Address;
        }

        [Fact]
        public async Task LoginThenSuperviseUpdateRecordsTheDeviceCheckedOut()
        {
            // A fresh identifier on each run keeps records from other runs out of the check.
            string udid = Guid.NewGuid().ToString("N");
            await Api.Instance.LoginAsync("admin@school.example", "secret");
            await Api.Instance.SuperviseUpdateAsync(udid);

            FalconApiCalls calls = new FalconApiCalls();
            // Resets the shared token before logging in, because doLogin signed with a leftover
            // session token gets 004, as FalconApiCallsTests shows.
            ValtedorUtility.getInstance.setToken(ValtedorUtility.SESSIONLESS_TOKEN);
            string token = calls.doLogin(new mwsRequestStringRequestUser { email = "admin@school.example", password = "secret" }, new mwsRequestStringRequestClient()).Session.token;
            Assert.Equal("checked-out", calls.GetDeviceInfo(new mwsRequestStringRequestDevice { device_identifier = udid }, token).Device.mdm_status);
        }

        [Fact]
        public async Task LoginWithAWrongPasswordThrowsTheServicesMessage()
        {
            ApiException error = await Assert.ThrowsAsync<ApiException>(() => Api.Instance.LoginAsync("admin@school.example", "wrong"));
            Assert.Equal("Invalid email or password", error.Message);
        }
    }
}
