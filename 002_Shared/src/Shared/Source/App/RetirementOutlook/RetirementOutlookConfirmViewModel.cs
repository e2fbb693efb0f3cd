/*
 * Backs the screen that reviews a retirement-outlook savings-rate change before it is saved. The
 * constructor reads the shared data repository once and fixes every display string and visibility
 * flag, split by whether a rate change is allowed. Confirm loads the current savings rates,
 * applies the new pre-tax rate and saves them, while cancel and OK only navigate. Results reach
 * the view through observables: navigation events, a loading flag, mapped error alerts and the
 * plan's brand. Analytics events on show, cancel and submit carry the list of fields the user
 * changed.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.GraphQL;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.App.Dashboard;
using Shared.Source.Platform;
using Shared.Source.Util;

namespace Shared.Source.App.RetirementOutlook
{
    public class RetirementOutlookConfirmViewModel : IViewModel
    {
        public enum NavigationEvents
        {
            Back,
            ToSuccess,
            ToDashboard
        }

        /// <summary>
        /// Plain subject: navigation events raised before the view subscribes are not replayed.
        /// </summary>
        private readonly Subject<NavigationEvents> _navEvent = new Subject<NavigationEvents>();
        /// <summary>
        /// Behavior subject, so a late subscriber still gets the current loading state, which is
        /// false until a save starts.
        /// </summary>
        private readonly BehaviorSubject<bool> _showLoadingIndicatorEvent = new BehaviorSubject<bool>(false);

        public static string PageTitle => LocalizedStrings.Retirement_Outlook_Confirm_Title;
        public static string PreTaxTitle => LocalizedStrings.Savings_Rate_Pre_Tax;
        public static string RothTitle => LocalizedStrings.Savings_Rate_Roth;
        public static string RothSubTitle => LocalizedStrings.Retirement_Outlook_Roth_Is_Not_Included;
        public static string AfterTaxTitle => LocalizedStrings.Savings_Rate_After_Tax;
        public static string AfterTaxSubTitle => LocalizedStrings.Retirement_Outlook_AfterTax_Is_Not_Included;

        public static string CancelButtonText => LocalizedStrings.Cancel;
        public static string ConfirmButtonText => LocalizedStrings.Confirm;
        public static string OkButtonText => LocalizedStrings.OK;
        
        public IObservable<NavigationEvents> NavEvent => _navEvent;
        public IObservable<bool> ShowLoadingIndicatorEvent => _showLoadingIndicatorEvent;

        public readonly IObservable<IBrand> PartnerBrand;
        public readonly IObservable<AlertViewData> Error;        

        public readonly string RateChangeString;
        public readonly string PreTaxNewValue;
        public readonly string PreTaxWasValue;
        public readonly string RothValue;
        public readonly string AfterTaxValue;
        public readonly string LowerPageText;

        public readonly bool ShowCancelButton;
        public readonly bool ShowConfirmButton;
        public readonly bool ShowOkButton;
        public readonly bool ShowRoth;
        public readonly bool ShowAfterTax;
        public readonly bool ShowPreTax;

        private readonly ILogger _logger;
        private readonly IAnalyticsController _analyticsController;
        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IRetirementOutlookDataRepository _overridesRepo;
        /// <summary>
        /// Raw save failures; the public Error stream maps each one to an alert as it is pushed
        /// here.
        /// </summary>
        private readonly Subject<Exception> _errorSubject = new Subject<Exception>(); 
        
        public RetirementOutlookConfirmViewModel(ILogger logger, IAnalyticsController analyticsController, IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper, IRetirementOutlookDataRepository dataRepository)
        {
            _logger = logger;
            _analyticsController = analyticsController;
            _veldaniaRepository = veldaniaRepository;
            _overridesRepo = dataRepository;
            
            // Brand of the currently selected plan, taken from the dashboard data stream and
            // mapped through the branding helper.
            PartnerBrand = _veldaniaRepository.GetDashboardDataObservable()
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SelectBrand()
                .MapBrand(brandingHelper);

            // Example: original rate 5 and new rate 7 fill the confirm template with 5 and 7; the
            // string is built even when the change is not allowed, and is then not used.
            var changesConfirmString = string.Format(LocalizedStrings.Retirement_Outlook_Please_Confirm,
                dataRepository.OriginalPreTaxRate, dataRepository.GetNewRateAsInt());

            var changesNotSupportedString = LocalizedStrings.Retirement_Outlook_Rate_Change_Not_Supported;
            
            RateChangeString = dataRepository.RateChangeIsAllowed
                ? changesConfirmString
                : changesNotSupportedString;
            
            // An allowed change shows the new rate, e.g. "7%"; otherwise the unchanged original
            // rate, e.g. "5%", is shown with no previous value.
            PreTaxNewValue = dataRepository.RateChangeIsAllowed
                ? $"{dataRepository.GetNewRateAsInt()}%"
                : $"{dataRepository.OriginalPreTaxRate}%";
            
            var previousValueTemplate = string.Format(LocalizedStrings.Savings_Rate_Review_Previous_Value_Text, dataRepository.OriginalPreTaxRate);
            // The percent sign is appended after formatting the template; a change that is not
            // allowed gets an empty string.
            PreTaxWasValue = dataRepository.RateChangeIsAllowed ? previousValueTemplate + "%" : "";
            LowerPageText = dataRepository.RateChangeIsAllowed
                ? LocalizedStrings.Savings_Rate_Success_Page_Description
                : LocalizedStrings.Retirement_Outlook_You_Need_To_Contact;
            
            // Allowed changes show Cancel and Confirm; a change that isn't allowed shows only OK,
            // which leads to the dashboard.
            ShowCancelButton = dataRepository.RateChangeIsAllowed;
            ShowConfirmButton = ShowCancelButton; 
            ShowOkButton = !dataRepository.RateChangeIsAllowed;
            ShowPreTax = dataRepository.RateChangeIsAllowed;
            
            // A missing Roth or after-tax rate renders as "0%", but the matching Show flag below
            // stays false for it.
            RothValue = $"{dataRepository.RothRate ?? 0}%";
            AfterTaxValue = $"{dataRepository.AfterTaxRate ?? 0}%";

            ShowRoth = dataRepository.RothRate != null;
            ShowAfterTax = dataRepository.AfterTaxRate != null;
            
            Error = _errorSubject.Select(err => RetirementOutlookUtil.MapApiError(analyticsController, err));
        }

        public void SetUp(ISetupData setupData = null){}

        public void ViewDidShow()
        {
            // The screen event separates the review and not-supported variants; the changes
            // parameter is null when nothing was edited.
            var analyticsEvent = _overridesRepo.RateChangeIsAllowed ? AnalyticsEvent.ScreenRetOutlookReview : AnalyticsEvent.ScreenRetOutlookNotSupported;
            _analyticsController.FireEvent(analyticsEvent, RetirementOutlookUtil.GetChangesParam(_overridesRepo));
        }

        public void TearDown(){}

        public void OnOkPressed()
        {
            _navEvent.OnNext(NavigationEvents.ToDashboard);
        }

        /// <summary>
        /// Cancel logs the review-cancel event with the same changes list before going back.
        /// </summary>
        public void OnCancelPressed()
        {
            _analyticsController.FireEvent(AnalyticsEvent.ScreenRetOutlookReviewCancel, RetirementOutlookUtil.GetChangesParam(_overridesRepo));
            _navEvent.OnNext(NavigationEvents.Back);
        }

        public void OnConfirmPressed()
        {
            SaveNewRate();
        }

        //We will never dismiss this ViewPage. OK is just an exit point
        public void HandleDismissAction(){}

        /// <summary>
        /// Shows the loader, then maps the savings-rate data so the pre-tax deferral carries the
        /// new rate, and saves it; Switch drops the subscription to an earlier save if the rates
        /// source emits again, so only the latest save reports back.
        /// </summary>
        private void SaveNewRate()
        {
            _showLoadingIndicatorEvent.OnNext(true);
            
            //Get the saving rates data
            _veldaniaRepository.GetSavingsRatesObservable()
                //Maps the change
                .Select(it => RetirementOutlookUtil.MapSavingsRateChanges(_overridesRepo.GetNewRateAsInt(), it))
                .Select(it => _veldaniaRepository.SaveSavingsRates(it))
                .Switch()
                .Subscribe(_ => HandleSaveSuccess(), HandleSaveError);
        }

        /// <summary>
        /// The cached savings rates are invalidated so the next read fetches the saved values; then
        /// the loader is hidden, the submit event is logged and the view moves to the success page.
        /// </summary>
        private void HandleSaveSuccess()
        {
            _veldaniaRepository.InvalidateSavingsRates();
            _showLoadingIndicatorEvent.OnNext(false);
            FireSaveAnalyticsEvent();
            _navEvent.OnNext(NavigationEvents.ToSuccess);
        }

        /// <summary>
        /// Logs the submit event with a failure status, hides the loader and pushes the exception,
        /// which Error turns into an alert; no navigation event is raised.
        /// </summary>
        private void HandleSaveError(Exception e)
        {
            FireSaveAnalyticsEvent(e);
            _showLoadingIndicatorEvent.OnNext(false);
            _errorSubject.OnNext(e);
        }

        /// <summary>
        /// With no exception the status is Success and the error parameter is null; otherwise the
        /// status is Failure and the error source is derived from the exception.
        /// </summary>
        private void FireSaveAnalyticsEvent(Exception e = null)
        {
            var changesParam = RetirementOutlookUtil.GetChangesParam(_overridesRepo);
            var status = e == null ? EventParameter.Value.Success : EventParameter.Value.Failure; 
            var statusParam = new EventParameter(EventParameter.Name.RetirementOutlookStatus, status);
            var errorParam = e == null ? null : AnalyticsUtil.MapExceptionToErrorSource(e);
            _analyticsController.FireEvent(AnalyticsEvent.ScreenRetOutlookReviewSubmit, changesParam, statusParam, errorParam);
        }
    }
}
