/*
 * View model for a dialog that shows HTML content with a title and a close button, exposing
 * partner branding and a back-navigation event as observables and handling dismissal.
 */
using Shared.Source.App.Base;
using Shared.Source.Util;
using System;

namespace Shared.Source.App.HtmlDialogs
{
  public interface IHtmlDialogViewModel : IViewModel
  {
    string CloseButtonAccessibilityString { get; }

    string CloseButtonText { get; }

    string Title { get; }

    string HtmlData { get; }

    string AutomationIdentifier { get; }
    IObservable<IBrand> PartnerBrand { get; }
    IObservable<object> NavigateBackEvent { get; }

    void HandleDismissAction();
  }
}
