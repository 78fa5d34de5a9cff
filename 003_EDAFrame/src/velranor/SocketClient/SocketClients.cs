/*
 * Manages a TCP client connection. Start() connects once to port 9610 on the local machine and
 * closes again as soon as its first receive completes. Start(ip, port) keeps retrying until it
 * connects. It then sends FilestatusOpen if that is set, and starts a receive loop.
 * AlgReceiveCallback feeds the received bytes into the shared Message buffer, which passes text to
 * SendToAlg. SendToAlg writes that text to the console in chunks, each prefixed with its byte
 * length. When the peer closes the connection or a receive fails, the socket is closed, the code
 * waits a second, and it reconnects to the stored endpoint.
 */
using velranor.Manager;
using velranor.Servers;
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Message = velranor.Servers.Message;

namespace velranor.SocketClient
{
    public class SocketClients
    {
        public Socket clientSocket = null;
        /// <summary>
        /// One buffer is shared by every receive. Its Data, StartIndex and RemainSize decide where
        /// the next BeginReceive writes.
        /// </summary>
        private Message msg = new Message();



        //启动数据
        public bool Start()
        {

            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            try
            {
                clientSocket.Connect(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 9610));

                // Connect throws on failure, so a failed connection is handled by the catch block
                // below.
                if (clientSocket == null || !clientSocket.Connected) return false;



                clientSocket.BeginReceive(msg.Data, msg.StartIndex, msg.RemainSize, 0, ReceiveCallback, null);
            }
            catch (Exception e)
            {
                APPDebug.Log(e.ToString());
                Close();
                return false;
            }

            return true;
        }

        /// <summary>
        /// The first completed receive closes the socket, whatever data it brought.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            Close();

        }
        /// <summary>
        /// The endpoint is stored so that AlgReceiveCallback can reconnect to the same address
        /// after a drop.
        /// </summary>
        private string _ip;
        private int _port;
        /// <summary>
        /// 启动连接
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public bool Start(string ip, int port)
        {
            _ip = ip;
            _port = port;
        retry:
            try
            {
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // On any connect failure this retries once a second until it connects, and blocks
                // the calling thread meanwhile.
                clientSocket.Connect(new IPEndPoint(IPAddress.Parse(ip), port));

                if (clientSocket == null || !clientSocket.Connected) return false;

                // FilestatusOpen is sent on every successful connection, including reconnections,
                // and before any data is received.
                if (FilestatusOpen != null)
                {
                    Send(FilestatusOpen);
                }
                clientSocket.BeginReceive(msg.Data, msg.StartIndex, msg.RemainSize, 0,
                   AlgReceiveCallback, null);
            }
            catch
            {
                Close();
                clientSocket = null;
                Thread.Sleep(1000);
                goto retry;
            }

            return true;
        }



        //异步数据 同步至对比方法
        public void AlgReceiveCallback(IAsyncResult ar)
        {

            try
            {
                // If the socket was cleared or disconnected, the callback returns without
                // re-arming the receive, which ends this receive chain.
                if (clientSocket == null || !clientSocket.Connected) return;
                int count = clientSocket.EndReceive(ar);
                // When EndReceive returns zero bytes, the peer has closed the connection in an
                // orderly way.
                if (count == 0)
                {
                    Close();
                    clientSocket = null;

                    Thread.Sleep(1000);
                    // Reconnecting runs on this callback's thread and blocks it until Start
                    // succeeds. Start then begins a new receive chain.
                    Start(_ip, _port);
                    return;
                }

                // ReadMessage takes the count new bytes and is given SendToAlg to call with the
                // text it produces.
                msg.ReadMessage(count, SendToAlg);
                clientSocket.BeginReceive(msg.Data, msg.StartIndex, msg.RemainSize, 0,
                    AlgReceiveCallback, null);
            }
            catch (Exception)
            {
                Close();
                clientSocket = null;

                Thread.Sleep(1000);
                Start(_ip, _port);

            }
        }

        public string FilestatusOpen = null;

        // One call writes all its lines before another starts, whichever thread calls.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void SendToAlg(string datas)
        {

            int sendLength = 4000;

            // The prefix is the byte count under Encoding.Default, which can differ from the
            // character count. For example, "abc" becomes "3_abc".
            string convertedDatas = Encoding.Default.GetByteCount(datas).ToString() + "_" + datas;


            // The text is written in slices of 4000 characters. For example, a 9000-character
            // string gives passes 0, 1 and 2, which write 4000, 4000 and 1000 characters.
            for (int i = 0; i <= convertedDatas.Length / sendLength; i++)
            {
                string sendData = convertedDatas.Substring(i * sendLength);
                if (sendData.Length > sendLength)
                {
                    Console.WriteLine("{0}", convertedDatas.Substring(i * sendLength, sendLength));
                }
                else
                {
                    Console.WriteLine("{0}", convertedDatas.Substring(i * sendLength));
                }
                // Each slice is followed by a 50 ms pause. Because the method is synchronized,
                // other callers wait through these pauses.
                Thread.Sleep(50);
            }

        }


        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int Send(string data)
        {
            try
            {
                // The string is framed by Message.PackData before sending. The method returns the
                // number of bytes sent, or -1 on any exception, including a null socket.
                var buffers = Message.PackData(data);
                lock (buffers)
                {
                    var count = clientSocket.Send(buffers);
                    return count;
                }


            }
            catch
            {
                return -1;
            }

        }



        //关闭socket
        public void Close()
        {
            // Callers set clientSocket to null after calling this, so that later callbacks see the
            // connection as gone.
            clientSocket.Close();
        }
    }
}
