// Stand-in for Android.Views.InputMethods: the soft keyboard is only a state the device keeps (which field it is up for).
using Android.OS;
using AndroidStandIn;

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            Device.KeyboardShownFor = view;
            return view != null;
        }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var shown = Device.KeyboardShownFor != null;
            Device.KeyboardShownFor = null;
            return windowToken != null && shown;
        }
    }

    public enum ShowFlags
    {
        Implicit = 1
    }

    public enum HideSoftInputFlags
    {
        None = 0
    }

    public enum ImeAction
    {
        Done = 6
    }
}
