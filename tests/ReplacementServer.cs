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
    static class ReplacementServer
    {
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
