/*
 * Declares two separate enums, each holding one apiSignalr member valued zero.
 */
namespace EDA_Frame.WebSocket
{ 
    public enum WebSocketServerUrlEnum
    { 
        apiSignalr
    }

    public enum WxHubServiceUrlEnum
    { 
        apiSignalr
    }
}
