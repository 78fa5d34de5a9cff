/*
 * Starts a PartLibraryHost on a free loopback port, serving the components folder beside the test
 * binaries. It points the two address environment variables at that host so the library calls
 * reach it. Dispose clears the variables and stops the host.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using PartLibraryService;
using Xunit;

namespace DranoTro.Online.Tests
{
    /// <summary>
    /// The part library stand-in on a free loopback port, serving the shipped components, with
    /// both service addresses pointed at it.
    /// </summary>
    public class PartLibraryFixture : IDisposable
    {
        /// <summary>
        /// These are the component ids the shipped files answer to, used by the tests in this
        /// collection.
        /// </summary>
        public const string Timer = "4a1f6c2e8b3d4e5f9a7c0b1d2e3f4a5b";
        public const string DualAmp = "9c3e5a7b1d2f4c6e8a0b2d4f6a8c0e1d";
        readonly PartLibraryHost host;

        public PartLibraryFixture()
        {
            // Binding to port 0 lets the system pick a free port, which is read back and released
            // before the host takes it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            host = new PartLibraryHost(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "components"));
            Environment.SetEnvironmentVariable("EDA_PART_SEARCH_ADDRESS", string.Format("http://127.0.0.1:{0}/products/search.html", port));
            Environment.SetEnvironmentVariable("EDA_COMPONENTS_ADDRESS", string.Format("http://127.0.0.1:{0}/api/components/", port));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EDA_PART_SEARCH_ADDRESS", null);
            Environment.SetEnvironmentVariable("EDA_COMPONENTS_ADDRESS", null);
            host.Dispose();
        }
    }

    /// <summary>
    /// xUnit creates one fixture for every class in the partlibrary collection and disposes it
    /// after the last test.
    /// </summary>
    [CollectionDefinition("partlibrary")]
    public class PartLibraryCollection : ICollectionFixture<PartLibraryFixture>
    {
    }
}
