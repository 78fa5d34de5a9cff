using System;
using System.Diagnostics;

/// <summary>
/// Application log. Lines go to Trace, not the console, because the console carries the data
/// SocketClients.SendToAlg writes for its reader.
/// </summary>
public static class APPDebug
{
    public static void Log(string msg)
    {
        Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, msg));
    }
}
