using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Starts a fresh backend stand-in (its own copy of data.json, or dataFile) on a free loopback port and points the app's settings at it.
    public static class VeldaniaServerHost
    {
        public static string Start(string dataFile = null)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();

            var url = $"http://127.0.0.1:{port}";
            var args = dataFile == null ? new[] {"--urls", url} : new[] {"--urls", url, "--data", dataFile};
            new Thread(() => VeldaniaServer.Program.Main(args)) {IsBackground = true}.Start();
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) break;
                }
                catch (SocketException) when (attempt < 200)
                {
                    Thread.Sleep(50);
                }
            }

            Environment.SetEnvironmentVariable("EMPLOYEEMOBILEAPP_Dev__SecureAuthServerUrl", url);
            Environment.SetEnvironmentVariable("EMPLOYEEMOBILEAPP_Dev__VeldaniaGraphQLUrl", url + "/graphql");
            return url;
        }
    }
}
