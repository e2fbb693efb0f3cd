/*
 * Connects the fund details screen to its view model. Each of the thirteen view-model streams is
 * observed with ObserveOnCurrentThread and subscribed to one handler of the activity. Every
 * resulting subscription is added to _disposable, so disposing that composite stops them all
 * together. Calling SubscribeToViewModel again without clearing _disposable would add a second
 * subscription to every stream.
 */
using AndroidApp.Source.Util;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.AssetAllocation
{
    public partial class FundDetailsActivity
    {
        private void SubscribeToViewModel()
        {
            _viewModel.NavEvent.ObserveOnCurrentThread().SafeSubscribe(HandleNavEvent).AddToCompositeDisposable(_disposable);
            _viewModel.PartnerBrand.ObserveOnCurrentThread().SafeSubscribe(ApplyBranding).AddToCompositeDisposable(_disposable);
            _viewModel.Ticker.ObserveOnCurrentThread().SafeSubscribe(SetTicker).AddToCompositeDisposable(_disposable);
            _viewModel.FundNameData.ObserveOnCurrentThread().SafeSubscribe(SetFundName).AddToCompositeDisposable(_disposable);
            _viewModel.OwnershipData.ObserveOnCurrentThread().SafeSubscribe(SetupOwnershipViews).AddToCompositeDisposable(_disposable);
            _viewModel.CategoriesData.ObserveOnCurrentThread().SafeSubscribe(SetCategoriesRow).AddToCompositeDisposable(_disposable);
            _viewModel.DataUpdated.ObserveOnCurrentThread().SafeSubscribe(OnDetailsUpdated).AddToCompositeDisposable(_disposable);
            _viewModel.Loading.ObserveOnCurrentThread().SafeSubscribe(ShowLoading).AddToCompositeDisposable(_disposable);
            _viewModel.Error.ObserveOnCurrentThread().SafeSubscribe(ShowError).AddToCompositeDisposable(_disposable);
            _viewModel.NavigateToUrl.ObserveOnCurrentThread().SafeSubscribe(OpenUrl).AddToCompositeDisposable(_disposable);
            _viewModel.ShowMutualDisclaimerHtmlView.ObserveOnCurrentThread().SafeSubscribe(NavigateToDisclaimerActivity).AddToCompositeDisposable(_disposable);
            // Both popover streams share the one ShowPopoverDialog handler, so they differ only in
            // the values they carry.
            _viewModel.ShowMorningStarPopover.ObserveOnCurrentThread().SafeSubscribe(this.ShowPopoverDialog).AddToCompositeDisposable(_disposable);
            _viewModel.ShowExpenseRatioPopover.ObserveOnCurrentThread().SafeSubscribe(this.ShowPopoverDialog).AddToCompositeDisposable(_disposable);
        }
    }
}
