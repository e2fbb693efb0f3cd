/*
 * Base activity that shows a view model's HTML in a WebView below a toolbar with a close icon. A
 * subclass must call ResolveViewModel with its view model type before OnCreate runs, because
 * OnCreate reads ViewModel directly. The brand stream tints the toolbar, and the navigate-back
 * event closes the screen. These subscriptions live from OnStart to OnStop, while the Autofac
 * lifetime scope opened in the constructor lives until OnDestroy.
 */
using System.Reactive.Disposables;
using Android.Views;
using Android.Webkit;
using AndroidX.AppCompat.Widget;
using Autofac;
using Shared.Source.App.HtmlDialogs;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using AndroidX.ConstraintLayout.Widget;
using Android.Views.InputMethods;
using AndroidApp.Source.Util;
using Shared.Source.App.Base;

namespace AndroidApp.Source.App
{
    public class HtmlDialogActivity : BaseSlideDownActivity
    {
        private Toolbar _toolbar;
        private WebView _webView;
        protected IHtmlDialogViewModel ViewModel;
        private readonly ILifetimeScope _scope;
        private CompositeDisposable _disposable = new CompositeDisposable();

        protected HtmlDialogActivity() : base()
        {
            // Each activity instance gets its own child scope, so disposable objects resolved from
            // it are disposed with it in OnDestroy.
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
        }

        protected void ResolveViewModel<T>() where T: IHtmlDialogViewModel
        {
            ViewModel = _scope.Resolve<T>();
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.html_dialog_activity);
            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            _toolbar.Title = ViewModel.Title;
            _toolbar.SetNavigationIcon(Resource.Drawable.close_x_icon);
            _toolbar.NavigationContentDescription = ViewModel.CloseButtonAccessibilityString;
            SetSupportActionBar(_toolbar);

            _webView = FindViewById<WebView>(Resource.Id.html_dialog_webview);
            // The base and history URLs are null, and the HTML string is loaded as UTF-8 text.
            _webView.LoadDataWithBaseURL(null, ViewModel.HtmlData, "text/html; charset=utf-8", "utf-8", null);

            ViewModel.SetUp();
            // Back and the close icon go to the view model instead of closing directly. The screen
            // closes when NavigateBackEvent fires.
            DismissAction = ViewModel.HandleDismissAction;
            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SubscribeToViewModel();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel.ViewDidShow();
        }

        private void SubscribeToViewModel()
        {
            _disposable.Add(
                ViewModel.PartnerBrand
                    .ObserveOnCurrentThread()
                    .SafeSubscribe(brand => SetBranding(_toolbar, brand))
            );
            _disposable.Add(
                ViewModel.NavigateBackEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(_ => NavigateBack())
            );
        }

        protected override void OnStop()
        {
            // Clear disposes the subscriptions but leaves the container usable, so OnStart can
            // subscribe again when the screen returns.
            _disposable.Clear();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            _scope.Dispose();
            base.OnDestroy();
        }
    }
}
