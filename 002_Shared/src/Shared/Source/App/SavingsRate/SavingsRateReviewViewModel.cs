/*
 * View model for a confirmation screen that submits the pending savings rate change. The change is
 * read from the repository once, in the constructor. That one object feeds the item list, the
 * analytics parameters and the save request. On Confirm the current Loading value is checked, and
 * if no save is running the change is sent. Loading is set around the request, and the result is
 * reported through SubmitSuccess or SubmitError together with analytics events. Cancel only emits
 * on Canceled.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.App.Shared;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.SavingsRate
{
    public class SavingsRateReviewViewModel : IViewModel
    {

        
        public static readonly string Title = LocalizedStrings.Savings_Rate_Screen_Title;
        public static readonly string HeaderText = LocalizedStrings.Savings_Rate_Review_Header_Text;
        public static readonly string FooterText = LocalizedStrings.Savings_Rate_Review_Footer_Text;
        public static readonly string ConfirmButtonText = LocalizedStrings.Confirm.ToUpper();
        public static readonly string CancelButtonText = LocalizedStrings.Cancel.ToUpper();
        
        
        /// <summary>
        /// The full type name, used as the tag for the lifecycle debug log lines.
        /// </summary>
        private readonly string _tag = typeof(SavingsRateReviewViewModel).FullName;

        public IObservable<Unit> Canceled => _cancelEvent;
        public IObservable<Unit> SubmitSuccess => _submitSucceeded;
        public IObservable<AlertViewData> SubmitError => _submitFailed;
        public IObservable<bool> Loading => _loadingEvent;

        /// <summary>
        /// Canceled, SubmitSuccess and SubmitError use plain Subjects, so each event reaches only
        /// the observers that are subscribed when it fires. Loading starts at false and replays its
        /// latest value.
        /// </summary>
        private readonly Subject<Unit> _cancelEvent = new Subject<Unit>();
        private readonly Subject<Unit> _submitSucceeded = new Subject<Unit>();
        private readonly Subject<AlertViewData> _submitFailed = new Subject<AlertViewData>();
        private readonly BehaviorSubject<bool> _loadingEvent = new BehaviorSubject<bool>(false);

        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IAnalyticsController _analyticsController;
        private readonly ILogger _logger;

        private readonly SavingsRateChange _savingsRateChange;

        public readonly IObservable<SavingsRateItemViewData[]> ItemData;
        public readonly IObservable<IBrand> PartnerBrand;


        public SavingsRateReviewViewModel(
            IAnalyticsController analyticsController,
            IVeldaniaRepository veldaniaRepository,
            IBrandingHelper brandingHelper,
            ILogger logger,
            ISavingsRateChangeRepository savingsRateChangeRepository)
        {
            _logger = logger;
            _analyticsController = analyticsController;
            _veldaniaRepository = veldaniaRepository;
            // This is the only read of the pending change, so later changes in the repository are
            // not seen by this screen.
            _savingsRateChange = savingsRateChangeRepository.GetSavingsRateChanges();
            
            PartnerBrand = _veldaniaRepository.GetDashboardDataObservable().SelectPlan(_veldaniaRepository.GetSelectedPlanIid()).SelectBrand().MapBrand(brandingHelper);
            ItemData = Observable.Return(_savingsRateChange.SavingsRates.Select(SavingsRateUtil.MapSavingsRateToItemData).ToArray());
        }

        public void SetUp(ISetupData setupData = null)
        {
            _logger.Debug(_tag, "SetUp");
        }

        public void ViewDidShow() {
            _logger.Debug(_tag, "ViewDidShow");

            // Fired on every ViewDidShow, so the screen event fires again each time the view
            // shows.
            _analyticsController.FireEvent(AnalyticsEvent.ScreenSavingsChangeReview, _savingsRateChange.MapSavingsRateChangeToEventParameter());
        }

        public void TearDown() {
            _logger.Debug(_tag, "TearDown");
        }

        public void HandleCancelButtonPressed()
        {
            _cancelEvent.OnNext(Unit.Default);
        }

        /// <summary>
        /// Guards against double submits. If a save is already running, Loading is true, the change
        /// is filtered out and the save chain finishes empty, with no request and no callback.
        /// </summary>
        public void HandleConfirmButtonPressed()
        {
            var savingsRateChange = GetSavingsRateChangeIfNotLoading();
            SaveSavingsRateChange(savingsRateChange);
        }

        private IObservable<SavingsRateChange> GetSavingsRateChangeIfNotLoading()
        {
            // Take(1) on the BehaviorSubject-backed Loading yields its current value at
            // subscription, so the check reflects the state at the moment of the tap.
            return Loading.Take(1).Select(loading => loading ? null : _savingsRateChange).FilterNonNull();
        }

        private void SaveSavingsRateChange(IObservable<SavingsRateChange> savingsRateChange)
        {
            // Loading is set to true before the request starts. Finally on the inner request sets
            // it back to false on both completion and error. An error from SaveSavingsRates
            // reaches OnSubmitFailed through SelectMany.
            savingsRateChange
                .Take(1)
                .Do(_ => _loadingEvent.OnNext(true))
                .SelectMany(change => {
                    return _veldaniaRepository.SaveSavingsRates(change)
                            .Finally(() => _loadingEvent.OnNext(false));
                })
                .Subscribe(
                    OnSubmitSuccess,
                    OnSubmitFailed
                );
        }

        /// <summary>
        /// Success analytics and the invalidation request both run before SubmitSuccess is emitted.
        /// Subscribers are therefore notified only after the saved rates have been marked for
        /// reload.
        /// </summary>
        private void OnSubmitSuccess(Unit unit)
        {
            FireReviewSubmitSuccessEvent();
            _veldaniaRepository.InvalidateSavingsRates();
            _submitSucceeded.OnNext(Unit.Default);
        }

        private void OnSubmitFailed(Exception ex)
        {
            FireReviewSubmitFailureEvent(ex);
            // The two handlers are passed to the alert data, and the chosen one fires when that
            // alert's OK is pressed. Each logs a different analytics event for connection errors
            // and for unexpected errors.
            var errorAlertViewData = ex.MapExceptionToErrorAlertViewData(HandleConnectionErrorOkPressed, HandleUnexpectedErrorOkPressed);
            _submitFailed.OnNext(errorAlertViewData);
        }
        
        private void HandleConnectionErrorOkPressed() {
            _analyticsController.FireEvent(AnalyticsEvent.SavingsRateErrorNoConnection);
        }
        
        private void HandleUnexpectedErrorOkPressed() {
            _analyticsController.FireEvent(AnalyticsEvent.SavingsRateErrorUnexpected);
        }

        private void FireReviewSubmitSuccessEvent()
        {
            var successParam = new EventParameter(EventParameter.Name.SavingsRateChangeStatus, EventParameter.Value.Success);
            // The same change parameters as the screen event are sent, with a success status
            // added.
            _analyticsController.FireEvent(AnalyticsEvent.SavingsRateChangeReviewSubmit, _savingsRateChange.MapSavingsRateChangeToEventParameter(), successParam);
        }

        private void FireReviewSubmitFailureEvent(Exception ex)
        {
            var failureParam = new EventParameter(EventParameter.Name.SavingsRateChangeStatus, EventParameter.Value.Failure);
            // Adds the failure status and an error source mapped from the exception, so failed
            // submits can be told apart by their cause.
            var sourceParam = ex.MapExceptionToErrorSource();
            _analyticsController.FireEvent(AnalyticsEvent.SavingsRateChangeReviewSubmit, _savingsRateChange.MapSavingsRateChangeToEventParameter(), failureParam, sourceParam);
        }
        
    }
}
