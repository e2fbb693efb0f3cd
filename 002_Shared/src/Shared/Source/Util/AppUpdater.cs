/*
 * Decides whether the running build is below the minimum supported version. ShouldUpdate asks the
 * repository for per-platform minimums and lets the platform selector pick the value for the
 * current platform. It then compares that value with the build number from the version provider.
 * When the build is too old, the comparison also fires an analytics event. AlertMessage and
 * AlertButtonTitle supply the localized text for the prompt.
 */
using System;
using System.Reactive.Linq;

using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Platform;
using Shared.Resources.Localization;

namespace Shared.Source.Util
{
    public class AppUpdater : IAppUpdater
    {
        private readonly IAnalyticsController _analytics;
        private readonly IVeldaniaRepository _repository;
        private readonly IPlatformSelector _selector;
        private readonly IVersionProvider _versionProvider;

        public static string AlertMessage => LocalizedStrings.Update_Check_Update_Available_Copy;

        public static string AlertButtonTitle => LocalizedStrings.OK;

        public AppUpdater(IVeldaniaRepository repository, IVersionProvider versionProvider, IAnalyticsController analytics, IPlatformSelector selector)
        {
            _analytics = analytics;
            _repository = repository;
            _selector = selector;
            _versionProvider = versionProvider;
        }

        public IObservable<bool> ShouldUpdate()
        {
            return _repository.GetMinimumSupportedVersion()
                .Select((versions) => _selector.Select(versions.Android, versions.IOS))
                .Select((minVersion) => CheckIfShouldUpdate(minVersion, _versionProvider));
        }

        /// <summary>
        /// A build number that can't be parsed as an int becomes 0, so any positive minimum forces
        /// an update. For example, build "1203" against minimum 1205 returns true and fires the
        /// event, while 1205 against 1205 returns false.
        /// </summary>
        private bool CheckIfShouldUpdate(long minVersion, IVersionProvider versionProvider)
        {
            string appBuildNumber = versionProvider.GetBuildNumber();
            int currentVersion;
            try
            {
                currentVersion = int.Parse(appBuildNumber);
            }
            catch
            {
                currentVersion = 0;
            }

            bool isBelowMinVersion = currentVersion < minVersion;
            if (isBelowMinVersion)
            {
                _analytics.FireEvent(AnalyticsEvent.ForceUpdateAppPrompt);
            }
            return isBelowMinVersion;
        }
    }
}
