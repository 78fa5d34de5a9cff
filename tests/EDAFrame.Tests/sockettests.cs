/*
 * Runs SocketClients against local TCP listeners. The peer checks the open message sent first, and
 * that messages are printed whole even when split or joined. It also checks that Send frames its
 * text, that the client reconnects after the listener goes, and that Start keeps trying until a
 * server listens. Start() with no arguments, on port 9610, must close after one receive. Frame
 * builds each message as a 4-byte length followed by the text as hex. Parallel runs are off
 * because the console is redirected and the port is fixed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using velranor.SocketClient;
using Xunit;

namespace EDAFrame.Tests
{
    // SocketClients writes what it receives to the console, and Start() uses the fixed port 9610:
    // these tests run alone, after the others.
    [CollectionDefinition("console and port 9610", DisableParallelization = true)]
    public class ConsoleCollection
    {
    }

    [Collection("console and port 9610")]
    public class SocketTests
    {
        // A message as the peer frames it: 4-byte length, then the text as hex.
        static byte[] Frame(string hex)
        {
            // The length counts hex characters: Frame("6F70656E") is 4 + 8 = 12 bytes, with the
            // length in the machine's byte order from BitConverter.
            return BitConverter.GetBytes(hex.Length).Concat(Encoding.ASCII.GetBytes(hex)).ToArray();
        }

        static TcpListener Listen(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            // ReuseAddress lets a test bind the same port again right after stopping a listener on
            // it.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            return listener;
        }

        static Socket Accept(TcpListener listener)
        {
            var task = listener.AcceptSocketAsync();
            Assert.True(task.Wait(10000));
            // Reads then fail after 10 seconds instead of hanging the run.
            task.Result.ReceiveTimeout = 10000;
            return task.Result;
        }

        static byte[] Read(Socket socket, int count)
        {
            var data = new byte[count];
            for (int got = 0; got < count;)
            {
                int n = socket.Receive(data, got, count - got, SocketFlags.None);
                // A result of 0 means the client closed before count bytes arrived.
                Assert.True(n > 0);
                got += n;
            }
            return data;
        }

        [Fact]
        public void ClientSendsOpenFirstPrintsMessagesAndFramesSends()
        {
            var listener = Listen(0);
            var client = new SocketClients { FilestatusOpen = "open" };
            var console = Console.Out;
            var output = new StringWriter();
            // Synchronized, since the client may write while the test polls the text.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                Assert.True(client.Start("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
                var peer = Accept(listener);
                Assert.Equal(Frame("6F70656E"), Read(peer, 12));

                var hello = Frame("68656C6C6F");
                // The first 6 bytes are the length and two hex characters, and the pause makes the
                // client see a partial frame before the rest.
                peer.Send(hello, 0, 6, SocketFlags.None);
                Thread.Sleep(200);
                peer.Send(hello, 6, hello.Length - 6, SocketFlags.None);
                // Two frames in one send must still be printed as two messages.
                peer.Send(Frame("6162").Concat(Frame("6364")).ToArray());
                for (int i = 0; i < 100 && !output.ToString().Contains("2_cd"); i++) Thread.Sleep(100);
                // Each line is the text's length, then its text: 10 hex characters give "5_hello".
                Assert.Equal(new[] { "5_hello", "2_ab", "2_cd" }, output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

                // Send returns the bytes written: 4 for the length plus 6 hex characters for xyz.
                Assert.Equal(10, client.Send("xyz"));
                Assert.Equal(Frame("78797A"), Read(peer, 10));
                client.Close();
                peer.Close();
            }
            finally
            {
                Console.SetOut(console);
                listener.Stop();
            }
        }

        [Fact]
        public void ClientReconnectsWhenTheListenerCloses()
        {
            var listener = Listen(0);
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var client = new SocketClients { FilestatusOpen = "open" };
            Assert.True(client.Start("127.0.0.1", port));
            var peer = Accept(listener);
            Assert.Equal(Frame("6F70656E"), Read(peer, 12));
            peer.Close();
            listener.Stop();

            // Same port again; the client connects to it by itself and sends the open message
            // anew.
            listener = Listen(port);
            try
            {
                peer = Accept(listener);
                Assert.Equal(Frame("6F70656E"), Read(peer, 12));
                client.Close();
                peer.Close();
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void StartRetriesUntilTheServerListensAndReportsTheConnection()
        {
            var listener = Listen(0);
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var client = new SocketClients();
            var started = System.Threading.Tasks.Task.Run(() => client.Start("127.0.0.1", port));
            // Start is still retrying when the listener comes up 2.5 seconds later.
            Thread.Sleep(2500);
            listener = Listen(port);
            try
            {
                Assert.True(started.Wait(10000));
                Assert.True(started.Result);
                var peer = Accept(listener);
                client.Close();
                peer.Close();
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void StartWithoutArgumentsClosesAfterTheFirstReceive()
        {
            var listener = Listen(9610);
            try
            {
                var client = new SocketClients();
                Assert.True(client.Start());
                var peer = Accept(listener);
                peer.Send(new byte[] { 1 });
                // Receive gives 0 rather than a byte, so the client sent nothing and closed its
                // end.
                Assert.Equal(0, peer.Receive(new byte[1]));
                peer.Close();
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
