// Stand-in for Java.Lang's String, ICharSequence, Runnable, Throwable/Exception and Math of Mono.Android.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Plain .NET versions of core Java.Lang types and exceptions, with no Java object behind any
    /// of them.
    /// </summary>
    public interface ICharSequence : IJavaObject
    {
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value ?? "";
        }

        public override string ToString() => _value;
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action _action;

        public Runnable(Action handler)
        {
            _action = handler;
        }

        public virtual void Run()
        {
            _action?.Invoke();
        }
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, System.Exception cause) : base(message, cause)
        {
        }

        /// <summary>
        /// Always IntPtr.Zero in this stub, unlike Mono.Android, where Handle is the exception's
        /// JNI reference.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e.Message, e);

        public void Dispose()
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public static class Math
    {
        public static int Max(int a, int b) => System.Math.Max(a, b);
    }
}

namespace Java.Lang
{
    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }
}
