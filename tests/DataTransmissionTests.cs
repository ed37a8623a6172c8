using System.Net;
using System.Net.Sockets;
using Falcon;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class DataTransmissionTests
    {
        [Fact]
        public void BothArgumentsNullGive10002()
        {
            Assert.Equal("10002", new dataTransmission().sendData(null, null).Status.code);
        }

        [Fact]
        public void NothingListeningGives10001()
        {
            string saved = Network.ServiceUrl;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            try
            {
                Network.ServiceUrl = "http://127.0.0.1:" + port + "/api/";
                Assert.Equal("10001", new dataTransmission().sendData("session/login", "<mwsRequest/>").Status.code);
            }
            finally
            {
                Network.ServiceUrl = saved;
            }
        }
    }
}
