/*
 * Checks the status code that sendData reports for each of three failures: null arguments, no
 * listener at the URL, and a reply that is not XML.
 */
using Falcon;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class DataTransmissionTests
    {
        readonly ServiceFixture service;

        public DataTransmissionTests(ServiceFixture service) => this.service = service;

        [Fact]
        public void BothArgumentsNullGive10002()
        {
            Assert.Equal("10002", new dataTransmission().sendData(null, null).Status.code);
        }

        [Fact]
        public void NothingListeningGives10001()
        {
            Network.ServiceUrl = "http://127.0.0.1:" + ServiceFixture.FreePort() + "/api/";
            Assert.Equal("10001", new dataTransmission().sendData("session/login", "<mwsRequest/>").Status.code);
        }

        [Fact]
        public void ReplyThatIsNotXmlGives10003()
        {
            // Network.ServiceUrl is static, and NothingListeningGives10001 may leave it at a dead
            // port, so this test sets it back to the fixture's address.
            Network.ServiceUrl = service.Address;
            Assert.Equal("10003", new dataTransmission().sendData("no/such/api", "<mwsRequest/>").Status.code);
        }
    }
}
