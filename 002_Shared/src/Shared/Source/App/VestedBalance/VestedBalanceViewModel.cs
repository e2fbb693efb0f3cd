/*
 * Builds the vested-balance breakdown screen state: it fetches dashboard data, reads the feature
 * list from it, and then either fetches the vested balance or substitutes a default model when the
 * flag is off. Both results are held in single-item replay subjects, and every public stream is
 * derived from them, so views that subscribe late still receive the latest value. Balance rows are
 * written into two list data sources as a side effect of subscribing to VestedBalanceDataUpdated
 * and LoansDataUpdated. A combined error stream classifies the first vested-balance result as a
 * failure, an all-zero account or normal, and that drives the loading, message and visibility
 * flags and the screen-view analytics event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using static Shared.Resources.Localization.LocalizedStrings;

namespace Shared.Source.App.VestedBalance
{
    public class VestedBalanceViewModel : NavigationViewModel, IViewModel
    {
        /// <summary>
        /// These are expression-bodied, so each access reads the localized string again rather than
        /// caching it at construction.
        /// </summary>
        public static string CloseButtonText => Close;
        public static string BackButtonText => Back;
        public static string BalanceBySourceText => Vested_Balance_By_Source;
        public static string BalanceBySourceAccessibilityText => Vested_Balance_By_Source_Column_Heading_Accessibility;
        public static string VestingHeadingText => Vested_Balance_Vesting_Button;
        public static string VestingHeadingAccessibilityText => Vested_Balance_Vesting_Column_Heading_Button_Accessibility;
        public static string LoansSectionTitle => Total_Vested_Loans_Section_Heading;
        public static string LoansSectionTitleAccessibilityText => Total_Vested_Loans_Section_Heading_Column_Heading_Accessibility;
        public static string FootnoteText => Vested_Balance_Footnote;
        public static string VestedBalanceTitle => Vested_Balance_Toolbar_Title;
        public static string VestedBalanceErrorString => Vested_Balance_Vested_Balance_Error;
        public static string VestedBalanceZeroStateString => Vested_Balance_Zero_State_Message;

        /// <summary>
        /// ErrorMessage and ShowErrorMessage map Error directly, so in the normal case they emit
        /// nothing and the view keeps its initial state.
        /// </summary>
        public readonly IObservable<string> ErrorMessage;
        public readonly IObservable<bool> ShowErrorMessage;
        public readonly IObservable<ErrorState> Error;
        public readonly IObservable<bool> ShowBalanceBySourceList;
        public readonly IObservable<bool> ShowFootNote;

        /// <summary>
        /// These are filled only as a side effect of subscribing to VestedBalanceDataUpdated and
        /// LoansDataUpdated; each emitted model's rows are passed to SetData.
        /// </summary>
        private readonly ListDataSource<BalanceListItemViewData> _balanceBySourceList = new ListDataSource<BalanceListItemViewData>();
        private readonly ListDataSource<BalanceListItemViewData> _loansList = new ListDataSource<BalanceListItemViewData>();
        private readonly Subject<object> _navigateBackEvent = new Subject<object>();
        private readonly Subject<Unit> _navigateToDefinitionsScreen = new Subject<Unit>();
        /// <summary>
        /// Buffer size 1 replays the latest dashboard and vested-balance result to every later
        /// subscriber, including the Take(1) and CombineLatest chains that may attach after a fetch
        /// has finished; an error pushed in is replayed as well.
        /// </summary>
        private readonly ReplaySubject<DashboardModel> _dashboardData = new ReplaySubject<DashboardModel>(1);
        private readonly ReplaySubject<VestedBalanceModel> _vestedBalanceData = new ReplaySubject<VestedBalanceModel>(1);
        private readonly IObservable<List<DashboardModel.FeatureType>> _featuresConfiguration;

        private readonly string _tag = typeof(VestedBalanceViewModel).FullName;
        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IAnalyticsController _analytics;
        private readonly ILogger _logger;

        public VestedBalanceViewModel(IVeldaniaRepository veldaniaRepository,
            IBrandingHelper brandingHelper,
            IAnalyticsController analytics,
            ILogger logger) : base(analytics)
        {
            _veldaniaRepository = veldaniaRepository;
            _analytics = analytics;
            _logger = logger;

            // Catch turns a failed dashboard fetch into a single null that FilterNonNull drops, so
            // the dashboard-derived streams end without raising the error.
            var dashboardData = _dashboardData.Catch(Observable.Return((DashboardModel) null)).FilterNonNull();
            _featuresConfiguration = dashboardData.Select(it => it.Features);

            // Each subscriber runs its own mapping and SetData call; a failed vested-balance fetch
            // is swallowed the same way, so the list keeps whatever it held.
            VestedBalanceDataUpdated = _vestedBalanceData
                .Catch(Observable.Return((VestedBalanceModel) null))
                .FilterNonNull()
                .Select(MapVestedBalanceToBalanceBySource)
                .Select(list =>
                {
                    _balanceBySourceList.SetData(list);
                    return Unit.Default;
                });

            LoansDataUpdated = _vestedBalanceData
                .Catch(Observable.Return((VestedBalanceModel) null))
                .FilterNonNull()
                .Select(MapVestedBalanceToLoans)
                .Select(list =>
                {
                    _loansList.SetData(list);
                    return Unit.Default;
                });

            // GetSelectedPlanIid is evaluated here, once per chain, while the constructor runs.
            PartnerBrand = dashboardData
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SelectBrand()
                .MapBrand(brandingHelper);

            Balance = dashboardData
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SelectBalance()
                .FilterNonNull()
                .Select(balance => balance.Amount.ToDollarValueString());

            BalanceDate = dashboardData
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SelectBalance()
                .FilterNonNull()
                .Select(balance => balance.PriceDate.ToBalanceDate());

            // TakeLast(1) waits for the combined source to complete, which happens once the first
            // vested-balance value or error has arrived. It then emits the final state only if it
            // is a failure or zero state; otherwise Error completes empty.
            Error = GetCombinedErrorObservable()
                .Where(it => it != ErrorState.NoError)
                .TakeLast(1);

            // This starts true and turns false when the by-source list is mapped or an error state
            // is emitted; subscribing here also triggers the SetData side effect of
            // VestedBalanceDataUpdated.
            ShowLoadingState = Observable.Merge(
                    VestedBalanceDataUpdated.Select(_ => false),
                    Error.Select(_ => false))
                .StartWith(true);

            // NoError never passes the filter on Error, but the switch still maps it to an empty
            // string; an unknown enum value throws.
            ErrorMessage = Error.Select(errorState =>
            {
                switch (errorState)
                {
                    case ErrorState.FullScreenError:
                        return VestedBalanceErrorString;
                    case ErrorState.FullScreenZeroStateError:
                        return VestedBalanceZeroStateString;
                    case ErrorState.NoError:
                        return "";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });

            ShowErrorMessage = Error.Select(errorState =>
            {
                switch (errorState)
                {
                    case ErrorState.NoError:
                        return false;
                    case ErrorState.FullScreenError:
                    case ErrorState.FullScreenZeroStateError:
                        return true;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });

            // StartWith(NoError) shows the list and footnote before any result arrives, and hides
            // them only if Error later emits a failure or zero state.
            ShowBalanceBySourceList = Error
                .StartWith(ErrorState.NoError)
                .Select(errorState =>
                {
                    switch (errorState)
                    {
                        case ErrorState.NoError:
                            return true;
                        case ErrorState.FullScreenError:
                        case ErrorState.FullScreenZeroStateError:
                            return false;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                });

            ShowFootNote = Error
                .StartWith(ErrorState.NoError)
                .Select(errorState =>
                {
                    switch (errorState)
                    {
                        case ErrorState.NoError:
                            return true;
                        case ErrorState.FullScreenError:
                        case ErrorState.FullScreenZeroStateError:
                            return false;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                });

            // Sets the LoanHolder user property from the first model only: true when
            // TotalLoanBalance is positive, false for zero or a negative value.
            _vestedBalanceData
                .Take(1)
                .SafeSubscribe(data =>
                {
                    _analytics.SetUserProperty(
                        UserProperty.Name.LoanHolder,
                        data.TotalLoanBalance > 0 ? UserProperty.Value.True : UserProperty.Value.False);
                });

            // The subscriptions above are set up before fetching starts; the vested-balance fetch
            // waits on the dashboard's feature list, which the replay subject supplies even if the
            // dashboard fetch has already finished.
            GetDashboardData();
            GetVestedBalanceData();
        }

        public IObservable<Unit> VestedBalanceDataUpdated { get; }
        public IObservable<Unit> LoansDataUpdated { get; }

        public IListDataSource<BalanceListItemViewData> BalanceBySourceList => _balanceBySourceList;
        public IListDataSource<BalanceListItemViewData> LoansList => _loansList;

        public IObservable<object> NavigateBackEvent => _navigateBackEvent;
        public IObservable<Unit> NavigateToDefinitionsScreen => _navigateToDefinitionsScreen;

        public readonly IObservable<IBrand> PartnerBrand;
        public readonly IObservable<string> Balance;
        public readonly IObservable<string> BalanceDate;

        public IObservable<bool> ShowLoadingState;

        /// <summary>
        /// Nothing is done here; all loading starts in the constructor.
        /// </summary>
        public void SetUp(ISetupData setupData = null) { }

        /// <summary>
        /// Builds a fresh combined-error subscription and reports its final state, NoError
        /// included, once it completes, so the event fires once per call after the first
        /// vested-balance result is available.
        /// </summary>
        public void ViewDidShow()
        {
            GetCombinedErrorObservable().TakeLast(1).SafeSubscribe(it => FireScreenViewAnalyticsEvent(it, AnalyticsEvent.ScreenBalanceBreakdown));
        }

        public void TearDown() { }

        /// <summary>
        /// Emits the back-navigation event, then records the navigation analytics for the
        /// dashboard.
        /// </summary>
        public void HandleDismissAction()
        {
            _navigateBackEvent.OnNext();
            FireNavEvent(NavigationDestinations.Dashboard);
        }

        public void HandleVestingHeadingPressed()
        {
            _navigateToDefinitionsScreen.OnNext(Unit.Default);
            FireNavEvent(NavigationDestinations.VestedBalanceInfo);
        }

        private void GetDashboardData()
        {
            _veldaniaRepository
                .GetDashboardDataObservable()
                .Subscribe(_dashboardData);
        }

        private void GetVestedBalanceData()
        {
            // Only the first feature list is considered. When the vested-balance flag is off, a
            // default-constructed model is pushed instead of calling the repository, so every
            // stream built on _vestedBalanceData still receives a value.
            _featuresConfiguration
                .Take(1)
                .VestedBalanceFlag()
                .SafeSubscribe(flag =>
                {
                    if (!flag)
                    {
                        _vestedBalanceData.OnNext(new VestedBalanceModel());
                        return;
                    }
                    // Subscribing the subject directly forwards the repository's values, errors
                    // and completion into it; the Catch operators downstream turn an error into
                    // the error states.
                    _veldaniaRepository
                        .GetVestedBalanceObservable()
                        .Subscribe(_vestedBalanceData);
                });
        }

        /// <summary>
        /// Each call creates its own pair of Take(1) subscriptions to the replayed vested-balance
        /// data.
        /// </summary>
        private IObservable<ErrorState> GetCombinedErrorObservable()
        {
            // Emits false at once, then false on the first model, or true if the subject has
            // errored.
            var balanceErrorObservable = _vestedBalanceData
                .Take(1)
                .Select(it => false)
                .Catch((Exception err) => Observable.Return(true))
                .StartWith(false);

            // Zero state means the total vested balance and the loan balance both equal 0 and
            // there are no per-source rows; any exception while checking, such as a null list,
            // also yields true.
            var balanceZeroObservable = _vestedBalanceData
                .Take(1)
                .Select(it =>
                {
                    var balanceZeroCheck = it.TotalVestedBalance.Equals(0M);
                    var loanZeroCheck = it.TotalLoanBalance.Equals(0M);
                    var listZeroCheck = it.VestedBalanceList.Count == 0;
                    return balanceZeroCheck && loanZeroCheck && listZeroCheck;
                })
                .Catch((Exception err) => Observable.Return(true))
                .StartWith(false);

            // Failure takes precedence over zero state. After an error both inputs are true,
            // giving FullScreenError. A model with 0 vested, 0 loans and an empty list gives
            // (false, true) and so FullScreenZeroStateError. StartWith makes the first combined
            // value (false, false), which is NoError.
            return Observable.CombineLatest(balanceErrorObservable, balanceZeroObservable, (balanceError, balanceZero) =>
            {
                return balanceError ? ErrorState.FullScreenError :
                    balanceZero ? ErrorState.FullScreenZeroStateError : ErrorState.NoError;
            });
        }

        /// <summary>
        /// Builds one Regular row per money type, showing the amount and the vested amount with
        /// their labels, then appends one Bold total row.
        /// </summary>
        private static List<BalanceListItemViewData> MapVestedBalanceToBalanceBySource(
            VestedBalanceModel vestedBalanceModel)
        {
            // Select is lazy; AddRange below enumerates it, so the per-source rows come before the
            // total row in the returned list.
            var vestedBalanceListItems = vestedBalanceModel.VestedBalanceList.Select(vestedBalance =>
            {
                var amount = vestedBalance.Amount.ToDollarValueString();
                var moneyTypeName = vestedBalance.MoneyTypeName;
                var listItemTitle = $"{moneyTypeName}: {amount}";

                var vestedBalanceString = vestedBalance.VestedBalance.ToDollarValueString();
                var vestingStatus = vestedBalance.VestingStatus.LocalizedName();
                var listItemSubTitle = $"{vestingStatus}: {vestedBalanceString}";

                return new BalanceListItemViewData(
                    style: BalanceListItemViewData.ItemStyle.Regular,
                    leftText: amount,
                    rightText: vestedBalanceString,
                    leftAltText: moneyTypeName,
                    rightAltText: vestingStatus,
                    leftColumnA11y: listItemTitle,
                    accessibility: listItemSubTitle
                );
            });
            var totalBalance = vestedBalanceModel.Balance.ToDollarValueString();
            var balanceTitle = Total_Balance;
            var balanceTitleA11y = $"{balanceTitle}: {totalBalance}";
            var totalVestedBalance = vestedBalanceModel.TotalVestedBalance.ToDollarValueString();
            var totalBalanceDateString = "";
            // When a date is present, the title's placeholder gets a newline followed by the
            // formatted as-of date; otherwise it is filled with an empty string, so the title has
            // no date line.
            if (vestedBalanceModel.VestedBalanceDate is DateTime _)
            {
                totalBalanceDateString =
                    string.Format(Total_Vested_Balance_Without_Loans_And_Date,
                        "\n" + vestedBalanceModel.VestedBalanceDate.ToBalanceDate(Total_Vested_Balance_As_Of_Date));
            }
            else
            {
                totalBalanceDateString =
                    string.Format(Total_Vested_Balance_Without_Loans_And_Date,
                        "");
            }

            // The accessibility text for the total row ends with the footnote, so it is read out
            // together with the total.
            var totalVestedBalanceA11y = $"{totalBalanceDateString}: {totalVestedBalance}. {FootnoteText}";
            var totalVestedBalanceSummaryCell = new BalanceListItemViewData(
                style: BalanceListItemViewData.ItemStyle.Bold, //It is bold in this case
                leftText: totalBalance,
                rightText: totalVestedBalance,
                leftAltText: balanceTitle,
                rightAltText: totalBalanceDateString,
                leftColumnA11y: balanceTitleA11y,
                accessibility: totalVestedBalanceA11y
            );

            var combinedList = new List<BalanceListItemViewData>();
            combinedList.AddRange(vestedBalanceListItems);
            combinedList.Add(totalVestedBalanceSummaryCell);

            return combinedList;
        }

        /// <summary>
        /// Returns no rows when the loan balance is exactly 0, which leaves the loans section
        /// empty; otherwise it returns two rows: the outstanding loan balance and the balance after
        /// repayment.
        /// </summary>
        private static List<BalanceListItemViewData> MapVestedBalanceToLoans(VestedBalanceModel vestedBalanceModel)
        {
            if (vestedBalanceModel.TotalLoanBalance == 0)
            {
                return new List<BalanceListItemViewData>();
            }

            var loanBalance = vestedBalanceModel.TotalLoanBalance.ToDollarValueString();

            var loanBalanceTitle = Outstanding_Loan_Balance;
            var loanBalanceTitleWithAmount = $"{loanBalanceTitle}: {loanBalance}";
            var loansSummaryCell = new BalanceListItemViewData(
                style: BalanceListItemViewData.ItemStyle.Regular,
                leftText: null,
                rightText: loanBalance,
                leftAltText: null,
                rightAltText: loanBalanceTitle,
                leftColumnA11y: null,
                accessibility: loanBalanceTitleWithAmount
            );

            // BalanceAfterLoanRepayment may be null; in that case the row's value is null and its
            // accessibility text ends after the colon.
            var remainingBalance = vestedBalanceModel.BalanceAfterLoanRepayment?.ToDollarValueString();
            var totalLoanBalanceTitle = Total_Vested_Balance_With_Loans;
            var totalLoanBalanceTitleWithAmount = $"{totalLoanBalanceTitle}: {remainingBalance}";
            var totalLoansSummaryCell = new BalanceListItemViewData(
                style: BalanceListItemViewData.ItemStyle.Regular,
                leftText: null,
                rightText: remainingBalance,
                leftAltText: null,
                rightAltText: totalLoanBalanceTitle,
                leftColumnA11y: null,
                accessibility: totalLoanBalanceTitleWithAmount
            );

            return new List<BalanceListItemViewData>
            {
                loansSummaryCell,
                totalLoansSummaryCell
            };
        }

        /// <summary>
        /// Status is Success only for NoError. ErrorSource is added only for FullScreenError, so a
        /// zero state is reported as Error with no source. The row count is whatever the by-source
        /// list holds at that moment; with three money types mapped that is 4, because the total
        /// row is included.
        /// </summary>
        private void FireScreenViewAnalyticsEvent(ErrorState err, AnalyticsEvent analyticsEvent)
        {
            var status = err == ErrorState.NoError
                ? EventParameter.Value.Success
                : EventParameter.Value.Error;
            EventParameter.Value? errSource = err == ErrorState.FullScreenError ? EventParameter.Value.ErrorBalanceBreakdown : null;
            var rowCount = _balanceBySourceList.ItemCount();

            var analyticParams = new List<EventParameter>() {
                new EventParameter(EventParameter.Name.BalanceBreakdownStatus, status),
                new EventParameter(EventParameter.Name.VestedBalanceRowCount, rowCount)
            };
            if (errSource != null)
            {
                analyticParams.Add(new EventParameter(EventParameter.Name.ErrorSource, (EventParameter.Value) errSource));
            }

            _analytics.FireEvent(analyticsEvent, analyticParams.ToArray());
        }

        /// <summary>
        /// Result of GetCombinedErrorObservable: FullScreenError when the vested-balance data
        /// failed, and FullScreenZeroStateError when the balances are all zero and there are no
        /// per-source rows.
        /// </summary>
        public enum ErrorState
        {
            NoError,
            FullScreenError,
            FullScreenZeroStateError
        }
    }
}
