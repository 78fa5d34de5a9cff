using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Threading;
using velranor.SocketClient;

namespace AlgIPC
{
    /// <summary>
    /// Bridge between Allegro, which writes to stdin and reads stdout, and the desktop app's IPC
    /// server at 127.0.0.1:9610. Server messages go to stdout; AllegroFun commands are answered
    /// here; every other line goes to the server.
    /// </summary>
    public class AllegroTcp
    {
        private static readonly SocketClients client = new SocketClients();

        /// <summary>
        /// Connects in the background, so commands are served while the server is down, and reads
        /// stdin until it closes.
        /// </summary>
        public AllegroTcp()
        {
            new Thread(() => client.Start("127.0.0.1", 9610)) { IsBackground = true }.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                AllegroFun fun = null;
                try
                {
                    fun = JsonConvert.DeserializeObject<AllegroFun>(line);
                }
                catch (JsonException)
                {
                }
                MethodInfo method = fun == null ? null : typeof(AllegroFun).GetMethod(fun.Command ?? "",
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null)
                {
                    client.Send(line);
                    continue;
                }
                try
                {
                    method.Invoke(fun, null);
                    // LoadCxt sends its own text.
                    if (method.Name != "LoadCxt")
                    {
                        SendToAlg(JsonConvert.SerializeObject(fun));
                    }
                }
                catch (Exception e)
                {
                    APPDebug.Log(e.ToString());
                    fun.Result = 1;
                    SendToAlg(JsonConvert.SerializeObject(fun));
                }
            }
            // Exits here: on a plain return Mono aborts a reconnect that SocketClients may be
            // running after the server went away, and its catch then fails on a null socket.
            Environment.Exit(0);
        }

        /// <summary>
        /// Writes to Allegro as SocketClients.SendToAlg does.
        /// </summary>
        public static void SendToAlg(string datas)
        {
            client.SendToAlg(datas);
        }
    }
}
