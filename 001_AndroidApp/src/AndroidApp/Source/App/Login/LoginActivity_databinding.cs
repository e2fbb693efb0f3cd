/*
 * Callbacks the view-model bindings use to update this screen. Arguments that carry no information
 * are ignored, and each method changes one view or starts one action.
 */
using Android.Views;
using AndroidApp.Source.App.FullScreenError;
using AndroidApp.Source.Util;

namespace AndroidApp.Source.App.Login
{
    public partial class LoginActivity
    {
        private void OnEnableBiometricsPrompt(object _)
        {
            ShowEnableBiometricsPrompt();
        }

        private void OnLoginHelpPrompt(object _)
        {
            ShowLoginHelpDialog();
        }

        private void SetBiometricsButtonVisible(bool show)
        {
            // Uses Gone rather than Invisible, so a hidden button or spinner takes no space in the
            // layout.
            _biometricsButton.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetLoadingState(bool isLoading)
        {
            _loadingSpinner.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetUsernameText(string name)
        {
            _username.Text = name;
        }

        private void SetRememberMe(bool active)
        {
            _rememberMe.Checked = active;
        }

        private void OpenBrowser(System.Uri url)
        {
            this.LaunchChromeCustomTab(url, Resource.Color.white);
        }

        private void ShowLockScreen(object _)
        {
            // The login activity is not finished, so it stays beneath the error screen on the back
            // stack.
            StartActivity(typeof(FullScreenErrorActivity));
        }

        private void OnUpdateRequest(System.Reactive.Unit _)
        {
            StartUpdate();
        }
    }
}
