/*
 * Backs the confirmation screen shown after a savings-rate or Retirement Outlook change. The
 * change is read from the repository once, at construction. SetNavigationSource should run before
 * ViewDidShow, because the source picks both the screen-view analytics event and its parameters.
 * The OK button only emits NavToDashboardEvent, and the other lifecycle methods only log.
 */
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.App.RetirementOutlook;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using System;
using System.Reactive;
using System.Reactive.Subjects;

namespace Shared.Source.App.Shared
{
    public class SuccessViewModel : IViewModel
    {
        public enum NavigationSource
        {
            SavingsRateReview,
            RetirementOutlookConfirm,
            Unknown
        }

        public static string Title => LocalizedStrings.Savings_Rate_Success_Title;

        public static string Header => LocalizedStrings.Savings_Rate_Success_Page_Title;

        public static string Footer => LocalizedStrings.Savings_Rate_Success_Page_Description;

        public static string OkButtonText => LocalizedStrings.OK;

        public IObservable<Unit> NavToDashboardEvent => _navToDashboardEvent;

        /// <summary>
        /// The type's full name is used as the tag for every debug log from this class.
        /// </summary>
        private readonly string _tag = typeof(SuccessViewModel).FullName;

        private readonly IAnalyticsController _analyticsController;
        private readonly ILogger _logger;

        private readonly SavingsRateChange _savingsRateChange;
        private readonly IRetirementOutlookDataRepository _overridesRepo;

        private readonly Subject<Unit> _navToDashboardEvent = new Subject<Unit>();

        public readonly IObservable<IBrand> PartnerBrand;

        /// <summary>
        /// Defaults to SavingsRateReview, the first member, so a screen shown without
        /// SetNavigationSource reports as a savings change confirmation.
        /// </summary>
        private NavigationSource _navigationSource;

        public SuccessViewModel(
            IAnalyticsController analyticsController,
            IVeldaniaRepository veldaniaRepository,
            IBrandingHelper brandingHelper,
            ILogger logger,
            ISavingsRateChangeRepository savingsRateChangeRepository,
            IRetirementOutlookDataRepository overridesRepo)
        {
            _analyticsController = analyticsController;
            _logger = logger;
            // This is a snapshot, so a later SetSavingsRateChanges on the repository does not
            // reach this screen.
            _savingsRateChange = savingsRateChangeRepository.GetSavingsRateChanges();
            _overridesRepo = overridesRepo;

            PartnerBrand = veldaniaRepository.GetDashboardDataObservable()
                .SelectPlan(veldaniaRepository.GetSelectedPlanIid())
                .SelectBrand()
                .MapBrand(brandingHelper);
        }

        public void SetNavigationSource(NavigationSource source)
        {
            _navigationSource = source;
        }

        public void SetUp(ISetupData setupData = null)
        {
            _logger.Debug(_tag, "SetUp");
        }

        public void ViewDidShow()
        {
            _logger.Debug(_tag, "ViewDidShow");

            // Fires on every show, so one screen view is reported for each appearance.
            FireScreenViewAnalyticsEvent();
        }

        public void TearDown()
        {
            _logger.Debug(_tag, "TearDown");
        }

        /// <summary>
        /// Fires no analytics event; navigation depends entirely on subscribers to
        /// NavToDashboardEvent.
        /// </summary>
        public void HandleOkButtonPressed()
        {
            _navToDashboardEvent.OnNext();
        }

        private void FireScreenViewAnalyticsEvent()
        {
            AnalyticsEvent evt;
            EventParameter param;

            // Unknown and any other value fall back to the savings change confirmation event.
            switch (_navigationSource)
            {
                case NavigationSource.SavingsRateReview:
                    evt = AnalyticsEvent.ScreenSavingsChangeConfirmation;
                    break;
                case NavigationSource.RetirementOutlookConfirm:
                    evt = AnalyticsEvent.ScreenRetOutlookConfirmation;
                    break;
                default:
                    evt = AnalyticsEvent.ScreenSavingsChangeConfirmation;
                    break;
            }

            // The Retirement Outlook flow takes its parameters from the overrides repository.
            // Every other source maps the stored savings-rate change, which may be null if none
            // was set.
            switch (_navigationSource)
            {
                case NavigationSource.SavingsRateReview:
                    param = AnalyticsUtil.MapSavingsRateChangeToEventParameter(_savingsRateChange);
                    break;
                case NavigationSource.RetirementOutlookConfirm:
                    param = _overridesRepo.GetChangesParam();
                    break;
                default:
                    param = AnalyticsUtil.MapSavingsRateChangeToEventParameter(_savingsRateChange);
                    break;
            }

            _analyticsController.FireEvent(evt, param);
        }
    }
}
