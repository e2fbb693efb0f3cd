/*
 * Sets an AppCompatTextView's text colour from a colour resource id, resolved against the view's
 * own context, and returns the view so calls can be chained.
 */
using Android.Content;
using Android.Views;
using Android.Content.Res;
using Android.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;

namespace AndroidApp.Source.App.Investments
{
    public static class Extensions
    {
        public static AppCompatTextView SetTextColor(this AppCompatTextView view, int colorId)
        {
            view.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(view.Context, colorId)));
            return view;
        }
    }
}
