using FortressDesktop.Properties;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace FortressDesktop.Utils
{
    /// <summary>
    /// WebSocket server for the browser's local programs: each message is one request of the
    /// SocketsUtils protocol and gets one message back.
    /// </summary>
    public class BrowserUtils
    {
        private static ILogger logger = new Logger(typeof(BrowserUtils));

        private static WebSocketServer server;

        public static void StartSockets(int port)
        {
            server = new WebSocketServer("ws://" + Settings.Default.socketIP + ":" + port);
            server.AddWebSocketService<RequestBehavior>("/");
            server.Start();
            logger.LogInfoMessage("Browser sockets started on " + Settings.Default.socketIP + ":" + port);
        }

        private class RequestBehavior : WebSocketBehavior
        {
            protected override void OnMessage(MessageEventArgs e)
            {
                Send(SocketsUtils.HandleRequest(e.Data));
            }
        }
    }
}
