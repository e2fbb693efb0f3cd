/*
 * Connects the profile screen to its view model. Each stream is observed with
 * ObserveOnCurrentThread and subscribed to a handler of the activity. Every subscription is added
 * to _disposable so they all end together. Errors go to the activity's alert dialog extension, and
 * one subscription depends on a development feature flag.
 */
using AndroidApp.Source.Util;
using Shared.Source.Util.DevelopmentFeatureFlags;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.Profile
{
    public partial class ProfileActivity
    {
        private void SubscribeToViewModel()
        {
            _viewModel.EmployeeSubject.ObserveOnCurrentThread().SafeSubscribe(OnPlanUpdated).AddToCompositeDisposable(_disposable);
            _viewModel.PartnerBrand.ObserveOnCurrentThread().SafeSubscribe(OnBrandUpdated).AddToCompositeDisposable(_disposable);
            _viewModel.BiometricsButtonVisible.ObserveOnCurrentThread().SafeSubscribe(ShowBiometrics).AddToCompositeDisposable(_disposable);
            _viewModel.BiometricsValue.ObserveOnCurrentThread().SafeSubscribe(SetBiometricsEnabled).AddToCompositeDisposable(_disposable);
            _viewModel.PoweredByReadySaveLogoVisible.ObserveOnCurrentThread().SafeSubscribe(UpdateLogoForLanguage).AddToCompositeDisposable(_disposable);
            _viewModel.CardDataUpdated.ObserveOnCurrentThread().SafeSubscribe(OnDataUpdated).AddToCompositeDisposable(_disposable);
            // The flag is read once, when this runs. Turning PlanPicker on later adds no
            // ScrollToPlan subscription until SubscribeToViewModel runs again.
            if (DevelopmentFeatureFlags.IsEnabled(FeatureFlag.PlanPicker))
            {
                _viewModel.CurrentSelectedPlanIndex.ObserveOnCurrentThread().SafeSubscribe(ScrollToPlan).AddToCompositeDisposable(_disposable);
            }
            _viewModel.NavToDashboard.ObserveOnCurrentThread().SafeSubscribe(OnLoggedOut).AddToCompositeDisposable(_disposable);
            _viewModel.NavBack.ObserveOnCurrentThread().SafeSubscribe(OnDismissRequested).AddToCompositeDisposable(_disposable);
            _viewModel.NavigateToDebugMenuEvent.ObserveOnCurrentThread().SafeSubscribe(NavigateToDebugMenu).AddToCompositeDisposable(_disposable);
            _viewModel.Error.ObserveOnCurrentThread().SafeSubscribe(this.PresentAlertDialog).AddToCompositeDisposable(_disposable);
        }
    }
}
