using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Shared.Source.Analytics;
using Shared.Source.Biometrics;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Platform;
using Shared.Source.Util;

namespace Tests
{
    // Test doubles for the platform interfaces that the Android app registers.
    public class FakeSettingsStore : ISettingsStore, ISecureStore
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool GetBool(string key) => _values.TryGetValue(key, out var value) && (bool) value;
        public void SetBool(string key, bool value) => _values[key] = value;
        public int GetInt(string key, int defaultVal = 0) => _values.TryGetValue(key, out var value) ? (int) value : defaultVal;
        public void SetInt(string key, int value) => _values[key] = value;
        public string GetString(string key) => _values.TryGetValue(key, out var value) ? (string) value : null;
        public void SetString(string key, string value) => _values[key] = value;
        public void SetStringWithBiometricsLock(string key, string value) => _values[key] = value;
        public void RemoveString(string key) => _values.Remove(key);
    }

    public class FakeBiometricsController : IBiometricsController
    {
        public BiometricsFlags BiometricsFlags => BiometricsFlags.None;
        public IObservable<BiometricsFlags> BiometricsStateObservable => Observable.Return(BiometricsFlags.None);
        public bool HasSavedSecureData { set { } }
        public Task SetUpBiometrics(string promptTitle, string promptMessage) => Task.CompletedTask;
        public Task<string> AuthenticateWithBiometrics(string promptMessage) => Task.FromResult<string>(null);
        public void DisableBiometrics() { }
        public bool ValidateBiometricsState() => true;
    }

    public class FakePlatform : IVersionProvider, ILogger, IPlatformSelector, IPlatformAnalytics, IBrandingHelper, IBrand
    {
        public string GetAppVersion() => "1.0";
        public string GetBuildNumber() => "1";
        public void Error(string tag, string message) { }
        public void Debug(string tag, string message) { }
        public T Select<T>(T android, T ios) => android;
        public void FireEvent(string eventName, Dictionary<string, object> eventParameters) { }
        public void SetUserProperty(UserProperty.Name propertyName, string value) { }
        public IBrand MapBrand(DashboardModel.BrandIdentifier brandIdentifier) => this;
        public IBrand Default => this;
        public int ColorResource => 0;
        public int ColorResourceDark => 0;
        public int ImageResource => 0;
        public int TextColor { get; set; }
        public string AccessibilityBrandName => "";
    }
}
