/*
 * Routes every login view-model stream to its handler on the login activity. These cover
 * navigation, the stored username, remember-me, loading state, the biometrics button and prompt,
 * the help prompt, browser links, the lock screen, update requests and alerts. Each subscription
 * observes on the current thread and is added to the activity's disposable, so all of them end
 * together when it is cleared.
 */
using AndroidApp.Source.Util;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.Login
{
    public partial class LoginActivity
    {
        private void SubscribeToViewModel()
        {
            // Navigation events are handled by the activity itself through HandleNavEvent, not
            // through a nav-bar base class.
            _viewModel.NavEvent.ObserveOnCurrentThread().SafeSubscribe(HandleNavEvent).AddToCompositeDisposable(_disposable);
            _viewModel.Username.ObserveOnCurrentThread().SafeSubscribe(SetUsernameText).AddToCompositeDisposable(_disposable);
            _viewModel.RememberMe.ObserveOnCurrentThread().SafeSubscribe(SetRememberMe).AddToCompositeDisposable(_disposable);
            _viewModel.Loading.ObserveOnCurrentThread().SafeSubscribe(SetLoadingState).AddToCompositeDisposable(_disposable);
            _viewModel.BiometricsButtonVisible.ObserveOnCurrentThread().SafeSubscribe(SetBiometricsButtonVisible).AddToCompositeDisposable(_disposable);
            _viewModel.EnableBiometricsPrompt.ObserveOnCurrentThread().SafeSubscribe(OnEnableBiometricsPrompt).AddToCompositeDisposable(_disposable);
            _viewModel.LoginHelpPrompt.ObserveOnCurrentThread().SafeSubscribe(OnLoginHelpPrompt).AddToCompositeDisposable(_disposable);
            _viewModel.OpenUrl.ObserveOnCurrentThread().SafeSubscribe(OpenBrowser).AddToCompositeDisposable(_disposable);
            _viewModel.ShowLockScreen.ObserveOnCurrentThread().SafeSubscribe(ShowLockScreen).AddToCompositeDisposable(_disposable);
            _viewModel.UpdateRequest.ObserveOnCurrentThread().SafeSubscribe(OnUpdateRequest).AddToCompositeDisposable(_disposable);
            // Alerts use the same PresentAlertDialog extension as the debug menu, called on this
            // activity.
            _viewModel.Alert.ObserveOnCurrentThread().SafeSubscribe(this.PresentAlertDialog).AddToCompositeDisposable(_disposable);
        }
    }
}
