/*
 * Binds the debug menu view model to its activity: list updates refresh the list and alerts become
 * dialogs, both held in the activity's disposable.
 */
using AndroidApp.Source.Util;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.DebugMenu
{
    public partial class DebugMenuActivity
    {
        private void SubscribeToViewModel()
        {
            _viewModel.ListUpdated.ObserveOnCurrentThread().SafeSubscribe(UpdateList).AddToCompositeDisposable(_disposable);
            _viewModel.Alert.ObserveOnCurrentThread().SafeSubscribe(this.PresentAlertDialog).AddToCompositeDisposable(_disposable);
        }
    }
}
