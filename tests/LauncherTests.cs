/*
 * Checks the launcher two ways. The window runs in-process on its own STA thread while the test
 * pumps its messages. ELDEVEX_config_updater.exe runs as a child process whose proxy and config
 * folder come from environment variables. Each child-process test serves releases through a
 * ReplacementServer or a local HttpListener. It then checks the exit code, the output and which
 * executables are left under the config folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ultimate_TALMEVIO_Launcher;
using Xunit;

namespace UltimateTALMEVIO.Tests
{
    public class LauncherTests
    {
        /// <summary>
        /// Keeps the message loop running, polling every 20 ms, until done returns true or the time
        /// runs out; a timeout returns quietly, so the caller's asserts report it.
        /// </summary>
        static void Pump(Func<bool> done, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void WithTheUpdateServerUnreachableTheWindowEndsOnTheError()
        {
            // The port was free a moment ago and nothing listens on it, so every request through
            // this process-wide proxy fails to connect.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ReplacementServer.FreePort());
            string[] lines = null;
            // The form has to be created, shown and pumped on the same STA thread; if that thread
            // throws, lines stays null and the asserts fail.
            Thread ui = new Thread(() =>
            {
                using (ControlCenterLauncherForm form = new ControlCenterLauncherForm())
                {
                    form.Show();
                    // The search is recursive through child controls, and [0] throws if no control
                    // is named labelMessage.
                    Control label = form.Controls.Find("labelMessage", true)[0];
                    Pump(() => label.Text.Contains("Err, "), 30000);
                    Pump(() => false, 500); // anything that the window would show after the error
                    // Empty lines are dropped, so the expected text is exactly two progress lines
                    // followed by one line starting with "Err, ".
                    lines = label.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();

            Assert.Equal(new[] { "Checking online for latest version", "Checking for latest version..." }, lines.Take(2));
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("Err, ", lines[2]);
        }

        /// <summary>
        /// Starts the built launcher with the given proxy and config folder, kills it if it
        /// outlives the limit, and returns its exit code and all of its standard output.
        /// </summary>
        static (int exitCode, string output) RunLauncher(string proxy, string configHome, int milliseconds = 60000)
        {
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(ReplacementServer.BinFolder, "ELDEVEX_config_updater.exe"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            // Through these variables the child downloads via the given proxy and keeps its local
            // copy under configHome, where LocalCopy looks for it.
            start.EnvironmentVariables["http_proxy"] = proxy;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = configHome;
            using (Process launcher = Process.Start(start))
            {
                if (!launcher.WaitForExit(milliseconds)) { launcher.Kill(); launcher.WaitForExit(); }
                return (launcher.ExitCode, launcher.StandardOutput.ReadToEnd());
            }
        }

        /// <summary>
        /// Single throws unless exactly one copy exists anywhere below configHome.
        /// </summary>
        static string LocalCopy(string configHome) =>
            Directory.GetFiles(configHome, "Ultimate_TALMEVIO_Control_Center.exe", SearchOption.AllDirectories).Single();

        [Fact]
        public void FirstStartDownloadsTheLatestReleaseAndStartsIt()
        {
            using (ReplacementServer server = new ReplacementServer(7))
            {
                string configHome = ReplacementServer.TempFolder();
                (int exitCode, string output) = RunLauncher(server.Proxy, configHome);

                Assert.Equal(0, exitCode);
                string copy = LocalCopy(configHome);
                // The local copy sits in a folder named after the release number, here "7".
                Assert.Equal("7", Path.GetFileName(Path.GetDirectoryName(copy)));
                Assert.Equal(File.ReadAllBytes(server.ReleaseExe(7)), File.ReadAllBytes(copy));
                // The started program prints its own path, so this shows that the launched file is
                // the local copy itself.
                Assert.Contains("stand-in running from " + copy, output);
                Directory.Delete(configHome, true);
            }
        }

        [Fact]
        public void LocalCopyIsStartedWhenItsSizeMatchesAndDownloadedAgainWhenNot()
        {
            using (ReplacementServer server = new ReplacementServer(2))
            {
                string configHome = ReplacementServer.TempFolder();
                RunLauncher(server.Proxy, configHome);
                string copy = LocalCopy(configHome);

                DateTime old = new DateTime(2000, 1, 1);
                // The old write time acts as a marker: if it survives the next run, the file was
                // started without being written again.
                File.SetLastWriteTime(copy, old);
                (int exitCode, string output) = RunLauncher(server.Proxy, configHome);
                Assert.Equal(0, exitCode);
                Assert.Equal(old, File.GetLastWriteTime(copy));
                Assert.Contains("stand-in running from " + copy, output);

                // New content of a different length makes the size check fail, so the next run has
                // to download the release again.
                File.WriteAllText(copy, "other size");
                (exitCode, output) = RunLauncher(server.Proxy, configHome);
                Assert.Equal(0, exitCode);
                Assert.Equal(File.ReadAllBytes(server.ReleaseExe(2)), File.ReadAllBytes(copy));
                Assert.Contains("stand-in running from " + copy, output);
                Directory.Delete(configHome, true);
            }
        }

        [Fact]
        public void AReleaseCutOffHalfwayIsNeitherKeptNorStarted()
        {
            // These bytes are served as release 1.
            byte[] release = File.ReadAllBytes(Path.Combine(ReplacementServer.BinFolder, "ControlCenterStandIn.exe"));
            int port = ReplacementServer.FreePort();
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add("http://+:" + port + "/");
                server.Start();
                // A background thread answers each request until GetContext throws
                // HttpListenerException, which ends the loop without failing the test.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext context = server.GetContext();
                            // Only paths ending in eldevex_data.xml get the version list; every
                            // other request gets the release.
                            bool versions = context.Request.Url.AbsolutePath.EndsWith("eldevex_data.xml");
                            // The list announces release 1 with the release's full byte count as
                            // its size.
                            byte[] body = versions ? Encoding.ASCII.GetBytes($"<versions><latest number=\"1\" size=\"{release.Length}\"/></versions>") : release;
                            // The header promises the whole body, but only half of the release is
                            // written before Abort resets the connection; for a 10000-byte file,
                            // 5000 bytes arrive against a length of 10000.
                            context.Response.ContentLength64 = body.Length;
                            context.Response.OutputStream.Write(body, 0, versions ? body.Length : body.Length / 2);
                            if (versions) context.Response.Close(); else context.Response.Abort();
                        }
                    }
                    catch (HttpListenerException) { }
                }) { IsBackground = true }.Start();

                string configHome = ReplacementServer.TempFolder();
                // This listener serves as the proxy itself, and the run is cut off after 10
                // seconds.
                string output = RunLauncher("http://127.0.0.1:" + port, configHome, 10000).output;

                Assert.DoesNotContain("stand-in running", output);
                // Neither a partial nor a complete executable may remain anywhere under the config
                // folder.
                Assert.Empty(Directory.GetFiles(configHome, "*.exe", SearchOption.AllDirectories));
                Directory.Delete(configHome, true);
            }
        }
    }
}
