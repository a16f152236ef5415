/*
 * Checks BackendPing against a local HTTP listener that answers a single request.
 */
using System.Net;
using System.Threading.Tasks;
using FortressDesktop.Utils;
using Xunit;

namespace FortressDesktop.Tests
{
    public class ServicesUtilsTests
    {
        public ServicesUtilsTests()
        {
            TestEnvironment.Prepare();
        }

        [Fact]
        public void BackendPing_IsTrueOnlyForAnAnswer200()
        {
            int port = TestEnvironment.FreePort();
            HttpListener backend = new HttpListener();
            backend.Prefixes.Add("http://127.0.0.1:" + port + "/");
            backend.Start();
            Task.Run(() =>
            {
                // GetContext runs once, so the listener serves just the first call, and the second
                // call goes to another port.
                HttpListenerContext context = backend.GetContext();
                // Only the ping path gets 200, so the call passes only if BackendPing adds
                // /api/v1/ping to the base URL.
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/fortress/api/v1/ping" ? 200 : 404;
                context.Response.Close();
            });
            try
            {
                Assert.True(ServicesUtils.BackendPing("http://127.0.0.1:" + port + "/fortress"));
                // A port with no listener must give false, not an exception.
                Assert.False(ServicesUtils.BackendPing("http://127.0.0.1:" + TestEnvironment.FreePort() + "/fortress"));
            }
            finally
            {
                backend.Close();
            }
        }
    }
}
