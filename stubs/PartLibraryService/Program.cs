// Starts the online part library stand-in (see PartLibraryHost.cs) on 127.0.0.1:<port>, serving
// the component files of <folder>.
using System;
using System.IO;
using System.Threading;

namespace PartLibraryService
{
    class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port) || !Directory.Exists(args[1]))
            {
                Console.Error.WriteLine("usage: mono PartLibraryService.exe <port> <components folder>");
                return 2;
            }
            using (new PartLibraryHost(port, args[1]))
            {
                Console.WriteLine("PartLibraryService stand-in listening on http://127.0.0.1:{0}/ (Ctrl+C stops)", port);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
