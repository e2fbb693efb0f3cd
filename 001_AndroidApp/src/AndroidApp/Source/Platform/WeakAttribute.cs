using System;

namespace AndroidApp.Source.Platform
{
    // Marks a field that holds its object weakly on iOS; it has no effect on Android.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class WeakAttribute : Attribute
    {
    }
}
