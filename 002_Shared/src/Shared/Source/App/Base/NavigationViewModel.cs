/*
 * Gives screen view models a shared navigation tray. Subclasses call FireNavEvent, which pushes a
 * NavigationEventData through a plain Subject exposed as NavEvent, and the three button colour
 * streams are built from that same stream. Where the planning button goes depends on a static flag
 * that CheckRetirementOutlookAvailable updates, so every instance shares that flag. An analytics
 * event is sent before each tray navigation.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util.Extensions;
using Shared.Resources.Localization;

namespace Shared.Source.App.Base
{
    /// <summary>
    /// Base nav type view model -- can toggle between dashboard, invest, and planning
    /// </summary>
    public abstract class NavigationViewModel
    {
        protected readonly IAnalyticsController AnalyticsController;

        public enum ButtonColors
        {
            Blue,
            Grey,
        };

        public static string DashboardLabel => LocalizedStrings.Navigation_Dashboard_Tab_Title;
        public static string InvestmentsLabel => LocalizedStrings.Navigation_Investments_Tab_Title;
        public static string PlanningLabel => LocalizedStrings.Navigation_Planning_Tab_Title;

        public static ButtonColors ActiveTabButtonColor => ButtonColors.Blue;
        public static ButtonColors InactiveTabButtonColor => ButtonColors.Grey;

        public readonly IObservable<ButtonColors> DashboardButtonColor;
        public readonly IObservable<ButtonColors> InvestmentsButtonColor;
        public readonly IObservable<ButtonColors> PlanningButtonColor;

        public IObservable<NavigationEventData> NavEvent => _navEventSubject;
        
        /// <summary>
        /// A plain Subject keeps no history, unlike the ReplaySubjects used for screen data, so nav
        /// events fired before the view subscribes are lost.
        /// </summary>
        private readonly Subject<NavigationEventData> _navEventSubject = new Subject<NavigationEventData>();

        /// <summary>
        /// Static, so one value serves every instance. It starts false, which sends the planning
        /// button to FinancialLiteracy until a plan reporting true arrives.
        /// </summary>
        private static bool _retirementOutlookIsAvailable;
        
        public struct NavigationEventData
        {
            public NavigationDestinations Destination;
            /// <summary>
            /// Null when the one-argument FireNavEvent overload is used. For detail screens it
            /// carries a string investment id.
            /// </summary>
            public object Extra;
        }

        protected NavigationViewModel(IAnalyticsController analytics)
        {
            AnalyticsController = analytics;

            // Each colour stream starts with its default value, then maps every nav event. For
            // example, firing OutlookSalaryGate gives Grey, Grey and Blue for dashboard,
            // investments and planning, while FinancialLiteracy matches none of them and turns all
            // three Grey. StartWith runs for each subscription, so a late subscriber first sees
            // the default colour, not the colour from the last event.
            DashboardButtonColor = NavEvent.Select(it => it.Destination).Select(it => it == NavigationDestinations.Dashboard)
                .Select(it => it ? ActiveTabButtonColor : InactiveTabButtonColor).StartWith(ActiveTabButtonColor);

            InvestmentsButtonColor = NavEvent.Select(it => it.Destination).Select(it => it == NavigationDestinations.AssetAllocation)
                .Select(it => it ? ActiveTabButtonColor : InactiveTabButtonColor).StartWith(InactiveTabButtonColor);

            PlanningButtonColor = NavEvent.Select(it => it.Destination).Select(it => it == NavigationDestinations.RetirementOutlookCalculator || it == NavigationDestinations.OutlookSalaryGate)
                .Select(it => it ? ActiveTabButtonColor : InactiveTabButtonColor).StartWith(InactiveTabButtonColor);
        }

        protected static void CheckRetirementOutlookAvailable(IVeldaniaRepository veldaniaRepository)
        {
            // Looks up the selected plan in each dashboard emission, drops emissions where no plan
            // matches, and stores the latest ShouldShowRetirementOutlook. Each call adds another
            // subscription, and whichever one emits last sets the shared flag.
            veldaniaRepository.GetDashboardDataObservable()
                .Select(it => it.SelectPlan(veldaniaRepository.GetSelectedPlanIid()))
                .FilterNonNull()
                .Select(it => it.ShouldShowRetirementOutlook)
                .SafeSubscribe(it => _retirementOutlookIsAvailable = it);
        }
        /// <summary>
        /// Allows for firing events from data objects (view models)
        /// </summary>
        protected void FireNavEvent(NavigationDestinations destination)
        {
            _navEventSubject.OnNext(new NavigationEventData { Destination = destination });
        }

        /// <summary>
        /// Allows for firing events from data objects (view models)
        /// Currently used for Asset Allocation screen
        /// </summary>
        protected void FireNavEvent(NavigationDestinations destinations, object extra)
        {
            _navEventSubject.OnNext(new NavigationEventData { Destination = destinations, Extra = extra });
        }

        public virtual void HandleDashboardButtonPressed()
        {
            AnalyticsController.FireEvent(AnalyticsEvent.TrayDashboard);
            FireNavEvent(NavigationDestinations.Dashboard);
        }

        public virtual void HandleInvestmentsButtonPressed()
        {
            AnalyticsController.FireEvent(AnalyticsEvent.TrayMyInvestments);
            FireNavEvent(NavigationDestinations.AssetAllocation);
        }

        public virtual void HandlePlanningButtonPressed()
        {
            AnalyticsController.FireEvent(AnalyticsEvent.TrayPlanning);
            // Reads the static flag at the moment of the press, so the result depends on what
            // CheckRetirementOutlookAvailable last stored.
            if (_retirementOutlookIsAvailable)
            {
                FireNavEvent(NavigationDestinations.OutlookSalaryGate);
            }
            else
            {
                FireNavEvent(NavigationDestinations.FinancialLiteracy);
            }
        }
    }
}
