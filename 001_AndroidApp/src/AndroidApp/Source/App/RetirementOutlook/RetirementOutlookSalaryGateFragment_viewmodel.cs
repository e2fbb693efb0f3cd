/*
 * Connects the salary gate fragment to its view model. Branding goes to the toolbar, and loading
 * toggles the spinner and its backdrop together. The salary card is shown or hidden, highlights go
 * to HighlightCard, and errors go to the host activity's alert dialog. Every subscription is added
 * to _disposable.
 */
using Android.Views;
using AndroidApp.Source.Util;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.RetirementOutlook
{
    public partial class RetirementOutlookSalaryGateFragment
    {
        private void SubscribeToViewModel()
        {
            _viewModel.PartnerBrand.ObserveOnCurrentThread().SafeSubscribe(brand => SetBranding(_toolbar, brand)).AddToCompositeDisposable(_disposable);
            _viewModel.ShowLoadingIndicatorEvent.ObserveOnCurrentThread().SafeSubscribe(isLoading =>
            {
                // Gone rather than Invisible, so the hidden spinner and backdrop take up no layout
                // space.
                _loadingSpinner.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                _loadingBackground.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
            }).AddToCompositeDisposable(_disposable);
            _viewModel.ShowSalaryEntryEvent.ObserveOnCurrentThread()
                .SafeSubscribe(show => _cardView.Visibility = show ? ViewStates.Visible : ViewStates.Gone).AddToCompositeDisposable(_disposable);
            _viewModel.TriggerHighlightEvent.ObserveOnCurrentThread().SafeSubscribe(HighlightCard).AddToCompositeDisposable(_disposable);
            _viewModel.Error.ObserveOnCurrentThread().SafeSubscribe(Activity.PresentAlertDialog).AddToCompositeDisposable(_disposable);
        }
    }
}
