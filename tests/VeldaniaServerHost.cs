using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // A fresh backend stand-in (its own copy of data.json, or dataFile) on a free loopback port, with the app's settings pointed at it.
    public sealed class VeldaniaServerHost : IDisposable
    {
        private readonly WebApplication _server;

        public VeldaniaServerHost(string dataFile = null)
        {
            // Port 0 lets the OS choose a free port. The real address is read only after Start.
            var args = new[] {"--urls", "http://127.0.0.1:0"};
            _server = VeldaniaServer.Program.Create(dataFile == null ? args : args.Concat(new[] {"--data", dataFile}).ToArray());
            _server.Start();
            Url = _server.Urls.Single();

            // These settings are process-wide, which is why test parallelization is disabled for
            // the assembly.
            Environment.SetEnvironmentVariable("EMPLOYEEMOBILEAPP_Dev__SecureAuthServerUrl", Url);
            Environment.SetEnvironmentVariable("EMPLOYEEMOBILEAPP_Dev__VeldaniaGraphQLUrl", Url + "/graphql");
        }

        public string Url { get; }

        /// <summary>
        /// Blocks until the server has stopped, so hosts never overlap.
        /// </summary>
        public void Dispose() => _server.StopAsync().Wait();
    }
}
