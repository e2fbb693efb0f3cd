/*
 * One asset allocation tab, listing current investments from a view model that the tab adapter
 * hands in. The list adapter is created in a loading state and is refilled whenever the view model
 * signals new asset data. Popover requests open a dialog built from the popover's HTML content.
 */
using Android.OS;
using Android.Views;
using AndroidApp.Source.CustomViews;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.Shared;
using Shared.Source.Util.Extensions;
using static AndroidApp.Source.Util.ActivityExtensions;
using AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList;
using AndroidX.Fragment.App;

namespace AndroidApp.Source.App.AssetAllocation
{
    public class CurrentInvestmentsFragment : Fragment
    {
        private RecyclerView _investmentsList;
        private InvestmentsListAdapter _listAdapter;
        private System.Reactive.Disposables.CompositeDisposable _disposable;
        private readonly CurrentInvestmentsViewModel _viewModel;
        public CurrentInvestmentsFragment(CurrentInvestmentsViewModel viewModel)
        {
            // The composite lives as long as the fragment: it is cleared in OnDestroy, not when
            // the view is destroyed.
            _disposable = new System.Reactive.Disposables.CompositeDisposable();
            _viewModel = viewModel;   
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.Fragment_CurrentInvestments, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            
            GetDynamicViews(view);
            SubscribeToViewModel();
            // Called after subscribing, so any update it triggers reaches the handlers.
            _viewModel.ViewDidShow();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _disposable.Clear();
        }
        
        private void GetDynamicViews(View view)
        {
            _investmentsList = view.FindViewById<RecyclerView>(Resource.Id.Fragment_CurrentInvestments_InvestmentsList);
            // The adapter is created in its loading state before any asset data has arrived.
            _listAdapter = new InvestmentsListAdapter(_viewModel, InvestmentsListAdapter.ListState.Loading);
            _investmentsList?.SetAdapter(_listAdapter);

            // The pinned header comes from the list adapter, so it matches the list's top
            // category.
            var header = _listAdapter.GetTopCategoryStickyHeader();
            var headerItemDecoration = new StickyHeaderItemDecoration(_investmentsList, header, 0, 0);
            _investmentsList.AddItemDecoration(headerItemDecoration);
        }

        private void SubscribeToViewModel()
        {
            _viewModel.AssetDataUpdated
                .ObserveOnCurrentThread()
                .SafeSubscribe(_ => UpdateAssetData())
                .AddToCompositeDisposable(_disposable);

            _viewModel.ShowPopover
                .ObserveOnCurrentThread()
                .SafeSubscribe(popover => Activity.ShowPopoverDialog(popover.HtmlContent))
                .AddToCompositeDisposable(_disposable);
        }

        private void UpdateAssetData()
        {
            // Reads AssetsListData at the time of the event, so the view model must have updated
            // it before signalling.
            _listAdapter.SetItems(_viewModel.AssetsListData);
        }
    }
}
