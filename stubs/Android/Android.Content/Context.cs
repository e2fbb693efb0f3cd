// Stand-in for Android.Content's Context and ContextWrapper: resources, system services, preferences and starting activities.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views.InputMethods;
using AndroidStandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        public Resources Resources => Resources.System;

        public virtual string PackageName => Device.PackageName;

        public virtual PackageManager PackageManager => new PackageManager();

        public int GetColor(int id) => ResourceTable.Color(id);

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        /// <summary>
        /// Any name but InputMethodService gives null here, while Android returns a service object
        /// for each of its system service names.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name == InputMethodService ? new InputMethodManager() : null;

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set as XmlAttributeSet, attrs);

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public virtual void StartActivity(Intent intent) => ActivityManager.StartActivity(intent);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public class ContextWrapper : Context
    {
        private readonly Context _base;

        public ContextWrapper(Context @base)
        {
            // Android keeps a null base as null and forwards each call to the base; here null
            // becomes a ContextImpl and nothing is forwarded.
            _base = @base ?? new ContextImpl();
        }

        public Context BaseContext => _base;
    }

    internal sealed class ContextImpl : Context
    {
    }
}
