// Stand-in for the phone and its user: runs the app on the Android stand-in, prints its screen and carries out commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Biometric;
using AndroidX.RecyclerView.Widget;
using AndroidStandIn;

namespace Device
{
    public class DeviceSession
    {
        public const string Commands =
            "tap ID|TEXT | type ID TEXT | done ID | item LISTID POS [ID] | slide ID VALUE | back | screen | open URL | background | foreground | biometric ok|fail|enroll | quit";

        private int _outsideIntentsShown;
        private int _crashesShown;

        // server: the backend's address (the app's settings point at 127.0.0.1:5080); dataDirectory: the phone's storage.
        public DeviceSession(string server = null, string dataDirectory = null)
        {
            if (server != null)
            {
                Environment.SetEnvironmentVariable("EMPLOYEEMOBILEAPP_Dev__SecureAuthServerUrl", server);
                Environment.SetEnvironmentVariable("EMPLOYEEMOBILEAPP_Dev__VeldaniaGraphQLUrl", server + "/graphql");
            }
            if (dataDirectory != null)
            {
                AndroidStandIn.Device.DataDirectory = dataDirectory;
            }
        }

        public string Start()
        {
            AndroidStandIn.Device.Start(typeof(AndroidApp.Source.EmployeeMobileApp).Assembly);
            AndroidStandIn.Device.WaitForIdle();
            return Screen();
        }

        public void Stop() => AndroidStandIn.Device.Stop();

        public string Execute(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words[0])
                {
                    case "tap":
                        AndroidStandIn.Device.Tap(Find(string.Join(' ', words.Skip(1))));
                        break;
                    case "type":
                        AndroidStandIn.Device.Type((TextView) Find(words[1]), words.Length > 2 ? words[2] : "");
                        break;
                    case "done":
                        AndroidStandIn.Device.PressKeyboardAction((TextView) Find(words[1]));
                        break;
                    case "item":
                        var inner = words[2].Split(' ');
                        var item = ((ViewGroup) Find(words[1])).GetChildAt(int.Parse(inner[0])) ?? throw new ArgumentException($"no item {inner[0]} in '{words[1]}'");
                        AndroidStandIn.Device.Tap(inner.Length > 1 ? Find(inner[1], item) : item);
                        break;
                    case "slide":
                        AndroidStandIn.Device.Slide((SeekBar) Find(words[1]), int.Parse(words[2]));
                        break;
                    case "back":
                        AndroidStandIn.Device.PressBack();
                        break;
                    case "open":
                        AndroidStandIn.Device.OpenUrl(words[1]);
                        break;
                    case "background":
                        AndroidStandIn.Device.Background();
                        break;
                    case "foreground":
                        AndroidStandIn.Device.Foreground();
                        break;
                    case "biometric" when words[1] == "enroll":
                        AndroidStandIn.Device.FingerprintEnrolled = true;
                        break;
                    case "biometric":
                        AndroidStandIn.Device.AnswerBiometricPrompt(words[1] == "ok", BiometricPrompt.ErrorLockout);
                        break;
                    case "screen":
                        break;
                    default:
                        return "commands: " + Commands;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is InvalidCastException || e is ArgumentException)
            {
                return $"cannot do '{line}': {e.Message}";
            }
            AndroidStandIn.Device.WaitForIdle();
            return Screen();
        }

        // The current activity, then each visible view with its id name, type and text (list items as LIST[pos]), then dialogs.
        public string Screen()
        {
            return AndroidStandIn.Device.RunOnUiThread(() =>
            {
                var screen = new StringBuilder();
                var activity = AndroidStandIn.Device.CurrentActivity;
                screen.AppendLine($"== {activity?.GetType().Name ?? "(no activity)"} ==");
                if (activity != null)
                {
                    AppendViews(screen, activity.Window.DecorView);
                }
                foreach (var dialog in AndroidStandIn.Device.Dialogs)
                {
                    screen.AppendLine("-- dialog --");
                    AppendViews(screen, dialog.Window.DecorView);
                }
                var prompt = AndroidStandIn.Device.PendingBiometricPrompt;
                if (prompt != null)
                {
                    screen.AppendLine($"-- biometric prompt: {prompt.Info?.Title} (answer: biometric ok|fail) --");
                }
                foreach (var intent in AndroidStandIn.Device.OutsideIntents.Skip(_outsideIntentsShown))
                {
                    screen.AppendLine($"-- sent outside the app: {intent.Action} {intent.Data} --");
                }
                _outsideIntentsShown = AndroidStandIn.Device.OutsideIntents.Count;
                foreach (var crash in AndroidStandIn.Device.UncaughtExceptions.Skip(_crashesShown))
                {
                    screen.AppendLine($"!! the app crashed: {crash.GetType().Name}: {crash.Message}");
                }
                _crashesShown = AndroidStandIn.Device.UncaughtExceptions.Count;
                return screen.ToString().TrimEnd();
            });
        }

        // A visible view by its id name (or, for a view without an id such as a tab, its text), in the top dialog first,
        // else in the current activity (or within a list item).
        public View Find(string idName, View root = null)
        {
            var roots = root != null
                ? new[] {root}
                : AndroidStandIn.Device.Dialogs.Reverse().Select(d => d.Window.DecorView)
                    .Append(AndroidStandIn.Device.CurrentActivity?.Window.DecorView);
            var visible = roots.Where(r => r != null).SelectMany(AndroidStandIn.Device.VisibleViews).ToList();
            return visible.FirstOrDefault(v => v.Id != -1 && AndroidStandIn.Device.IdName(v.Id) == idName)
                   ?? visible.FirstOrDefault(v => v.Id == -1 && AndroidStandIn.Device.TextOf(v) == idName)
                   ?? throw new ArgumentException($"no visible view '{idName}'");
        }

        private static void AppendViews(StringBuilder screen, View root)
        {
            foreach (var view in AndroidStandIn.Device.VisibleViews(root))
            {
                var id = view.Id != -1 ? AndroidStandIn.Device.IdName(view.Id) : null;
                var text = AndroidStandIn.Device.TextOf(view);
                var tappable = view.Clickable || view is EditText || view is RecyclerView || view is ListView;
                if (string.IsNullOrEmpty(text) && (id == null || !tappable))
                {
                    continue;
                }
                screen.AppendLine($"  {ItemPrefix(view)}{id ?? "-"} ({view.GetType().Name}){(string.IsNullOrEmpty(text) ? "" : ": " + text)}");
            }
        }

        // "LIST[pos] " for a view inside a list item, nested lists outermost first.
        private static string ItemPrefix(View view)
        {
            var prefix = "";
            for (var child = view; child.Parent is ViewGroup parent; child = parent)
            {
                if (parent is RecyclerView || parent is ListView)
                {
                    var listId = parent.Id != -1 ? AndroidStandIn.Device.IdName(parent.Id) : "list";
                    prefix = $"{listId}[{IndexOf(parent, child)}] " + prefix;
                }
            }
            return prefix;
        }

        private static int IndexOf(ViewGroup parent, View child)
        {
            for (var i = 0; i < parent.ChildCount; i++)
            {
                if (parent.GetChildAt(i) == child) return i;
            }
            return -1;
        }
    }
}
