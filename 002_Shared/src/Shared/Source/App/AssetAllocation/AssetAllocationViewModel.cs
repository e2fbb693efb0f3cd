/*
 * Coordinates the asset allocation screen. It holds two tab view models, derives the partner brand
 * from a buffered dashboard plan, and sends navigation through the base class. The
 * current-investments tab reports navigation through a callback, which this class turns into its
 * own nav events, attaching an investment id only for detail destinations. The planning button is
 * overridden to decide from this screen's plan data instead of the base class's shared static
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Source.Api;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.GraphQL.AppModels;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Util;
using Shared.Source.Util.DevelopmentFeatureFlags;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.AssetAllocation
{
    public partial class AssetAllocationViewModel : NavigationViewModel, IViewModel
    {
        public readonly List<IViewModel> TabViewModels;
        private readonly IVeldaniaRepository _veldaniaRepository;
        public readonly IObservable<IBrand> PartnerBrand;

        public static string ToolbarTitle => LocalizedStrings.AssetAllocation_Screen_Title.ToUpper();
        public static string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
        public static string BackButtonText => LocalizedStrings.Back;

        /// <summary>
        /// Read from the feature flags on every access rather than cached.
        /// </summary>
        public static bool ShouldDisplayTabs => DevelopmentFeatureFlags.IsEnabled(FeatureFlag.AssetAllocationScreenTabs);

        private readonly ReplaySubject<DashboardModel.Plan> _dashboardData = new ReplaySubject<DashboardModel.Plan>(1);
        
        public AssetAllocationViewModel(IVeldaniaRepository repository, IBrandingHelper brandingHelper, IAnalyticsController analytics) : base(analytics)
        {
            _veldaniaRepository = repository;
            // Derived from the buffered plan in _dashboardData rather than from the repository
            // stream directly.
            PartnerBrand = _dashboardData.SelectBrand().MapBrand(brandingHelper);
            // The callback forwards the id only when it is a string and the destination is one of
            // the two detail screens. For example, (InvestmentsDetail, "a1") becomes
            // FireNavEvent(InvestmentsDetail, "a1"), while (InvestmentsDetail, 5) or (Dashboard,
            // "a1") is sent with no Extra.
            TabViewModels = new List<IViewModel> { new CurrentInvestmentsViewModel(repository, analytics, (dest, id) =>
            {
                if (id is string investmentId && (dest == NavigationDestinations.OriginalInvestmentsDetail || dest == NavigationDestinations.InvestmentsDetail))
                {
                    FireNavEvent(dest, investmentId);
                }
                else
                {
                    FireNavEvent(dest);
                }
            }), new FutureContributionsViewModel() };
            GetDashboardData();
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

        public void HandleCloseButtonPressed()
        {
            FireNavEvent(NavigationDestinations.Dashboard);
        }

        public void HandlePageSelected(int index)
        {
        }

        public override void HandlePlanningButtonPressed()
        {
            // _dashboardData replays its last plan, so this callback runs at once if a plan has
            // already arrived, and otherwise on the first one. The analytics event is fired inside
            // the callback, so nothing is recorded before a plan exists.
            _dashboardData.Select(x => x.ShouldShowRetirementOutlook).SafeSubscribe(showRetirementOutlook =>
            {
                AnalyticsController.FireEvent(AnalyticsEvent.TrayPlanning);
                if (showRetirementOutlook)
                {
                    FireNavEvent(NavigationDestinations.OutlookSalaryGate);
                }
                else
                {
                    FireNavEvent(NavigationDestinations.FinancialLiteracy);
                }
            });
        }
    }
}
