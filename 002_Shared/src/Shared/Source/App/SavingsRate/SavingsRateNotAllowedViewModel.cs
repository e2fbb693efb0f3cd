/*
 * View model for a screen that shows a fixed header and footer message, the pending savings rate
 * items and the selected plan's branding, and offers only an OK button. The item array and the
 * plan id are read once, in the constructor, and are not refreshed later. PartnerBrand is the one
 * part that follows new dashboard data as it arrives. Pressing OK pushes a signal on NavBackEvent
 * so the screen can be closed. The lifecycle methods only write debug log lines.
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
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.SavingsRate
{
    public class SavingsRateNotAllowedViewModel : IViewModel
    {
        public static readonly string Title = LocalizedStrings.Savings_Rate_Screen_Title;
        public static readonly string HeaderText = "*FIXME* Your plan does not support Savings Rate updates online";
        public static readonly string FooterText = "*FIXME* You need to contact your plan sponsor to update your rate";
        public static readonly string OkButtonText = LocalizedStrings.OK.ToUpper();
        
        
        /// <summary>
        /// The full type name, used as the tag for every debug log line this view model writes.
        /// </summary>
        private readonly string _tag = typeof(SavingsRateNotAllowedViewModel).FullName;

        public IObservable<Unit> NavBackEvent => _navBackEvent;
        /// <summary>
        /// A plain Subject with no replay, so a subscriber that attaches after OK was pressed does
        /// not see that press.
        /// </summary>
        private readonly Subject<Unit> _navBackEvent = new Subject<Unit>();

        private readonly ILogger _logger;
        private readonly IVeldaniaRepository _veldaniaRepository;

        public readonly IObservable<SavingsRateItemViewData[]> ItemData;
        public readonly IObservable<IBrand> PartnerBrand;

        public SavingsRateNotAllowedViewModel(
            IVeldaniaRepository veldaniaRepository,
            ISavingsRateChangeRepository savingsRateChangeRepository,
            IBrandingHelper brandingHelper,
            ILogger logger)
        {
            _logger = logger;
            _veldaniaRepository = veldaniaRepository; 
            // The selected plan id is read once here, so PartnerBrand keeps following that plan
            // even if the selection changes later. New dashboard data for that plan still produces
            // a new brand.
            PartnerBrand = _veldaniaRepository.GetDashboardDataObservable().SelectPlan(_veldaniaRepository.GetSelectedPlanIid()).SelectBrand().MapBrand(brandingHelper);
            // GetSavingsRateChanges is called now, not on subscription, so ItemData holds one
            // snapshot array. Observable.Return gives that same array to each subscriber and then
            // completes.
            ItemData = Observable.Return(
                savingsRateChangeRepository.GetSavingsRateChanges().SavingsRates
                    .Select(SavingsRateUtil.MapSavingsRateToItemData).ToArray()
            );
        }

        public void SetUp(ISetupData setupData = null)
        {
            _logger.Debug(_tag, "SetUp");
        }

        public void ViewDidShow() {
            _logger.Debug(_tag, "ViewDidShow");
        }

        public void TearDown() {
            _logger.Debug(_tag, "TearDown");
        }
        
        /// <summary>
        /// Has no guard against repeated presses: each press emits one more NavBackEvent.
        /// </summary>
        public void HandleOkButtonPressed() {
            _navBackEvent.OnNext(Unit.Default);
        }
    }
}
