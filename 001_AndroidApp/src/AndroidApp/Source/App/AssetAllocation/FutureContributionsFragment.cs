/*
 * Declares a fragment that takes its FutureContributionsViewModel through the constructor and
 * creates a CompositeDisposable for future subscriptions. It defines no views or lifecycle
 * overrides of its own.
 */
using Android.Content;
using AndroidX.Fragment.App;
using Shared.Source.App.AssetAllocation;
using Shared.Source.Util.Extensions;
using System;
using System.Reactive.Disposables;
using Fragment = AndroidX.Fragment.App.Fragment;
using Intent = Android.Content.Intent;
using Uri = Android.Net.Uri;
using Android.App;
using Android.Net;
using AndroidApp.Source.Util;

namespace AndroidApp.Source.App.AssetAllocation
{
    public class FutureContributionsFragment : AndroidX.Fragment.App.Fragment
    {
        private readonly FutureContributionsViewModel _viewModel;

        private CompositeDisposable _disposable;

        public FutureContributionsFragment(FutureContributionsViewModel viewModel)
        {
            _disposable = new CompositeDisposable();
            _viewModel = viewModel;
        }
    }
}
