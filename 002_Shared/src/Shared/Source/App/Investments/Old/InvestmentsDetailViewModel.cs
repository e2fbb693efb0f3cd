/*
 * Drives the older investment detail screen. The constructor starts loading the selected plan and
 * builds the pipelines; a fund arrives only after SetSelectedInvestmentId. Once both plan and fund
 * exist, DataUpdated rebuilds the row list (description, sub-funds for model funds, then an
 * optional links row) that the list data-source methods read. Link presses fire analytics, then
 * emit either a URL or, on the DalviTec path, the plan's disclaimer HTML. Failures in either
 * stream surface as a localized message on Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using static Shared.Source.GraphQL.AppModels.InvestmentsModel;
using Plan = Shared.Source.GraphQL.AppModels.DashboardModel.Plan;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using static Shared.Source.Analytics.EventParameter;
using static Shared.Source.Analytics.EventParameter.Name;

namespace Shared.Source.App.Investments.Old
{
	public class InvestmentsDetailViewModel : IViewModel,
		IListDataSource<IInvestmentsDetailItemViewModel>
	{
		private readonly Subject<object> _navigateBackEvent = new Subject<object>();
		private readonly Subject<Uri> _navigateToUrlEvent = new Subject<Uri>();
		private readonly Subject<string> _navigateToDisclaimerEvent = new Subject<string>();
		/// <summary>
		/// These replay the latest plan and fund, so pipelines and later link presses that
		/// subscribe after the data has arrived still receive it.
		/// </summary>
		private readonly ReplaySubject<Plan> _selectedPlan = new ReplaySubject<Plan>(1);
		private readonly ReplaySubject<IFund> _investmentData = new ReplaySubject<IFund>(1);

		/// <summary>
		/// This is assigned only inside the DataUpdated pipeline, so the list methods see nothing
		/// until a DataUpdated subscriber has received a rebuild.
		/// </summary>
		private List<IInvestmentsDetailItemViewModel> _itemViewData;

		/// <summary>
		/// SetUris writes these as funds arrive; each field is overwritten only when the matching
		/// URL is non-empty.
		/// </summary>
		private Uri _factSheetOrFundInfoUri;
		private Uri _fundInfoUri;
		private Uri _prospectusUri;

		private readonly IObservable<string> _disclaimerHtml;

		private readonly IVeldaniaRepository _veldaniaRepository;
		private readonly IAnalyticsController _analyticsController;

		public IObservable<object> NavigateBackEvent => _navigateBackEvent;

		public IObservable<Uri> NavigateToUrlEvent => _navigateToUrlEvent;
		public IObservable<string> NavigateToDisclaimerEvent => _navigateToDisclaimerEvent;
		public readonly IObservable<string> BalanceAmount;
		public readonly IObservable<string> BalanceDate;
		public readonly IObservable<IBrand> PartnerBrand;
		public readonly IObservable<string> Error;
		public readonly IObservable<object> DataUpdated;

		public readonly string BackButtonText = LocalizedStrings.Back;
		public readonly string ToolbarTitle = LocalizedStrings.Investments_Toolbar_Title;

		public InvestmentsDetailViewModel(IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper, IAnalyticsController analyticsController)
		{
			_veldaniaRepository = veldaniaRepository;
			_analyticsController = analyticsController;

			var investmentDataError = _investmentData.MapException(MapApiError);
			var planDataError = _selectedPlan.MapException(MapApiError);
			// Each subject maps an error to one localized message, so a failing plan or fund
			// stream shows up on Error as text rather than as the exception.
			Error = Observable.Merge(investmentDataError, planDataError);

			// An error is swapped for a null fund that is then dropped, so the row and balance
			// pipelines end quietly and the failure is reported only through Error.
			var investmentData = _investmentData.Catch(Observable.Return((IFund) null)).FilterNonNull();
			// Later steps pass this flag along as isDalviTec: it is true when the plan brand is
			// Mutual.
			var planIsMutual = _selectedPlan.Select(it => it.PlanBrand == BrandIdentifier.Mutual);

			// CombineLatest waits until both a fund and a plan have arrived, then rebuilds the
			// whole list whenever either one changes.
			DataUpdated = investmentData.CombineLatest(planIsMutual)
				.Select(it => MapItemViewModels(it.Item1, it.Item2))
				.Select(list => _itemViewData = list );

			PartnerBrand = _selectedPlan.SelectBrand().MapBrand(brandingHelper);

			_disclaimerHtml = _selectedPlan.Select(it => it.FundDisclaimer);
			BalanceDate = _selectedPlan.SelectBalance().FilterNonNull().Select(data => data.PriceDate.ToBalanceDate());

			BalanceAmount = investmentData.Select(investment => investment.Balance.ToDollarValueString());

			// Plan loading starts immediately, and the ReplaySubject keeps the latest plan for
			// pipelines subscribed afterwards.
			GetPlanData();
		}

		public void SetSelectedInvestmentId(string selectedId)
		{
			GetSelectedInvestmentData(selectedId);
		}

		public void SetUp(ISetupData setupData = null)
		{
		}

		public void ViewDidShow()
		{
		}

		public void TearDown()
		{
		}

		public void HandleDismissAction()
		{
			_navigateBackEvent.OnNext();
		}

		private void HandleFactSheetOrFundInfoPressed(bool isDalviTec)
		{
			var analyticsEvent = isDalviTec ? AnalyticsEvent.InvestmentsFundInformation : AnalyticsEvent.InvestmentsFactSheetLink;
			_analyticsController.FireEvent(analyticsEvent);
			// The DalviTec path opens InformationUrl only; otherwise FactSheetUrl is used, with
			// InformationUrl as the fallback, as set in SetUris.
			_navigateToUrlEvent.OnNext(isDalviTec ? _fundInfoUri : _factSheetOrFundInfoUri);
		}

		private void HandleProspectusOrDisclaimerPressed(bool isDalviTec)
		{
			var analyticsEvent = isDalviTec ? AnalyticsEvent.InvestmentsPerformanceDisclosure : AnalyticsEvent.InvestmentsProspectusLink;
			_analyticsController.FireEvent(analyticsEvent);
			if (!isDalviTec)
			{
				_navigateToUrlEvent.OnNext(_prospectusUri);
			}
			else
			{
				// Take(1) sends only the latest replayed disclaimer for each press instead of
				// staying subscribed to later plans.
				_disclaimerHtml.Take(1).SafeSubscribe(html => _navigateToDisclaimerEvent.OnNext(html));
			}
		}

		private void GetPlanData()
		{
			// Subscribing the subject directly also forwards the stream's errors, which the Error
			// pipeline turns into a message.
			_veldaniaRepository.GetDashboardDataObservable().SelectPlan(_veldaniaRepository.GetSelectedPlanIid()).Subscribe(_selectedPlan);
		}

		private void GetSelectedInvestmentData(string investmentId)
		{
			_veldaniaRepository.GetInvestmentsObservable()
				.SelectInvestmentWithId(investmentId)
				.Also(SetUris)
				.Do(FireScreenViewAnalyticsEvent, err => FireScreenViewAnalyticsEvent(null))
				.Subscribe(_investmentData);
		}

		private void SetUris(IFund investment)
		{
			if (!string.IsNullOrEmpty(investment.FactSheetUrl))
			{
				_factSheetOrFundInfoUri = new Uri(investment.FactSheetUrl);
			}
			else if(!string.IsNullOrEmpty(investment.InformationUrl))
			{
				_factSheetOrFundInfoUri = new Uri(investment.InformationUrl);
			}

			if (!string.IsNullOrEmpty(investment.ProspectusUrl))
			{
				_prospectusUri = new Uri(investment.ProspectusUrl);
			}

			if (!string.IsNullOrEmpty(investment.InformationUrl))
			{
				_fundInfoUri = new Uri(investment.InformationUrl);
			}
		}

		/// <summary>
		/// The exception is ignored, so every failure shows the same message.
		/// </summary>
		private IObservable<string> MapApiError(Exception error)
		{
			return Observable.Return(LocalizedStrings.Investments_Detail_Error_Message);
		}

		private List<IInvestmentsDetailItemViewModel> MapItemViewModels(IFund investment, bool isDalviTec)
		{
			var itemViewModel = new List<IInvestmentsDetailItemViewModel>()
			{
				new InvestmentsDetailDescriptionViewModel(investment)
			};

			// For example, a model fund with three sub-funds and a prospectus link yields five
			// rows: the description, three sub-funds and the links.
			if (investment is ModelFund modelFund)
			{
				var subFundViewModels = modelFund.SubFunds.Select(subFund => new InvestmentsDetailSubFundViewModel(subFund));
				itemViewModel.AddRange(subFundViewModels);
			}

			var linkViewModel = new InvestmentsDetailLinksViewModel(isDalviTec, investment,
				onFactSheetLinkPressed: () => HandleFactSheetOrFundInfoPressed(isDalviTec),
				onProspectusLinkPressed: () => HandleProspectusOrDisclaimerPressed(isDalviTec));

			// The links row is left out when neither title was chosen, as with a non-DalviTec fund
			// that has no fact-sheet or prospectus URL.
			if (!string.IsNullOrEmpty(linkViewModel.ItemData.ProspectusButtonTitle)
				|| !string.IsNullOrEmpty(linkViewModel.ItemData.FactSheetButtonTitle))
			{
				itemViewModel.Add(linkViewModel);
			}

			return itemViewModel;
		}

		private void FireScreenViewAnalyticsEvent(IFund investment)
		{
			EventParameter typeParameter, statusParameter;
			if (investment == null)
			{
				typeParameter = new EventParameter(InvestmentType, Value.Error);
				statusParameter = new EventParameter(InvestmentDescriptionStatus, Value.Failure);
			}
			else
			{
				// Core and Model map to their own values; any other type is reported as Default.
				var investmentType = investment.Type == FundType.Core ? Value.CoreFund :
					investment.Type == FundType.Model ? Value.Model : Value.Default;
				typeParameter = new EventParameter(InvestmentType, investmentType);

				// Status tracks whether the fund has its own description, so a model fund without
				// one reports failure even though its row shows the shared text.
				var status = Value.Failure;
				if (!string.IsNullOrEmpty(investment.Description))
				{
					status = Value.Success;
				}
				statusParameter = new EventParameter(InvestmentDescriptionStatus, status);
			}
			_analyticsController.FireEvent(AnalyticsEvent.ScreenYourInvestmentsDetail, typeParameter, statusParameter);
		}

		public IInvestmentsDetailItemViewModel ItemAtIndex(int index)
		{
			return _itemViewData.ElementAtOrDefault(index);
		}

		public int ItemCount()
		{
			// Returns zero before the first rebuild, while the list is still null.
			return _itemViewData?.Count ?? 0;
		}

		public int FindItemPosition(Func<IInvestmentsDetailItemViewModel, bool> search)
		{
			// Returns -1 both when no list exists yet and when nothing matches.
			var item = _itemViewData?.FirstOrDefault(search);
			if (item == null)
				return -1;
			return _itemViewData.IndexOf(item);
		}
	}
}
