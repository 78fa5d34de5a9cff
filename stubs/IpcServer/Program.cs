// Stand-in for the desktop app's IPC server, which AlgIPC connects to on 127.0.0.1:9610. Prints
// each message a client sends, decoded by velranor.Servers.Message, and sends each line typed on
// stdin to every connected client, framed by Message.PackData. Ends when stdin closes.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using velranor.Servers;

namespace IpcServer
{
    class Program
    {
        private static readonly List<Socket> clients = new List<Socket>();

        static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, 9610);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:9610");
            new Thread(() =>
            {
                while (true)
                {
                    Socket socket = listener.AcceptSocket();
                    lock (clients)
                    {
                        clients.Add(socket);
                    }
                    Console.WriteLine("client connected");
                    new Thread(() => Receive(socket)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                byte[] data = Message.PackData(line);
                lock (clients)
                {
                    foreach (Socket socket in clients)
                    {
                        socket.Send(data);
                    }
                }
            }
        }

        private static void Receive(Socket socket)
        {
            var msg = new Message();
            try
            {
                int count;
                while ((count = socket.Receive(msg.Data, msg.StartIndex, msg.RemainSize, SocketFlags.None)) > 0)
                {
                    msg.ReadMessage(count, Console.WriteLine);
                }
            }
            catch (SocketException)
            {
            }
            lock (clients)
            {
                clients.Remove(socket);
            }
            socket.Close();
            Console.WriteLine("client left");
        }
    }
}
