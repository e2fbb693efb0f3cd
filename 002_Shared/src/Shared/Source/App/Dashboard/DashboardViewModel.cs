/*
 * Drives the dashboard screen. ViewDidReturn asks the repository for profile and dashboard data.
 * The dashboard handler picks the selected plan, filters the card list by the plan's permissions,
 * and pushes the cards, features and plan into one-slot replay subjects, from which the balance,
 * brand, caret and outlook streams derive. PullDashboardCardsData turns the latest card list into
 * card view models. Each loading card reports its status back into _cardsState, and once none is
 * still NotLoaded and at least one failed, an analytics event lists the failures. Press handlers
 * become navigation events, usually with an analytics event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.App.Dashboard.Cards;
using Shared.Source.App.Dashboard.Cards.ActivityHistory;
using Shared.Source.GraphQL.AppModels;
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using Shared.Source.Util.DevelopmentFeatureFlags;
using static Shared.Source.Api.Veldania.VeldaniaRepositoryExtensions;
using static Shared.Source.Util.Extensions.ObservableExtensions;
using DeferralTaxType = Shared.Source.GraphQL.AppModels.SavingsRateModel.DeferralTaxType;
using static Shared.Source.Util.DevelopmentFeatureFlags.DevelopmentFeatureFlags;

namespace Shared.Source.App.Dashboard
{
    public class DashboardViewModel: NavigationViewModel, IViewModel
    {
        public static string DisclosuresTermsAndConditions => LocalizedStrings.Dashboard_Disclosures_Terms_And_Conditions;
        public static string Cancel => LocalizedStrings.Cancel;
        public static string VestedBalanceButtonAccessibilityString => AccessibilityStrings.Dashboard_VestedBalance_Button;
        public static string ProfileButtonAccessibilityString => AccessibilityStrings.Dashboard_Profile_Button;
        public static string PhoneNumberAccessibilityString => AccessibilityStrings.Phone_Number;

        private readonly string _tag = typeof(DashboardViewModel).FullName;
        public IObservable<string> ShowDisclosuresSheet => _showDisclosuresSheet;
        /// <summary>
        /// A plain Subject keeps nothing, so only views subscribed at the moment of a disclosures
        /// press receive the phone number.
        /// </summary>
        private readonly Subject<string> _showDisclosuresSheet = new Subject<string>();
        public readonly IObservable<IBrand> PartnerBrand;

        public IObservable<string> ParticipantName => _participantName;
        private readonly ReplaySubject<string> _participantName = new ReplaySubject<string>(1);

        public IObservable<List<IDashboardItemViewModel>> CardsData => _cardsData;
        public readonly IObservable<string> BalanceAmount;
        public readonly IObservable<string> BalanceDate;
        public readonly IObservable<string> BalanceAccessibilityLabel;
        private bool _shouldShowRetirementOutlook;
        public readonly IObservable<bool> ShouldShowRetirementOutlook;
        public readonly IObservable<bool> ShouldDisplayBalanceCaret;
        private readonly ILogger _logger;
        private readonly IAnalyticsController _analytics;
        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly ReplaySubject<List<IDashboardItemViewModel>> _cardsData = new ReplaySubject<List<IDashboardItemViewModel>>(1);
        
        /// <summary>
        /// Starts as the localized default and is replaced by the plan's number once dashboard data
        /// arrives. It feeds both the disclosures sheet and the phone dialer.
        /// </summary>
        private string _customerServicePhoneNumber;
        /// <summary>
        /// These three subjects each keep their latest value, so derived streams and Take(1) reads
        /// see the most recent configuration.
        /// </summary>
        private readonly ReplaySubject<List<CardType>> _cardsConfiguration = new ReplaySubject<List<CardType>>(1);
        private readonly ReplaySubject<List<FeatureType>> _featuresConfiguration = new ReplaySubject<List<FeatureType>>(1);
        private readonly ReplaySubject<Plan> _selectedPlan = new ReplaySubject<Plan>(1);
        /// <summary>
        /// Replaced on every card mapping, and it tracks only cards that report a load status.
        /// </summary>
        private Dictionary<CardType, CardLoadStatus> _cardsState = new Dictionary<CardType, CardLoadStatus>();
        private IBrandingHelper _brandingHelper;

        public DashboardViewModel(ILogger logger, IAnalyticsController analytics, IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper)
            : base(analytics)
        {
            _logger = logger;
            _analytics = analytics;
            _veldaniaRepository = veldaniaRepository;
            _brandingHelper = brandingHelper;
            _customerServicePhoneNumber = LocalizedStrings.Default_Customer_Support_Number;

            // Balance, brand and outlook streams all hang off _selectedPlan, so each plan pushed
            // in GetDashboardData updates every one of them.
            var balance = _selectedPlan.SelectBalance().FilterNonNull();
            PartnerBrand = _selectedPlan.SelectBrand().MapBrand(_brandingHelper).AsReplaySubject(1);
            BalanceAmount = balance.Select(data => data.Amount.ToDollarValueString()).AsReplaySubject(1);
            BalanceDate = balance.Select(data => data.PriceDate.ToBalanceDate()).AsReplaySubject(1);
            // CombineLatest emits only after both amount and date have produced a value, then
            // again on each change of either.
            BalanceAccessibilityLabel = BalanceAmount.MapBalanceAccessibilityLabel(BalanceDate).AsReplaySubject(1);

            ShouldDisplayBalanceCaret = _featuresConfiguration.InvestmentsOrVestedBalanceFlag().AsReplaySubject(1);
            // Unlike its neighbours this is not wrapped in AsReplaySubject. Each subscriber
            // subscribes to _selectedPlan directly, which itself replays the latest plan.
            ShouldShowRetirementOutlook = _selectedPlan.Select(x => x.ShouldShowRetirementOutlook);
        }

        /// <summary>
        /// Left empty, so pressing the dashboard button while already on the dashboard does
        /// nothing.
        /// </summary>
        public override void HandleDashboardButtonPressed()
        {
        }

        public void SetUp(ISetupData setupData = null)
        {
            _logger.Debug(_tag, "did set up");
        }

        public void ViewDidShow()
        {
            _analytics.FireEvent(AnalyticsEvent.ScreenDashboard);
        }

        /// <summary>
        /// GetDashboardData runs first, so that PullDashboardCardsData can pick up a card list
        /// pushed synchronously by it.
        /// </summary>
        public void ViewDidReturn()
        {
            GetDashboardData();
            PullDashboardCardsData();
            CheckRetirementOutlookAvailable(_veldaniaRepository);
        }

        public void TearDown()
        {
            _logger.Debug(_tag, "did tear down");
        }

        public void HandleProfileButtonPressed()
        {
            FireNavEvent(NavigationDestinations.Profile);
        }

        public void HandleDisclosuresPressed()
        {
            _analytics.FireEvent(AnalyticsEvent.DisclosuresLink);
            // Before dashboard data has loaded, this is the localized default number.
            _showDisclosuresSheet.OnNext(_customerServicePhoneNumber);
        }

        private void HandleActivityHistoryPressed()
        {
            _logger.Debug(_tag, "did press activity history item");
            FireNavEvent(NavigationDestinations.ActivityHistory);
        }

        private void HandleRetirementOutlookPressed()
        {
            FireNavEvent(NavigationDestinations.RetirementOutlookCalculator);
        }

        public void HandleDisclosuresTermsAndConditionsPressed()
        {
            _analytics.FireEvent(AnalyticsEvent.DisclosuresPrompt, new EventParameter(EventParameter.Name.DisclosuresSelection, "Terms & conditions"));
            FireNavEvent(NavigationDestinations.TermsAndConditions);
        }

        public void HandleDisclosuresPhoneNumberPressed()
        {
            FireNavEvent(NavigationDestinations.PhoneDialer, _customerServicePhoneNumber);
            _analytics.FireEvent(AnalyticsEvent.DisclosuresPrompt, new EventParameter(EventParameter.Name.DisclosuresSelection, _customerServicePhoneNumber));
        }

        public void HandleDisclosuresDismissed()
        {
            _analytics.FireEvent(AnalyticsEvent.DisclosuresPrompt, new EventParameter(EventParameter.Name.DisclosuresSelection, "Cancel"));
        }

        public void HandleBalancePressed()
        {
            // Take(1) reads the stored feature list once, or waits for the first one if none has
            // arrived yet. Nothing happens unless the flag is true. Then AssetAllocationScreen
            // takes priority over VestedPercentageChanges, and the old vested-balance screen is
            // the fallback.
            _featuresConfiguration
            .Take(1)
            .InvestmentsOrVestedBalanceFlag()
            .SafeSubscribe(allow =>
            {
                if (allow)
                {
                    if (IsEnabled(FeatureFlag.AssetAllocationScreen))
                    {
                        FireNavEvent(NavigationDestinations.AssetAllocation);
                    }
                    else if (IsEnabled(FeatureFlag.VestedPercentageChanges))
                    {
                        FireNavEvent(NavigationDestinations.VestedBalance);
                    }
                    else
                    {
                        FireNavEvent(NavigationDestinations.VestedBalanceOld);
                    }
                }
            }
            );
        }

        private void HandleFinancialLiteracyPressed()
        {
            _analytics.FireEvent(AnalyticsEvent.ScreenFinancialLiteracy);
            FireNavEvent(NavigationDestinations.FinancialLiteracy);
        }

        private void HandleRateOfReturnPressed()
        {
            FireNavEvent(NavigationDestinations.RateOfReturn);
        }

        private void HandleSavingsRatePressed(DeferralTaxType type)
        {
            FireNavEvent(NavigationDestinations.SavingsRate, type);
        }

        private void PullDashboardCardsData()
        {
            // Because _cardsConfiguration replays its latest list, Take(1) yields the stored list
            // at once if there is one. Otherwise it waits for the first list GetDashboardData
            // pushes.
            _cardsConfiguration
            .Take(1)
            .Select(MapConfigurationToCardViewModels)
            .SafeSubscribe(data => _cardsData.OnNext(data));
        }

        private void GetDashboardData()
        {
            // A null plan or null first name becomes an empty string, so _participantName never
            // receives null.
            _veldaniaRepository.GetProfileDataObservable()
                               .SafeSubscribe(plan => _participantName.OnNext(plan?.UserFirstName ?? ""));

            _veldaniaRepository.GetDashboardDataObservable()
                               .SafeSubscribe(data =>
                               {
                                   // The selected plan IID is read when data arrives, not when the
                                   // subscription is made.
                                   var iid = _veldaniaRepository.GetSelectedPlanIid(); 
                                   var plan = data.SelectPlan(iid);
                                   if (plan == null)
                                   {
                                       // When no plan matches, nothing below runs, so all subjects
                                       // keep their previous values.
                                       throw new InvalidDataException($"No such plan for IID{iid}");
                                   }

                                   // ToList copies the cards, so the removals below leave
                                   // data.Cards untouched.
                                   var userCards = data.Cards.ToList();
                                   if (!plan.CanViewSavingsRates)
                                   {
                                       // List.Remove drops only the first matching entry.
                                       userCards.Remove(CardType.SavingsRate);
                                   }

                                   // Stored here and checked right below to decide whether the
                                   // RetirementOutlook card stays.
                                   _shouldShowRetirementOutlook = plan.ShouldShowRetirementOutlook;
                                   if (!_shouldShowRetirementOutlook)
                                   {
                                       userCards.Remove(CardType.RetirementOutlook);
                                   }
                                   // The filtered cards are pushed before the plan, so a card
                                   // mapping triggered by this list can run before _selectedPlan
                                   // updates.
                                   _cardsConfiguration.OnNext(userCards);
                                   _featuresConfiguration.OnNext(data.Features);
                                   _customerServicePhoneNumber = plan.CustomerServiceNumber;
                                   _selectedPlan.OnNext(plan);
                               });

        }

        private List<IDashboardItemViewModel> MapConfigurationToCardViewModels(List<CardType> cardData)
        {
            // A null list yields no cards and leaves _cardsState as it was.
            if (null == cardData)
            {
                return new List<IDashboardItemViewModel>();
            }

            var cards = new List<IDashboardItemViewModel>();
            
            // Only the four status-reporting card types that also appear in cardData are tracked.
            // For example, [Balance, RateOfReturn, Disclosure] gives {RateOfReturn: NotLoaded}.
            // Duplicate types collapse to one key.
            _cardsState = new Dictionary<CardType, CardLoadStatus>
            {
                [CardType.RateOfReturn] = CardLoadStatus.NotLoaded,
                [CardType.RecentActivity] = CardLoadStatus.NotLoaded,
                [CardType.SavingsRate] = CardLoadStatus.NotLoaded,
                [CardType.RetirementOutlook] = CardLoadStatus.NotLoaded
            }.Where(card => cardData.Contains(card.Key)).ToDictionary(card => card.Key, card => card.Value);

            // Prominence compares card types with the first entry. With [Balance, SavingsRate],
            // Balance is first but adds no card, so no shown card is prominent.
            var firstCard = cardData.FirstOrDefault();

            foreach(var cardConfig in cardData)
            {
                var isProminent = cardConfig.Equals(firstCard);
                switch (cardConfig)
                {
                    case CardType.Balance:
                        // Balance is now displayed in navbar
                        break;
                    case CardType.RateOfReturn:
                        // The foreach variable is captured fresh on each iteration, so each
                        // callback updates its own card's entry and then re-runs the failure
                        // check.
                        cards.Add(new RateOfReturnItemViewModel(_veldaniaRepository, _analytics, _logger, HandleRateOfReturnPressed, isProminent, status =>
                        {
                            _cardsState[cardConfig] = status;
                            CheckCardLoadStates();
                        }));
                        break;
                    case CardType.SavingsRate:
                        cards.Add(new SavingsRateItemViewModel(_veldaniaRepository, _analytics, _logger, HandleSavingsRatePressed, isProminent, status =>
                        {
                            _cardsState[cardConfig] = status;
                            CheckCardLoadStates();
                        }));
                        break;
                    case CardType.FinancialLiteracyContent:
                        // There is no status callback here, so this card never counts toward load
                        // errors.
                        cards.Add(new FinancialLiteracyItemViewModel(_logger, HandleFinancialLiteracyPressed, isProminent));
                        break;
                    case CardType.RecentActivity:
                        cards.Add(new PartialActivityHistoryItemViewModel(_veldaniaRepository, _analytics, _logger, HandleActivityHistoryPressed, isProminent, status =>
                        {
                            _cardsState[cardConfig] = status;
                            CheckCardLoadStates();
                        }));
                        break;
                    case CardType.RetirementOutlook:
                        cards.Add(new RetirementOutlookItemViewModel(_veldaniaRepository, _analytics, _logger, HandleRetirementOutlookPressed, isProminent, status => {
                            _cardsState[cardConfig] = status;
                            CheckCardLoadStates();
                        }));
                        break;
                    case CardType.Disclosure:
                        // The disclosures card's press leads to HandleDisclosuresPressed, which
                        // raises the disclosures sheet.
                        cards.Add(new DisclosuresItemViewModel(_logger, HandleDisclosuresPressed, isProminent));
                        break;
                }
            }
            return cards;
        }

        private void CheckCardLoadStates()
        {
            // The check waits until every tracked card has reported. Each later report re-runs it,
            // so the event can fire more than once for one mapping.
            if (_cardsState.ContainsValue(CardLoadStatus.NotLoaded))
            {
                return;
            }

            // Despite its name, this is true when no card failed, in which case no event is sent.
            // An empty _cardsState also ends here, since ContainsValue is false and All is true.
            var allCompleted = _cardsState.Values.All(it => it != CardLoadStatus.Failure);

            if (allCompleted)
            {
                return;
            }

            // Example: RateOfReturn Failure and SavingsRate Success gives a count of 1 and a list
            // holding only the rate-of-return parameter name.
            var failedCards = _cardsState
                .Where(kvp => kvp.Value == CardLoadStatus.Failure)
                .Select(kvp => kvp.Key.AnalyticsParameterName())
                .ToArray();

            var failedCardsString = string.Join(", ", failedCards);

            _analytics.FireEvent(AnalyticsEvent.ScreenDashboardCardLoadError,
                new EventParameter(EventParameter.Name.DashboardErrorCount, failedCards.Length),
                new EventParameter(EventParameter.Name.DashboardErrorList, failedCardsString));
        }

        public enum CardLoadStatus
        {
            NotLoaded,
            Success,
            Failure
        }
    }

    internal static class DashboardExtensions
    {
        /// <summary>
        /// Only the four status-tracked card types have names. Any other type maps to an empty
        /// string.
        /// </summary>
        internal static string AnalyticsParameterName(this CardType value)
        {
            switch (value)
            {
                case CardType.RateOfReturn:
                    return EventParameter.Value.DashboardRateOfReturnCard.GetDescription();
                case CardType.RecentActivity:
                    return EventParameter.Value.DashboardRecentActivityCard.GetDescription();
                case CardType.SavingsRate:
                    return EventParameter.Value.DashboardSavingsRateCard.GetDescription();
                case CardType.RetirementOutlook:
                    return EventParameter.Value.DashboardRetirementOutlookCard.GetDescription();
                default:
                    return "";
            }
        }

        internal static IObservable<string> MapBalanceAccessibilityLabel(this IObservable<string> balanceValue, IObservable<string> balanceDate)
        {
            // Example: amount "A" and date "D" give " <button text> A D ." with a leading space
            // and a trailing " .".
            return balanceValue.CombineLatest(balanceDate).Select(balanceInfo => $" {AccessibilityStrings.Dashboard_VestedBalance_Button} {balanceInfo.Item1} {balanceInfo.Item2} .");
        }
    }
}
