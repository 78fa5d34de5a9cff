// Starts the HttpClient/NewHttpClient service stand-in (see HttpServiceHost.cs) on 127.0.0.1:<port>.
using System;
using System.Threading;

namespace HttpService
{
    class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: mono HttpService.exe <port>");
                return 2;
            }
            using (new HttpServiceHost(port))
            {
                Console.WriteLine("HttpService stand-in listening on http://127.0.0.1:{0}/ (Ctrl+C stops)", port);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
