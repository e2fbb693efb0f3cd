/*
 * Lets shared code ask its host for the current FragmentActivity.
 */
using AndroidX.Fragment.App;

namespace AndroidApp.Source.Platform
{
    public interface IFragmentActivityProvider
    {
        FragmentActivity GetFragmentActivity();
    }
}
