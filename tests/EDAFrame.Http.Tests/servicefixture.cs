using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using HttpService;
using velranor.Manager;
using Xunit;

namespace EDAFrame.Http.Tests
{
    /// <summary>
    /// The service stand-in on a free loopback port, and the replies IHandlerMgr hands to the
    /// handlers registered here, queued by key.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public readonly string Address;
        readonly HttpServiceHost host;
        readonly ConcurrentDictionary<string, BlockingCollection<Tuple<object, int, string>>> replies =
            new ConcurrentDictionary<string, BlockingCollection<Tuple<object, int, string>>>();

        public ServiceFixture()
        {
            int port = FreePort();
            host = new HttpServiceHost(port);
            Address = string.Format("http://127.0.0.1:{0}/", port);
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        BlockingCollection<Tuple<object, int, string>> Queue(string key)
        {
            return replies.GetOrAdd(key, k =>
            {
                IHandlerMgr.getInstance().RegisterHttpHandler(k, (o, code, keyId) => replies[k].Add(Tuple.Create(o, code, keyId)));
                return new BlockingCollection<Tuple<object, int, string>>();
            });
        }

        /// <summary>Registers a handler for key, so a later Reply(key) sees what reaches it.</summary>
        public void Listen(params string[] keys)
        {
            foreach (string key in keys)
                Queue(key);
        }

        /// <summary>The next reply handed to the handler of key: (result, resultCode, id).</summary>
        public Tuple<object, int, string> Reply(string key)
        {
            Tuple<object, int, string> reply;
            Assert.True(Queue(key).TryTake(out reply, 30000), "no reply for " + key);
            return reply;
        }

        public void Dispose()
        {
            host.Dispose();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
