namespace velranor.Servers
{
    /// <summary>
    /// The peer a socket reply came from, handed to the handlers registered in IHandlerMgr.
    /// </summary>
    public class Client
    {
    }
}
