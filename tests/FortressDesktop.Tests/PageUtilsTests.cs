using System.Net;
using System.Threading.Tasks;
using FortressDesktop.Properties;
using FortressDesktop.Utils;
using Xunit;

namespace FortressDesktop.Tests
{
    public class PageUtilsTests
    {
        public PageUtilsTests()
        {
            TestEnvironment.Prepare();
        }

        [Fact]
        public void GetCurrentVersion_ParsesTheProductVersion()
        {
            Assert.Equal("1.0.0", PageUtils.GetCurrentVersion());
        }

        [Fact]
        public void ComposeHTMLError_HoldsTheErrorAndTheStoredUser()
        {
            string userCode = Settings.Default.userCode;
            Settings.Default.userCode = "USER42";
            try
            {
                string html = PageUtils.ComposeHTMLError("invalid_request: bad code");
                Assert.Contains("<p>invalid_request: bad code</p>", html);
                Assert.Contains("<td>USER42</td>", html);
            }
            finally
            {
                Settings.Default.userCode = userCode;
            }
        }

        [Fact]
        public void BackendPing_IsTrueOnlyForAnAnswer200()
        {
            int port = TestEnvironment.FreePort();
            HttpListener backend = new HttpListener();
            backend.Prefixes.Add("http://127.0.0.1:" + port + "/");
            backend.Start();
            Task serve = Task.Run(() =>
            {
                HttpListenerContext context = backend.GetContext();
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/fortress/api/v1/ping" ? 200 : 404;
                context.Response.Close();
            });
            try
            {
                Assert.True(ServicesUtils.BackendPing("http://127.0.0.1:" + port + "/fortress"));
                Assert.False(ServicesUtils.BackendPing("http://127.0.0.1:" + TestEnvironment.FreePort() + "/fortress"));
            }
            finally
            {
                backend.Close();
            }
        }
    }
}
