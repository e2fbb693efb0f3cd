/*
 * Shows a portrait debug menu as a plain text list built from a view model resolved out of the
 * activity's own Autofac lifetime scope, and passes the position of a tapped row back to that view
 * model. The scope is opened in the constructor and disposed in OnDestroy, so the view model lives
 * exactly as long as the activity. A close button finishes the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Autofac;
using Shared.Source.App.DebugMenu;

namespace AndroidApp.Source.App.DebugMenu
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class DebugMenuActivity : ListActivity
    {
        private DebugMenuViewModel _viewModel;
        /// <summary>
        /// Child scope of the app container; everything resolved from it is disposed together with
        /// it in OnDestroy.
        /// </summary>
        private readonly ILifetimeScope _scope;
        private Button closeButton;
        private readonly System.Reactive.Disposables.CompositeDisposable _disposable = new System.Reactive.Disposables.CompositeDisposable();

        public DebugMenuActivity()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.debug_menu);

            _viewModel = _scope.Resolve<DebugMenuViewModel>();

            closeButton = FindViewById<Button>(Resource.Id.closeButton);

            UpdateList(System.Reactive.Unit.Default);

            closeButton.Click += CloseButtonOnClick;
        }

        private void CloseButtonOnClick(object sender, System.EventArgs e)
        {
            this.Finish();
        }

        protected override void OnStart()
        {
            base.OnStart();
            SubscribeToViewModel();
        }

        protected override void OnDestroy()
        {
            _scope.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Rebuilds the adapter from a fresh array copy of ListEntries on each call; the Unit
        /// argument is ignored.
        /// </summary>
        private void UpdateList(System.Reactive.Unit _)
        {
            ListAdapter = new ArrayAdapter(this, Android.Resource.Layout.SimpleListItem1, _viewModel.ListEntries.ToArray());
        }

        protected override void OnListItemClick(ListView l, Android.Views.View v, int position, long id)
        {
            base.OnListItemClick(l, v, position, id);
            // The adapter rows are ListEntries in array order, so the list position is the
            // matching index into ListEntries.
            _viewModel.HandleItemPressed(position);
        }
    }

}
