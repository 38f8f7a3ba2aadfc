/*
 * Runs stubs/update_server.py with python3 on a free port, serving a fresh temporary folder that
 * holds ControlCenterStandIn.exe as one numbered release. The constructor returns only once the
 * port accepts connections. Dispose kills the process and deletes the folder. Tests use Proxy as
 * the HTTP proxy address.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The tests share the process-wide web proxy, the environment and the current folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UltimateTALMEVIO.Tests
{
    /// <summary>stubs/update_server.py on a free port, serving a temporary folder with the Control Center stand-in as one release.</summary>
    sealed class ReplacementServer : IDisposable
    {
        /// <summary>
        /// BinFolder is the test output folder, which also holds the built executables.
        /// </summary>
        public static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Field initializers run before the constructor body, so Folder and Port are set when
        /// ReleaseExe and the process start use them.
        /// </summary>
        public readonly string Folder = TempFolder();
        public readonly int Port = FreePort();
        readonly Process process;

        public ReplacementServer(int release)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ReleaseExe(release)));
            File.Copy(Path.Combine(BinFolder, "ControlCenterStandIn.exe"), ReleaseExe(release));
            // Walks up toward the first parent with a stubs folder; trimming '/' makes each step
            // drop one level, so "/a/bin/" becomes "/a/bin" and then "/a".
            string root = BinFolder;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            process = Process.Start(new ProcessStartInfo("python3", $"\"{root}/stubs/update_server.py\" {Port} \"{Folder}\"") { UseShellExecute = false });
            // Retries every 100 ms; after 100 failed attempts the filter is false and the
            // SocketException propagates.
            for (int i = 0; ; i++)
            {
                try { new TcpClient("127.0.0.1", Port).Close(); return; }
                catch (SocketException) when (i < 100) { Thread.Sleep(100); }
            }
        }

        public string Proxy => "http://127.0.0.1:" + Port;

        public string ReleaseExe(int release) => Path.Combine(Folder, "updates", release.ToString(), "Ultimate TALMEVIO Control Center.exe");

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            Directory.Delete(Folder, true);
        }

        public static string TempFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// Port 0 lets the system choose a free loopback port, which is read back and released
        /// before the method returns.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
