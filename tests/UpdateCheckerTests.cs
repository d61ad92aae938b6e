using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EasyTime.Net;
using Xunit;

namespace EasyTime.Tests
{
    public class UpdateCheckerTests
    {
        static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is then released for the test to
            // use.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs a check of version 1.0.0.0 against the address, serving the description there
        /// when one is given.
        /// </summary>
        static UpdateCheckCompleteEventArgs Check(string description)
        {
            string url = "http://127.0.0.1:" + FreePort();
            HttpListener listener = new HttpListener();
            // With no description nothing listens on the port, so the check cannot connect.
            if (description != null)
            {
                // HttpListener prefixes must end with a slash.
                listener.Prefixes.Add(url + "/");
                listener.Start();
                // Only one request is answered.
                listener.BeginGetContext(delegate(IAsyncResult result)
                {
                    HttpListenerContext context = listener.EndGetContext(result);
                    // Only the update file's path gets the description; any other path gets an
                    // empty body.
                    byte[] body = context.Request.Url.AbsolutePath == "/EasyTime.update.xml" ? Encoding.UTF8.GetBytes(description) : new byte[0];
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }, null);
            }

            // Without a synchronization context the result arrives on a pool thread.
            SynchronizationContext.SetSynchronizationContext(null);
            UpdateCheckCompleteEventArgs completed = null;
            ManualResetEvent done = new ManualResetEvent(false);
            ApplicationUpdateChecker checker = new ApplicationUpdateChecker(url, "EasyTime", "1.0.0.0");
            checker.UpdateCheckComplete += delegate(object sender, UpdateCheckCompleteEventArgs e)
            {
                completed = e;
                done.Set();
            };
            checker.Run();
            // Fails after 20 seconds instead of hanging when the event never comes.
            Assert.True(done.WaitOne(20000));
            listener.Close();
            return completed;
        }

        [Fact]
        public void ANewerVersionComesWithItsFiles()
        {
            UpdateCheckCompleteEventArgs e = Check("<?xml version=\"1.0\" encoding=\"utf-8\"?><update><version>1.1.0.0</version><files>EasyTime.exe;System.Data.SQLite.dll</files></update>");

            Assert.Null(e.Error);
            Assert.Equal("1.1.0.0", e.UpdateInformation.ApplicationVersion);
            // The file list is split at semicolons.
            Assert.Equal(new[] { "EasyTime.exe", "System.Data.SQLite.dll" }, e.UpdateInformation.AvailableFiles);
        }

        [Fact]
        public void TheSameVersionComesWithNoFiles()
        {
            UpdateCheckCompleteEventArgs e = Check("<update><version>1.0.0.0</version><files>EasyTime.exe</files></update>");

            Assert.Null(e.Error);
            Assert.Equal("1.0.0.0", e.UpdateInformation.ApplicationVersion);
            // Files are listed only for a newer version, even when the description names some.
            Assert.Empty(e.UpdateInformation.AvailableFiles);
        }

        [Fact]
        public void AnUnreachableServerGivesTheDownloadsOwnError()
        {
            UpdateCheckCompleteEventArgs e = Check(null);

            // The exact type is checked, so the download's exception must arrive unwrapped.
            Assert.IsType<WebException>(e.Error);
            Assert.Null(e.UpdateInformation);
        }
    }
}
