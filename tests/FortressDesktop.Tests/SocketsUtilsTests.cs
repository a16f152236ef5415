/*
 * Checks the socket helpers: choosing ports when the configured one is taken, and the TCP and
 * WebSocket servers that answer text requests of the form command|argument.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FortressDesktop.Properties;
using FortressDesktop.Utils;
using WebSocketSharp;
using Xunit;

namespace FortressDesktop.Tests
{
    public class SocketsUtilsTests
    {
        public SocketsUtilsTests()
        {
            TestEnvironment.Prepare();
        }

        [Fact]
        public void GetSocketPortForUser_SkipsABusyPort()
        {
            int socketPort = Settings.Default.socketPort;
            // Port 0 lets the system pick a free port, which this listener then keeps busy.
            TcpListener busy = new TcpListener(IPAddress.Loopback, 0);
            busy.Start();
            int busyPort = ((IPEndPoint)busy.LocalEndpoint).Port;
            try
            {
                Settings.Default.socketPort = busyPort;
                Assert.False(SocketsUtils.IsAvailablePort(busyPort));

                // With the configured port busy, two distinct ports come back, neither of them the
                // busy one, and the first can be bound.
                List<int> ports = SocketsUtils.GetSocketPortForUser();
                Assert.Equal(2, ports.Count);
                Assert.DoesNotContain(busyPort, ports);
                Assert.NotEqual(ports[0], ports[1]);
                Assert.True(SocketsUtils.IsAvailablePort(ports[0]));
            }
            finally
            {
                busy.Stop();
                Settings.Default.socketPort = socketPort;
            }
        }

        [Fact]
        public void TcpServer_AnswersEachRequestLine()
        {
            int port = TestEnvironment.FreePort();
            // StartServer and then StartListening run, in that order, before the client connects.
            SocketsUtils.StartServer(port);
            SocketsUtils.StartListening();
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            using (StreamReader reader = new StreamReader(client.GetStream()))
            using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true })
            {
                // Requests and answers are single lines over one connection; an unknown code still
                // gives 256 for SIZE and an empty line for KEY.
                writer.WriteLine("SIZE|unknown");
                Assert.Equal("256", reader.ReadLine());
                writer.WriteLine("KEY|unknown");
                Assert.Equal("", reader.ReadLine());
                // A request without a bar and argument gets an empty line back rather than a
                // closed connection.
                writer.WriteLine("SIZE");
                Assert.Equal("", reader.ReadLine());
            }
        }

        [Fact]
        public void BrowserSockets_AnswerEachMessage()
        {
            int port = TestEnvironment.FreePort();
            BrowserUtils.StartSockets(port);
            using (WebSocket socket = new WebSocket("ws://127.0.0.1:" + port + "/"))
            {
                string answer = null;
                ManualResetEventSlim received = new ManualResetEventSlim();
                // The handler is attached before Connect so that the answer cannot arrive unseen.
                socket.OnMessage += (sender, e) =>
                {
                    answer = e.Data;
                    received.Set();
                };
                socket.Connect();
                socket.Send("SIZE|unknown");
                // Waits at most five seconds, so a server that never answers fails the test
                // instead of hanging it.
                Assert.True(received.Wait(5000));
                Assert.Equal("256", answer);
            }
        }
    }
}
