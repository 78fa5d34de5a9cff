namespace EDA_Frame.WebSocket
{
    /// <summary>
    /// The 3DES keys ServiceBytesPwdHelper.Decrypt uses for messages of the SignalR connection.
    /// </summary>
    public class WebSocketClientInfo
    {
        public string tripleDesKey;
        public string speTripleDesKey;
    }
}
