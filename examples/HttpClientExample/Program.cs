// Example of EDAFrame's HttpClient: points it at a service (e.g. the stand-in stubs/HttpService),
// opens a session, sends one 3DES-encrypted request and prints the reply its handler gets.
using System;
using System.Threading;
using EDA_Frame.HttpClient;
using velranor.Manager;

namespace HttpClientExample
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono HttpClientExample.exe http://127.0.0.1:<port>/");
                return 2;
            }
            HttpClient client = HttpClient.getInstance();
            for (int i = 0; i < client.usrList.Length; i++)
            {
                client.usrList[i] = args[0].TrimEnd('/') + new Uri(client.usrList[i]).AbsolutePath;
            }
            AutoResetEvent replied = new AutoResetEvent(false);
            Thread echoWorker = null;
            IHandlerMgr.getInstance().RegisterHttpHandler("SetKey", (o, code, keyId) => replied.Set());
            IHandlerMgr.getInstance().RegisterHttpHandler("Echo", (o, code, keyId) =>
            {
                Console.WriteLine("Echo reply (ResultCode {0}): {1}", code, o);
                echoWorker = Thread.CurrentThread;
                replied.Set();
            });

            client.InitHttpClientInfo("1001", "2", "1.0", "1.0");
            client.InitSession();
            if (!replied.WaitOne(30000))
            {
                Console.Error.WriteLine("no session from " + args[0]);
                return 1;
            }
            Console.WriteLine("Session " + client.SessionId);
            client.SendHttp(HttpServiceUrlEnum.apibase, "Echo", new { Text = "hello" }, "example", 6);
            if (!replied.WaitOne(30000))
            {
                Console.Error.WriteLine("no reply from " + args[0]);
                return 1;
            }
            // Waits for HttpClient's worker to leave the handler: Mono aborts it at shutdown, and
            // its catch then retries the request on a new thread.
            echoWorker.Join();
            return 0;
        }
    }
}
