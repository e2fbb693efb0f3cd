// Stand-in host side of the Android device: what a console "device" program uses to run the app, drive it and read its screen.
using System;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Biometric;
using AndroidX.ViewPager.Widget;

namespace AndroidStandIn
{
    public static class Device
    {
        private static readonly object Lock = new object();
        private static readonly List<Exception> Uncaught = new List<Exception>();
        private static readonly List<Intent> Outside = new List<Intent>();
        private const string BiometricsFile = "biometrics.json";
        private static string _packageName;
        private static int _httpRequestsInFlight;
        private static long _lastHttpStopTicks;

        static Device()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpRequestCounter());
        }

        // Where shared preferences and keystore keys are kept; keep it to keep them across device restarts.
        public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "android-standin-device");

        // The app's Resources folder (layout/, values/); by default Resources/ next to the running program.
        public static string ResourceDirectory { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // Whether a fingerprint is enrolled on the phone, kept in its storage (BiometricManager.CanAuthenticate answers from it).
        public static bool FingerprintEnrolled
        {
            get => (bool?)Storage.Load(BiometricsFile)["enrolled"] ?? false;
            set => Storage.Save(BiometricsFile, new System.Text.Json.Nodes.JsonObject { ["enrolled"] = value });
        }

        public static Assembly AppAssembly { get; private set; }

        public static Application Application { get; internal set; }

        public static string PackageName => _packageName ??= ResourceTable.ManifestAttribute("package") ?? AppAssembly?.GetName().Name?.ToLowerInvariant() ?? "app";

        public static Activity CurrentActivity => RunOnUiThread(() => ActivityManager.Top);

        // The dialogs and sheets shown over the current activity, oldest first.
        public static IReadOnlyList<Dialog> Dialogs => RunOnUiThread(() => Dialog.Showing.Where(d => d.OwnerActivity == null || d.OwnerActivity == ActivityManager.Top).ToList());

        public static BiometricPrompt PendingBiometricPrompt { get; internal set; }

        // The text field the soft keyboard is up for (shown by InputMethodManager or by typing), or null.
        public static View KeyboardShownFor { get; internal set; }

        // Intents the app sent outside (browser, store, dialer), oldest first.
        public static IReadOnlyList<Intent> OutsideIntents
        {
            get
            {
                lock (Lock)
                {
                    return Outside.ToList();
                }
            }
        }

        // Exceptions that escaped a UI-thread callback (on a phone, the app would crash).
        public static IReadOnlyList<Exception> UncaughtExceptions
        {
            get
            {
                lock (Lock)
                {
                    return Uncaught.ToList();
                }
            }
        }

        // Constructs the app's [Application], calls OnCreate and starts its MainLauncher activity.
        public static void Start(Assembly app)
        {
            AppAssembly = app;
            RunOnUiThread(() =>
            {
                var appType = app.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null) ?? typeof(Application);
                Application = (Application)CreateInstance(appType);
                Application.OnCreate();
                var launcher = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (launcher != null)
                {
                    var intent = new Intent(Application, launcher);
                    intent.SetAction(Intent.ActionMain);
                    intent.AddFlags(ActivityFlags.NewTask);
                    Application.StartActivity(intent);
                }
            });
        }

        // The app's process ends, as when the phone kills it: its activities are destroyed and what it held in memory is dropped;
        // its files (preferences, keys) stay for the next Start.
        public static void Stop()
        {
            RunOnUiThread(() =>
            {
                ActivityManager.KillProcess();
                Dialog.Showing.Clear();
                AndroidX.Lifecycle.ProcessLifecycleOwner.Get().Lifecycle.RemoveObservers();
                Android.Content.SharedPreferences.Forget();
                PendingBiometricPrompt = null;
                KeyboardShownFor = null;
                Application = null;
            });
        }

        // Runs an action on the UI thread and waits for it; what it throws is thrown here.
        public static void RunOnUiThread(Action action)
        {
            RunOnUiThread(() =>
            {
                action();
                return 0;
            });
        }

        public static T RunOnUiThread<T>(Func<T> func)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                return func();
            }
            var result = default(T);
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Looper.MainLooper.Post(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(error);
            }
            return result;
        }

        // Waits until no HTTP request is in flight and, for quietMs since the last one ended, the UI thread has had nothing to do
        // and no work has been queued for the thread pool (where a reply's handling runs); false on timeout.
        public static bool WaitForIdle(int quietMs = 150, int timeoutMs = 10000)
        {
            var deadline = Environment.TickCount64 + timeoutMs;
            var lastBusy = Environment.TickCount64;
            while (Volatile.Read(ref _httpRequestsInFlight) > 0 || Environment.TickCount64 - Interlocked.Read(ref _lastHttpStopTicks) < quietMs
                   || Environment.TickCount64 - lastBusy < quietMs || !Looper.MainLooper.IsIdle(quietMs))
            {
                if (Environment.TickCount64 > deadline)
                {
                    return false;
                }
                Thread.Sleep(10);
                if (ThreadPool.PendingWorkItemCount > 0)
                {
                    lastBusy = Environment.TickCount64;
                }
            }
            return true;
        }

        // A VIEW intent with a URI from outside the app, as a tapped link would send (deep link).
        public static void OpenUrl(string url)
        {
            RunOnUiThread(() =>
            {
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                intent.AddFlags(ActivityFlags.NewTask);
                (Application ?? Application.Context).StartActivity(intent);
            });
        }

        public static void Background() => RunOnUiThread(ActivityManager.Background);

        public static void Foreground() => RunOnUiThread(ActivityManager.Foreground);

        // The back key: with the keyboard up in the front window, the field's OnKeyPreIme sees it and the keyboard closes;
        // else it cancels the top dialog, else it goes to the current activity; over another app, it returns to the app.
        public static void PressBack()
        {
            RunOnUiThread(() =>
            {
                if (ActivityManager.OutsideAppShowing)
                {
                    ActivityManager.Foreground();
                    return;
                }
                var window = Dialogs.LastOrDefault()?.Window ?? ActivityManager.Top?.Window;
                if (KeyboardShownFor is TextView field && field.RootView == window?.DecorView)
                {
                    KeyboardShownFor = null;
                    field.OnKeyPreIme(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
                    field.OnKeyPreIme(Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back));
                    return;
                }
                var dialog = Dialogs.LastOrDefault();
                if (dialog != null)
                {
                    dialog.Cancel();
                    return;
                }
                ActivityManager.Top?.OnBackPressed();
            });
        }

        // A finger tap on a view: a down and an up event dispatched from the root along the view's parents.
        public static void Tap(View view)
        {
            RunOnUiThread(() =>
            {
                // A tap on a toolbar lands on its navigation (close or back) button.
                view = (view as AndroidX.AppCompat.Widget.Toolbar)?.NavigationButton ?? view;
                var path = new List<View>();
                for (var v = view; v != null; v = v.Parent as View)
                {
                    path.Insert(0, v);
                }
                foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
                {
                    path[0].DispatchTouchEvent(new MotionEvent(action, path));
                }
            });
        }

        // Typing into a text field: it takes the focus, the keyboard comes up, and its text is replaced with the cursor at the end.
        public static void Type(TextView view, string text)
        {
            RunOnUiThread(() =>
            {
                view.RequestFocus();
                KeyboardShownFor = view;
                view.Text = text;
                (view as EditText)?.SetSelection(view.Length());
            });
        }

        // The keyboard's action key (done) pressed while typing in a text field.
        public static void PressKeyboardAction(TextView view) => RunOnUiThread(() => view.OnEditorAction(Android.Views.InputMethods.ImeAction.Done));

        // A user dragging a seek bar to a value.
        public static void Slide(SeekBar seekBar, int progress) => RunOnUiThread(() => seekBar.SlideTo(progress));

        // Answers the pending biometric prompt: a recognised finger, or an error such as BiometricPrompt.ErrorUserCanceled.
        public static void AnswerBiometricPrompt(bool succeed, int errorCode = BiometricPrompt.ErrorUserCanceled)
        {
            RunOnUiThread(() =>
            {
                var prompt = PendingBiometricPrompt;
                PendingBiometricPrompt = null;
                prompt?.Answer(succeed, errorCode);
            });
        }

        // The name of a view id in the app's Resource.Id (or android:id), or null.
        public static string IdName(int id) => ResourceTable.Name("Id", id);

        // The views a user sees under root, depth first: visible ones, and of a ViewPager only its current page.
        public static IEnumerable<View> VisibleViews(View root)
        {
            return RunOnUiThread(() =>
            {
                var result = new List<View>();
                CollectVisible(root, result);
                return result;
            });
        }

        // The text a view shows: a text view's text, a web view's page text, a check box's state.
        public static string TextOf(View view)
        {
            return RunOnUiThread(() => view switch
            {
                CompoundButton b => (b.Checked ? "[on] " : "[off] ") + b.Text,
                TextView t => t.Text,
                AndroidX.AppCompat.Widget.Toolbar t => t.Title,
                Google.Android.Material.AppBar.CollapsingToolbarLayout c => c.Title,
                Android.Webkit.WebView w => w.PageText,
                _ => null
            });
        }

        internal static void ReportUncaught(Exception e)
        {
            lock (Lock)
            {
                Uncaught.Add(e);
            }
            WriteLog("E", "AndroidRuntime", "FATAL EXCEPTION: " + e);
        }

        internal static void RecordOutside(Intent intent)
        {
            lock (Lock)
            {
                Outside.Add(intent);
            }
            var what = intent.Data?.Scheme switch
            {
                "tel" => "opened dialer",
                "market" => "opened store",
                _ => "opened browser"
            };
            WriteLog("I", "ActivityManager", what + ": " + intent.Data);
        }

        // The phone's log (logcat) goes to standard error, apart from the screen.
        internal static void WriteLog(string level, string tag, string message) => Console.Error.WriteLine(level + "/" + tag + ": " + message);

        // An app class made as Android makes it: by its default constructor, else its (IntPtr, JniHandleOwnership) one.
        internal static object CreateInstance(Type type)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var ctor = type.GetConstructor(flags, null, System.Type.EmptyTypes, null);
            return Invoke(() => ctor != null ? ctor.Invoke(null) : Activator.CreateInstance(type, flags, null, new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null));
        }

        // Runs a reflective call, throwing what the called code threw.
        internal static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException);
                throw;
            }
        }

        // Counts the app's HttpClient requests between their start and stop diagnostic events.
        private sealed class HttpRequestCounter : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut"));
                }
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                {
                    Interlocked.Increment(ref _httpRequestsInFlight);
                }
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Exchange(ref _lastHttpStopTicks, Environment.TickCount64);
                    Interlocked.Decrement(ref _httpRequestsInFlight);
                }
            }

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }

        private static void CollectVisible(View view, List<View> result)
        {
            if (view == null || view.Visibility != ViewStates.Visible || Google.Android.Material.BottomSheet.BottomSheetBehavior.IsOffScreen(view))
            {
                return;
            }
            result.Add(view);
            if (!(view is ViewGroup group))
            {
                return;
            }
            if (view is ViewPager pager)
            {
                CollectVisible(pager.CurrentPageView, result);
                return;
            }
            var topFragmentView = -1;
            for (var i = 0; i < group.ChildCount; i++)
            {
                topFragmentView = group.GetChildAt(i).IsFragmentView ? i : topFragmentView;
            }
            for (var i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                if (!child.IsFragmentView || i == topFragmentView)
                {
                    CollectVisible(child, result);
                }
            }
        }
    }
}
