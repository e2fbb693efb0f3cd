/*
 * Backs a screen that shows what lowering the savings rate would cost and asks whether to stay at
 * the old rate or lower it. The constructor reads the consequence amounts and the old and new
 * rates from the consequences repository once and builds every text then, so these texts never
 * update later. The partner brand and the visibility of the not-sure link are observables built
 * from dashboard data for the selected plan. Each button handler except dismiss fires an analytics
 * event, pushes onto its own subject, and then calls FireNavEvent. Stay and dismiss both lead back
 * to the dashboard.
 */
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.App.RetirementOutlook;
using Shared.Source.App.Shared;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Shared.Source.App.SavingsRate
{
    public class SavingsRateConsequencesViewModel : NavigationViewModel, IViewModel
    {
        public static string Title => LocalizedStrings.Consequences_Screen_Title;

        public readonly StyleableString DescriptionText;
        public readonly string QuestionText;
        public readonly string StayButtonText;
        public readonly string LowerButtonText;

        public static string HeaderText => LocalizedStrings.Consequences_Copy_Title;

        public static string NotSureButtonTitle => LocalizedStrings.Consequences_Not_Sure_Link;

        public static string SeeWhyButtonTitle => LocalizedStrings.Consequences_See_How_Link;

        public string LowerToButtonIdentifier => AutomationIdentifiers.Consequences_LowerTo_Button;
        public string StayAtButtonIdentifier => AutomationIdentifiers.Consequences_StayAt_Button;
        public string SeeWhyButtonIdentifier => AutomationIdentifiers.Consequences_SeeWhy_Button;
        public string NotSureButtonIdentifier => AutomationIdentifiers.Consequences_NotSure_Button;

        /// <summary>
        /// This starts as false, so the link stays hidden until dashboard data arrives.
        /// </summary>
        public readonly IObservable<bool> ShowNotSureOption;

        public readonly IObservable<IBrand> PartnerBrand;

        /// <summary>
        /// The subjects are private so that only the handlers below can emit. Views subscribe
        /// through the IObservable properties.
        /// </summary>
        private readonly Subject<Unit> _navToReviewEvent = new Subject<Unit>();
        private readonly Subject<Unit> _navBackEvent = new Subject<Unit>();
        private readonly Subject<Unit> _navToCalculatorEvent = new Subject<Unit>();
        private readonly Subject<Unit> _navToSeeHowEvent = new Subject<Unit>();

        public IObservable<Unit> NavToReviewEvent => _navToReviewEvent;
        public IObservable<Unit> NavBackEvent => _navBackEvent;
        public IObservable<Unit> NavToCalculatorEvent => _navToCalculatorEvent;
        public IObservable<Unit> NavToSeeHowEvent => _navToSeeHowEvent;

        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IAnalyticsController _analytics;

        public SavingsRateConsequencesViewModel(
            IBrandingHelper brandingHelper,
            IConsequencesRepository consequencesRepository,
            IVeldaniaRepository veldaniaRepository,
            IAnalyticsController analytics) : base(analytics)
        {
            _veldaniaRepository = veldaniaRepository;
            _analytics = analytics;
            // Uses the same dashboard stream as ShowNotSureOption. The brand is mapped for the
            // plan id that is selected when this line runs.
            PartnerBrand = veldaniaRepository.GetDashboardDataObservable()
                .SelectPlan(veldaniaRepository.GetSelectedPlanIid())
                .SelectBrand()
                .MapBrand(brandingHelper);

            // If Consequences or either amount is null, the string is null, and string.Format
            // fills that slot with empty text rather than throwing.
            var monthlySavingsReduction = consequencesRepository.Consequences?.MonthlyDollarsReduction?.ToDollarValueString();
            var monthlyIncomeReduction = consequencesRepository.Consequences?.MonthlyIncomeReduction?.ToDollarValueString();
            var body = string.Format(LocalizedStrings.Consequences_Copy_Body, monthlySavingsReduction, monthlyIncomeReduction);
            // The pattern matches one or more dollar signs or spaces followed by digits with
            // optional commas or dots, so " $1,250.50" is emphasized along with its leading "$ ".
            DescriptionText = new StyleableString(body)
                .SetStyleWithRegex(@"[\$ ]+?(\d+([,\.\d]+)?)", StyleableString.Styles.EmphasizedText);

            // Both rates are formatted once and reused by the question and by both button labels,
            // so all three always show the same values.
            var oldSavingsRate = consequencesRepository.OldSavingsRate.ToPercentValueString();
            var newSavingsRate = consequencesRepository.NewSavingsRate.ToPercentValueString();
            QuestionText = string.Format(LocalizedStrings.Consequences_Call_To_Action, oldSavingsRate, newSavingsRate);
            StayButtonText = string.Format(LocalizedStrings.Consequences_Stay_Button, oldSavingsRate);
            LowerButtonText = string.Format(LocalizedStrings.Consequences_Lower_Button, newSavingsRate);

            // ShouldShowNotSureOption runs again on every dashboard emission.
            ShowNotSureOption = veldaniaRepository.GetDashboardDataObservable().Select(ShouldShowNotSureOption).StartWith(false);
        }

        public void SetUp(ISetupData setupData = null) { }

        public void ViewDidShow() { }

        public void TearDown() { }

        /// <summary>
        /// Takes the same path as the stay button, except that it fires no analytics event.
        /// </summary>
        public void HandleDismissAction()
        {
            // The subject fires before the base navigation event, so NavBackEvent subscribers
            // react first.
            _navBackEvent.OnNext();
            FireNavEvent(NavigationDestinations.Dashboard);
        }

        public void HandleStayButtonPressed()
        {
            _analytics.FireEvent(AnalyticsEvent.ConsequencesStayAtRate);
            _navBackEvent.OnNext();
            FireNavEvent(NavigationDestinations.Dashboard);
        }

        public void HandleLowerButtonPressed()
        {
            _analytics.FireEvent(AnalyticsEvent.ConsequencesLowerRate);
            _navToReviewEvent.OnNext();
            FireNavEvent(NavigationDestinations.SavingsRateReview);
        }

        public void HandleNotSurePressed()
        {
            _analytics.FireEvent(AnalyticsEvent.ConsequencesNotSure);
            _navToCalculatorEvent.OnNext();
            // Passes the Consequences source so the calculator knows which screen opened it.
            FireNavEvent(NavigationDestinations.RetirementOutlookCalculator, RetirementOutlookCalculatorViewModel.NavigationSource.Consequences);
        }

        public void HandleSeeHowPressed()
        {
            _analytics.FireEvent(AnalyticsEvent.ConsequenceSeeWhy);
            _navToSeeHowEvent.OnNext();
            FireNavEvent(NavigationDestinations.RetirementOutlookSeeHow);
        }

        /// <summary>
        /// Returns true only when the selected plan allows Retirement Outlook and the dashboard
        /// also lists that card.
        /// </summary>
        private bool ShouldShowNotSureOption(DashboardModel data)
        {
            var plan = data.SelectPlan(_veldaniaRepository.GetSelectedPlanIid());
            var shouldShowRetirementOutlook = plan.ShouldShowRetirementOutlook;
            var containsRetirementOutlook = data.Cards.Contains(DashboardModel.CardType.RetirementOutlook);

            return shouldShowRetirementOutlook && containsRetirementOutlook;
        }
    }
}
