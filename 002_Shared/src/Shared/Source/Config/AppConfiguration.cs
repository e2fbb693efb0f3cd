/*
 * Reads app settings from a JSON file embedded in the assembly, overlaid by prefixed environment
 * variables. The top-level "Configuration" value names a member of the Configuration enum. Each
 * instance exposes only the settings section named after that member.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Configuration;

namespace Shared.Source.Config
{
    public class AppConfiguration : IAppConfiguration
    {
        private const string SettingsResource = "Shared.Source.Config.appsettings.json";
        private const string EnvironmentPrefix = "EMPLOYEEMOBILEAPP_";

        /// <summary>
        /// Lazy, so the active configuration is parsed once per process; Enum.Parse throws if the
        /// key is missing or matches no member name.
        /// </summary>
        public static readonly Lazy<Configuration> CurrentConfiguration =
            new Lazy<Configuration>(() => (Configuration) Enum.Parse(typeof(Configuration), LoadSettings()["Configuration"]));

        private readonly IConfiguration _settings;

        public AppConfiguration()
        {
            // Each constructor call loads the settings again; AppModule registers this type as a
            // single instance.
            _settings = LoadSettings().GetSection(CurrentConfiguration.Value.ToString());
        }

        /// <summary>
        /// A missing key returns null from the configuration indexer.
        /// </summary>
        public string this[string key] => _settings[key];

        Configuration IAppConfiguration.CurrentConfiguration => CurrentConfiguration.Value;

        /// <summary>
        /// Returns the child values in section order; a missing key gives an empty array.
        /// </summary>
        public string[] GetStringArrayForKey(string key) =>
            _settings.GetSection(key).GetChildren().Select(it => it.Value).ToArray();

        // The settings file ships inside the app; environment variables (EMPLOYEEMOBILEAPP_Dev__Key) override it.
        private static IConfigurationRoot LoadSettings() =>
            new ConfigurationBuilder()
                .AddJsonStream(typeof(AppConfiguration).Assembly.GetManifestResourceStream(SettingsResource))
                .AddEnvironmentVariables(EnvironmentPrefix)
                .Build();
    }
}
