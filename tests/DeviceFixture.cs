using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Device;
using Shared.Source.Util.DevelopmentFeatureFlags;

namespace Tests
{
    // A fresh backend stand-in and a phone (the device stand-in) running the app against it, with its own storage.
    public abstract class DeviceFixture : IDisposable
    {
        /// <summary>
        /// Each test gets its own directory, so stored settings never carry over between tests.
        /// Restart reuses it to keep storage across a restart.
        /// </summary>
        protected readonly string DataDirectory = Path.Combine(Path.GetTempPath(), "device-test-" + Guid.NewGuid());
        /// <summary>
        /// Every backend started is kept here, including those added by RestartWithServerData, so
        /// Dispose shuts all of them down.
        /// </summary>
        private readonly List<VeldaniaServerHost> _servers = new List<VeldaniaServerHost> {new VeldaniaServerHost()};
        private readonly TextWriter _standardError = Console.Error;
        protected readonly StringWriter Log = new StringWriter(); // the phone's log, analytics events among it
        protected DeviceSession Phone;
        protected string Screen;

        protected DeviceFixture()
        {
            // The error stream is redirected before the phone starts, so startup output is
            // captured in Log as well. Dispose puts the original writer back.
            Console.SetError(Log);
            DevelopmentFeatureFlags.Reset(); // the debug menu's flags live in memory, as in the app's process
            Phone = new DeviceSession(_servers[0].Url, DataDirectory);
            Screen = Phone.Start();
        }

        // The phone switched off and on again, keeping its storage; server: another backend to point the app at.
        protected void Restart(string server = null)
        {
            Phone.Stop();
            // The same DataDirectory is passed, so the app's stored state survives the restart.
            Phone = new DeviceSession(server, DataDirectory);
            Screen = Phone.Start();
        }

        // The phone restarted against a fresh backend serving data.json with change made to it.
        protected void RestartWithServerData(Action<JsonNode> change)
        {
            // change edits the parsed tree in place. The result goes to its own temp file, so
            // data.json on disk is never modified.
            var data = JsonNode.Parse(File.ReadAllText("data.json"));
            change(data);
            var dataFile = Path.Combine(Path.GetTempPath(), "server-data-" + Guid.NewGuid() + ".json");
            File.WriteAllText(dataFile, data.ToJsonString());
            _servers.Add(new VeldaniaServerHost(dataFile));
            Restart(_servers.Last().Url);
        }

        protected string Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                var before = Screen;
                Screen = Phone.Execute(command);
                // A command the current screen cannot perform stops the test at once. The error
                // includes the screen it was tried on, and later commands never run.
                if (Screen.StartsWith("cannot do"))
                {
                    throw new InvalidOperationException(Screen + " on this screen:\n" + before);
                }
            }
            return Screen;
        }

        protected void LogIn(string user = "jane", string password = "retire123") =>
            Do($"type username {user}", $"type password {password}", "tap loginButton");

        public void Dispose()
        {
            // Only the current session is stopped here; earlier ones were already stopped by
            // Restart.
            Phone.Stop();
            _servers.ForEach(server => server.Dispose());
            Console.SetError(_standardError);
        }
    }
}
