/*
 * Base for view models of dialogs that show HTML. It keeps the logger and analytics controller for
 * subclasses, exposes the partner brand of the selected plan as an observable, and raises
 * NavigateBackEvent when the dialog is dismissed. SetUp and TearDown only write debug lines under
 * Tag.
 */
using System;
using System.Reactive.Subjects;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.HtmlDialogs
{
	public class BaseHtmlDialogViewModel : NavigationViewModel
	{
		/// <summary>
		/// Subclasses override Tag with their own type name, so the SetUp and TearDown log lines
		/// show which dialog wrote them.
		/// </summary>
		protected virtual string Tag { get; } = typeof(BaseHtmlDialogViewModel).Name;
		protected readonly ILogger Logger;
		protected readonly IAnalyticsController AnalyticsController;
		private readonly Subject<object> _navigateBackEvent = new Subject<object>();
		public IObservable<object> NavigateBackEvent => _navigateBackEvent;
		public IObservable<IBrand> PartnerBrand { get; }

		protected BaseHtmlDialogViewModel(ILogger logger, IAnalyticsController analyticsController, IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper) : base(analyticsController)
		{
			Logger = logger;
			AnalyticsController = analyticsController;
			PartnerBrand = veldaniaRepository.GetDashboardDataObservable().SelectPlan(veldaniaRepository.GetSelectedPlanIid()).SelectBrand().MapBrand(brandingHelper);
		}

		public void SetUp(ISetupData setupData = null)
		{
			Logger.Debug(Tag, "SetUp");
		}

		public void TearDown()
		{
			Logger.Debug(Tag, "TearDown");
		}

		public void HandleDismissAction()
		{
			_navigateBackEvent.OnNext();
		}
	}
}
