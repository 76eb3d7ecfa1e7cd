/*
 * Runs an app update end to end against a local HTTP server, with no real network. The test serves
 * a version XML that has a global link and a zip link but no China link, and a zip that holds one
 * setup.exe. It then expects CheckXmlVersionAsync to return true, and DownloadDisplayWidgetCenter
 * to leave that setup.exe, with its text, in the temp folder.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace DisplayWidgetCenter.Tests.Settings
{
    public class AppUpdateTests
    {
        /// <summary>
        /// Ignores the progress callbacks, since the test checks only the unpacked file.
        /// </summary>
        private class Progress : IAppUpdateCallback
        {
            public void SyncProgressBarMaxValue(double value) { }
            public void UpdateProgressBarUI(long progressBarValue) { }
        }

        [Fact]
        public async Task AnUpdateWhoseVersionFileHasNoChinaLinkIsDownloadedAndUnpacked()
        {
            // Binding to port 0 lets the OS pick a free loopback port. The probe is stopped so
            // that HttpListener can take that port for the root URL.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string root = $"http://localhost:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            var zip = new MemoryStream();
            // leaveOpen keeps the MemoryStream open after the archive is disposed. Disposing the
            // archive first writes out the finished zip before any request reads zip.ToArray().
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var entry = new StreamWriter(archive.CreateEntry("setup.exe").Open()))
                entry.Write("setup");
            string xml = $"<DisplayWidgetCenter><versionName>99.0.0.0</versionName><downloadLinkGlobal>{root}global</downloadLinkGlobal><downloadLinkZip>{root}package.zip</downloadLinkZip></DisplayWidgetCenter>";
            string setup = Path.Combine(CommonPathProvider.TempFolderPath, "setup.exe");
            // Deletes any setup.exe left from an earlier run, so only this download can pass the
            // final assertion.
            File.Delete(setup);

            using (var server = new HttpListener())
            {
                server.Prefixes.Add(root);
                server.Start();
                _ = Task.Run(async () =>
                {
                    while (server.IsListening)
                    {
                        var context = await server.GetContextAsync();
                        string path = context.Request.Url.AbsolutePath;
                        byte[] body = path == "/version.xml" ? Encoding.UTF8.GetBytes(xml) : path == "/package.zip" ? zip.ToArray() : new byte[0];
                        // /global has an empty body, so it gets 200 only through its own check.
                        // Paths with a body also get 200, and every other path gets 404.
                        context.Response.StatusCode = path == "/global" || body.Length > 0 ? 200 : 404;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
                var update = new AppUpdate(new Progress());
                // xmlUrl is private, so reflection points the version check at the local server.
                typeof(AppUpdate).GetField("xmlUrl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(update, root + "version.xml");

                Assert.True(await update.CheckXmlVersionAsync());
                await update.DownloadDisplayWidgetCenter();
            }

            Assert.Equal("setup", File.ReadAllText(setup));
            File.Delete(setup);
        }
    }
}
