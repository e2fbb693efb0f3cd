/*
 * Connects the confirm screen to its view model. Navigation events are subscribed first through
 * SubscribeToNavEvent, then branding, the loading spinner and error alerts, each added to
 * _disposable.
 */
using AndroidApp.Source.Util;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.RetirementOutlook
{
    public partial class RetirementOutlookConfirmActivity
    {
        private void SubscribeToViewModel()
        {
            SubscribeToNavEvent();
            _viewModel.PartnerBrand.ObserveOnCurrentThread().SafeSubscribe(UpdateBranding).AddToCompositeDisposable(_disposable);
            _viewModel.ShowLoadingIndicatorEvent.ObserveOnCurrentThread().SafeSubscribe(ShowSpinner).AddToCompositeDisposable(_disposable);
            _viewModel.Error.ObserveOnCurrentThread().SafeSubscribe(this.PresentAlertDialog).AddToCompositeDisposable(_disposable);
        }
    }
}
