/*
 * Tests the ELDEVEX library against a ReplacementServer that serves release 5. xUnit builds a new
 * instance for each test, so each test gets its own server and proxy setting, and Dispose removes
 * them afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using ELDEVEX;
using Xunit;

namespace UltimateTALMEVIO.Tests
{
    public class LibraryTests : IDisposable
    {
        readonly ReplacementServer server = new ReplacementServer(5);

        public LibraryTests()
        {
            // The proxy is process-wide, and the tests' requests to a made-up host name are
            // expected to reach this server through it.
            WebRequest.DefaultWebProxy = new WebProxy(server.Proxy);
        }

        public void Dispose() => server.Dispose();

        [Fact]
        public void IdentifyFirmwareNamesListedHashesInAnyCaseAndNoOthers()
        {
            Assert.Equal("openlrsng 3.8.3", Updater.IdentifyFirmware("dd1ee3f21d909bf6b789c579ca63f8a7"));
            // A hash that is not in the list gives "unknown" rather than an exception.
            Assert.Equal("unknown", Updater.IdentifyFirmware("00000000000000000000000000000000"));
        }

        [Fact]
        public void TextDownloadsReturnWhatTheServerServesAndThrowForAMissingFile()
        {
            // GetVersion is expected to fetch eldevex_dev/releases/current.xml from the server
            // root and return its text unchanged.
            Directory.CreateDirectory(Path.Combine(server.Folder, "eldevex_dev", "releases"));
            File.WriteAllText(Path.Combine(server.Folder, "eldevex_dev", "releases", "current.xml"), "<current>0.9</current>");
            File.WriteAllText(Path.Combine(server.Folder, "notes.txt"), "release notes");

            Assert.Equal("<current>0.9</current>", HTTPhelper.GetVersion());
            Assert.Equal("release notes", HTTPhelper.DownloadTextFile(new Uri("http://updates.example/notes.txt")));
            Assert.Throws<WebException>(() => HTTPhelper.DownloadTextFile(new Uri("http://updates.example/missing.txt")));
        }

        [Fact]
        public void DownloadBinaryFileSavesTheFileByteForByteAndThrowsForAMissingFile()
        {
            // The trailing separator lets tempPath + "release.exe" name the file that
            // DownloadBinaryFile saved.
            string tempPath = ReplacementServer.TempFolder() + Path.DirectorySeparatorChar;
            // %20 stands for the spaces in the release file name that ReplacementServer.ReleaseExe
            // creates on the server.
            HTTPhelper.DownloadBinaryFile(new Uri("http://updates.example/updates/5/Ultimate%20TALMEVIO%20Control%20Center.exe"), "release.exe", tempPath);

            Assert.Equal(File.ReadAllBytes(server.ReleaseExe(5)), File.ReadAllBytes(tempPath + "release.exe"));
            Assert.Throws<WebException>(() => HTTPhelper.DownloadBinaryFile(new Uri("http://updates.example/missing.bin"), "missing.bin", tempPath));
            Directory.Delete(tempPath, true);
        }

        [Fact]
        public void StartUpdaterProcessStartsTheLauncherWhichDownloadsTheRelease()
        {
            string configHome = ReplacementServer.TempFolder();
            // StartUpdaterProcess starts a separate process that inherits these variables and this
            // current folder, which holds ELDEVEX_config_updater.exe.
            Environment.SetEnvironmentVariable("http_proxy", server.Proxy);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            Environment.CurrentDirectory = ReplacementServer.BinFolder;

            Updater.StartUpdaterProcess();

            long size = new FileInfo(server.ReleaseExe(5)).Length;
            // The launcher runs on its own, so the test polls every 100 ms, for up to 60 seconds,
            // until a copy reaches the release size; Single then throws if no copy or more than
            // one exists.
            Stopwatch watch = Stopwatch.StartNew();
            string[] copies;
            while ((copies = Directory.GetFiles(configHome, "Ultimate_TALMEVIO_Control_Center.exe", SearchOption.AllDirectories))
                       .All(copy => new FileInfo(copy).Length != size) && watch.ElapsedMilliseconds < 60000)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(File.ReadAllBytes(server.ReleaseExe(5)), File.ReadAllBytes(copies.Single()));
        }
    }
}
