/*
 * Builds the app's Autofac container when the Android process starts and publishes it through the
 * static Container property so other code can resolve services. Platform services such as
 * preferences, biometrics, crypto, analytics and secure storage are registered directly, and
 * feature modules add the rest. The container is built, and then the user access controller is
 * resolved from it. That controller is told when the whole app moves to the foreground or
 * background, and each logout event it raises sends the user back to a fresh login screen.
 */
using System;
using Android.App;
using Android.Content;
using System.Reactive.Concurrency;
using Autofac;
using Java.Lang;
using Android.Preferences;
using Xamarin.Essentials;
using AndroidApp.Source.Crypto;
using AndroidApp.Source.Platform;
using AndroidX.Biometric;
using AndroidApp.Source.App.Login;
using Shared.Source.Biometrics;
using Shared.Source.DI;
using Shared.Source.Platform;
using Shared.Source.Session;
using Shared.Source.Util;
using AndroidX.Lifecycle;
using Android.Runtime;
using Shared.Source.Util.Extensions;
using AndroidApp.Source.Util;
using Shared.Source.Analytics;
using Firebase.Crashlytics;

namespace AndroidApp.Source
{
    [Application]
    public class EmployeeMobileApp : Application, ILifecycleObserver
    {
        /// <summary>
        /// Resolved once in OnCreate after the container is built; the lifecycle handlers and the
        /// logout subscription all use this one instance.
        /// </summary>
        IUserAccessController _userAccessController;

        /// <summary>
        /// Null until OnCreate has built the container; the setter is private, so only this class
        /// assigns it.
        /// </summary>
        public static IContainer Container { get; private set; }

        /// <summary>
        /// Constructor the Xamarin runtime calls to wrap the Java-side application object.
        /// </summary>
        protected EmployeeMobileApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // Observing the process lifecycle makes OnStart and OnStop fire when the app as a
            // whole enters or leaves the foreground, not once per activity.
            ProcessLifecycleOwner.Get()
                .Lifecycle.AddObserver(this);

            var containerBuilder = new ContainerBuilder();
            containerBuilder.RegisterInstance(this)
                .As<Context>();
            containerBuilder.RegisterType<Logger>()
                .As<ILogger>()
                .SingleInstance();

            var store = PreferenceManager.GetDefaultSharedPreferences(this);
            containerBuilder.RegisterInstance(store)
                .As<ISharedPreferences>();

            containerBuilder.RegisterType<AndroidSettingsStore>()
                .As<ISettingsStore>()
                .SingleInstance();

            // The factory runs on first resolve, and SingleInstance keeps that one manager for
            // later requests.
            containerBuilder.Register(c => BiometricManager.From(this))
                .As<BiometricManager>()
                .SingleInstance();

            var crypto = new CryptoHelper();
            containerBuilder.RegisterInstance(crypto)
                .AsSelf();

            // One registration serves both the concrete type and the interface, so both resolve to
            // the same shared object.
            containerBuilder.RegisterType<AndroidBiometricsController>()
                .AsSelf()
                .As<IBiometricsController>()
                .SingleInstance();

            containerBuilder.RegisterType<PlatformSelector>()
                .As<IPlatformSelector>()
                .SingleInstance();

            var analytics = new PlatformAnalytics(this);
            containerBuilder.RegisterInstance(analytics)
                .As<IPlatformAnalytics>();

            containerBuilder.RegisterType<AndroidSecureStore>()
                .As<ISecureStore>()
                .SingleInstance();

            containerBuilder.RegisterModule(new AppModule());
            containerBuilder.RegisterModule(new LoginModule());
            containerBuilder.RegisterModule(new DashboardModule());
            containerBuilder.RegisterModule(new OutlookModule());
            containerBuilder.RegisterType<BrandingHelper>()
                .As<IBrandingHelper>()
                .SingleInstance();
            containerBuilder.RegisterType<VersionProvider>()
                .As<IVersionProvider>()
                .SingleInstance();

            // Every registration must come before Build, and Resolve on the next line needs the
            // built container.
            Container = containerBuilder.Build();
            _userAccessController = Container.Resolve<IUserAccessController>();

            _userAccessController.UserHasBeenLoggedOutEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(_ => NavigateToLogin());
        }

        void NavigateToLogin()
        {
            // NewTask is needed because the activity is started from the application context;
            // ClearTask removes the existing activities, so Back cannot return to signed-in
            // screens.
            var intent = new Intent(this, typeof(LoginActivity));
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            // After a logout, the login screen is opened without offering biometric sign-in.
            intent.PutExtra("showBiometrics", false);
            StartActivity(intent);
        }

        /// <summary>
        /// Export makes this method visible on the Java side, where the lifecycle event annotation
        /// is read.
        /// </summary>
        [Lifecycle.Event.OnStop]
        [Java.Interop.Export]
        public void OnAppBackgrounded()
        {
            _userAccessController.AppDidBackground();
        }

        [Lifecycle.Event.OnStart]
        [Java.Interop.Export]
        public void OnAppForegrounded()
        {
            _userAccessController.AppDidForeground();
        }
    }
}
