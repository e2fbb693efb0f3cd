// Stand-in for Firebase Analytics and Crashlytics: events, user properties and recorded exceptions go to the device log.
using Android.Content;
using Android.OS;
using AndroidStandIn;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();

        private FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context) => Instance;

        public void LogEvent(string name, Bundle parameters) => Device.WriteLog("I", "FirebaseAnalytics", "event " + name + " " + parameters);

        public void SetUserId(string id) => Device.WriteLog("I", "FirebaseAnalytics", "user id " + id);

        public void SetUserProperty(string name, string value) => Device.WriteLog("I", "FirebaseAnalytics", "user property " + name + "=" + value);
    }
}

namespace Firebase.Crashlytics
{
    public sealed class FirebaseCrashlytics : Java.Lang.Object
    {
        /// <summary>
        /// Starts false in this stub, so nothing is logged until collection is enabled; Crashlytics
        /// collects by default unless the app's manifest turns it off.
        /// </summary>
        private bool _collectionEnabled;

        private FirebaseCrashlytics()
        {
        }

        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();

        public void SetCrashlyticsCollectionEnabled(bool enabled) => _collectionEnabled = enabled;

        public void SetUserId(string identifier)
        {
            if (_collectionEnabled)
            {
                Device.WriteLog("I", "FirebaseCrashlytics", "user id " + identifier);
            }
        }

        public void RecordException(Java.Lang.Throwable throwable)
        {
            if (_collectionEnabled)
            {
                Device.WriteLog("W", "FirebaseCrashlytics", "non-fatal " + (throwable.InnerException ?? throwable));
            }
        }
    }
}
