/*
 * Sends analytics events and user properties to Firebase Analytics and reports exceptions to
 * Crashlytics. The constructor turns crash collection on and routes errors caught by the shared
 * safe-subscribe helper to TrackException.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Shared.Source.Analytics;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.Platform;

public class PlatformAnalytics : IPlatformAnalytics
{
    private readonly FirebaseAnalytics _analytics;

    public PlatformAnalytics(Context context)
    {
        _analytics = FirebaseAnalytics.GetInstance(context);
        FirebaseCrashlytics.Instance.SetCrashlyticsCollectionEnabled(true);

        Shared.Source.Util.Extensions.ObservableExtensions.OnSafeSubscribeError = TrackException;
    }

    public void FireEvent(string eventName, Dictionary<string, object> eventParameters)
    {
        var bundle = new Bundle();
        foreach (var (key, value) in eventParameters)
        {
            // Strings and ints keep their type. Anything else is stored as its ToString text, so
            // 2.5 becomes "2.5".
            switch (value)
            {
                case string parameter:
                    bundle.PutString(key, parameter);
                    break;
                case int parameter:
                    bundle.PutInt(key, parameter);
                    break;
                default:
                    bundle.PutString(key, value.ToString());
                    break;
            }
        }

        _analytics.LogEvent(eventName, bundle);
    }

    public void SetUserProperty(UserProperty.Name propertyName, string value)
    {
        switch (propertyName)
        {
            // The user id goes to both services, then the break leads on to also setting a
            // property named after UserId.
            case UserProperty.Name.UserId:
                _analytics.SetUserId(value);
                FirebaseCrashlytics.Instance.SetUserId(value);
                break;
            case UserProperty.Name.Department:
                // Department values are reported under the CostCenter property name and return
                // early.
                _analytics.SetUserProperty(UserProperty.Name.CostCenter.GetDescription(), value);
                return;
            default:
                _analytics.SetUserProperty(propertyName.GetDescription(), value);
                return;
        }
        
        _analytics.SetUserProperty(propertyName.GetDescription(), value);
    }

    private static void TrackException(Exception exception)
    {
        // Converts the .NET exception into a Java throwable, the type that Crashlytics records.
        FirebaseCrashlytics.Instance.RecordException(Java.Lang.Throwable.FromException(exception));
    }
}
