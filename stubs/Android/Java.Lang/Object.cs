// Stand-in for Java.Lang.Object and Java.Lang.Class of Mono.Android: the base of the Java-side classes.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Java.Lang.Object with no JNI peer: Handle is zero and Dispose does nothing.
    /// </summary>
    [Register("java/lang/Object")]
    public class Object : IJavaObject
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public IntPtr Handle => IntPtr.Zero;

        public Class Class => new Class(GetType());

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public sealed class Class : Object
    {
        private readonly Type _type;

        public Class(Type type)
        {
            _type = type;
        }

        public string CanonicalName => _type.FullName?.Replace('+', '.');
    }
}
