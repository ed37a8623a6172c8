/*
 * Runs FalconService.Service on a free loopback port with ServiceData.xml from the test output
 * folder and stops it on Dispose. ServiceCollection shares a single fixture across every test
 * class in the "service" collection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests
{
    /// <summary>Starts the stand-in service on a free loopback port and points the library at it.</summary>
    public class ServiceFixture : IDisposable
    {
        public readonly string Address = "http://127.0.0.1:" + FreePort() + "/api/";
        readonly FalconService.Service service;

        public ServiceFixture()
        {
            service = new FalconService.Service(Address, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceData.xml"));
            service.Start();
        }

        public static int FreePort()
        {
            // Binding port 0 lets the OS choose a free port, which is read back and released
            // before the service starts on it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose() => service.Stop();
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}
