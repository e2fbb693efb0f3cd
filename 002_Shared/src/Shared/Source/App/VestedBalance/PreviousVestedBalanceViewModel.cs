/*
 * Backs a balance screen: the constructor subscribes three replaying subjects to the repository's
 * dashboard, investments and vested-balance streams, and every public observable is derived from
 * them. The dashboard's feature list decides once whether investments and vested balance are
 * requested at all. The same feature list drives the title, the error text and which sections
 * show. A combined error state is built from the first value or failure of the investments and
 * vested-balance data; it feeds both the view bindings and the screen-view analytics event fired
 * from ViewDidShow. Tapping an investment row publishes its id as a navigation event, ignored on
 * repeat until the view shows again.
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
using static Shared.Source.GraphQL.AppModels.InvestmentsModel;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using Shared.Resources.Localization;


namespace Shared.Source.App.VestedBalance
{
    public class PreviousVestedBalanceViewModel : IViewModel
    {
        /// <summary>
        /// Result of the first investments and vested-balance data: FullScreenError when both
        /// failed or were empty, otherwise the one that did, else NoError.
        /// </summary>
        public enum ErrorState
        {
            NoError,
            InvestmentsError,
            VestedBalanceError,
            FullScreenError
        }


        public static string CloseButtonText => LocalizedStrings.Close;
        public static string BackButtonText => LocalizedStrings.Back;
        public static string BalanceBySourceText => LocalizedStrings.Vested_Balance_By_Source;
        public static string YourInvestmentsText => LocalizedStrings.Vested_Balance_Your_Investments;
        public static string InvestmentsErrorMessage => LocalizedStrings.Vested_Balance_Investments_Error;
        public static string FootnoteText => LocalizedStrings.Vested_Balance_Footnote;
        static string VestedBalanceTitle => LocalizedStrings.Vested_Balance_Toolbar_Title;
        static string YourInvestmentsTitle => LocalizedStrings.Vested_Balance_Your_Investments;
        public static string VestedBalanceErrorString => LocalizedStrings.Vested_Balance_Vested_Balance_Error;
        public static string FullScreenErrorString => LocalizedStrings.Vested_Balance_Full_Screen_Error;


        public readonly IObservable<string> PageTitle;
        public readonly IObservable<string> ErrorMessage;
        public readonly IObservable<bool> ShowErrorMessage;
        public readonly IObservable<ErrorState> Error;
        public readonly IObservable<bool> ShowBalanceBySourceList;
        public readonly IObservable<bool> ShowFootNote;
        public IObservable<Unit> InvestmentsDataUpdated { get; }
        public IObservable<Unit> VestedBalanceDataUpdated { get; }
        public readonly IObservable<string> Balance;
        public readonly IObservable<string> BalanceDate;
        public readonly IObservable<IBrand> PartnerBrand;
        public IListDataSource<BalanceListItemViewData> BalanceBySourceList => _balanceBySourceList;
        public IListDataSource<BalanceListItemViewData> LoansList => _loansList;
        public IListDataSource<InvestmentsListItemViewData> InvestmentsList => _investmentsList;
        public IObservable<object> NavigateBackEvent => _navigateBackEvent;
        /// <summary>
        /// Set just before NavigateToDetailEvent fires, so a subscriber handling the event can read
        /// it.
        /// </summary>
        public String SelectedFundId { get; private set; }
        public IObservable<string> NavigateToDetailEvent => _navigateToDetailEvent;


        readonly ListDataSource<BalanceListItemViewData> _balanceBySourceList = new ListDataSource<BalanceListItemViewData>();
        readonly ListDataSource<BalanceListItemViewData> _loansList = new ListDataSource<BalanceListItemViewData>();
        readonly ListDataSource<InvestmentsListItemViewData> _investmentsList = new ListDataSource<InvestmentsListItemViewData>();
        readonly Subject<object> _navigateBackEvent = new Subject<object>();
        readonly Subject<string> _navigateToDetailEvent = new Subject<string>();
        /// <summary>
        /// Capacity-one replay subjects keep the latest value, or the error, so streams subscribed
        /// later still see the result of the single request. This includes each new call of
        /// GetCombinedErrorObservable.
        /// </summary>
        readonly ReplaySubject<DashboardModel> _dashboardData = new ReplaySubject<DashboardModel>(1);
        readonly ReplaySubject<List<IFund>> _investmentsData = new ReplaySubject<List<IFund>>(1);
        readonly ReplaySubject<VestedBalanceModel> _vestedBalanceData = new ReplaySubject<VestedBalanceModel>(1);
        readonly IObservable<List<DashboardModel.FeatureType>> _featuresConfiguration;
        readonly IVeldaniaRepository _veldaniaRepository;
        readonly IAnalyticsController _analytics;
        readonly ILogger _logger;
        readonly string _tag = typeof(VestedBalanceViewModel).FullName;
        /// <summary>
        /// Blocks repeated detail navigation from quick repeated taps; cleared again in
        /// ViewDidShow.
        /// </summary>
        bool _navigationInProgress;


        public PreviousVestedBalanceViewModel(IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper, IAnalyticsController analytics, ILogger logger)
        {
            this._veldaniaRepository = veldaniaRepository;
            this._analytics = analytics;
            this._logger = logger;

            // Get Feature flags
            var dashboardData = _dashboardData.Catch(Observable.Return<DashboardModel>(null)).FilterNonNull();
            // Without dashboard data no feature is on, so the empty lists show the screen's error.
            _featuresConfiguration = _dashboardData.Select(it => it.Features).Catch(Observable.Return(new List<DashboardModel.FeatureType>()));

            // With the vested balance flag on the screen is titled as the vested balance page,
            // otherwise as the investments list.
            PageTitle = _featuresConfiguration.VestedBalanceFlag()
                .Select(vestedBalance => vestedBalance ? VestedBalanceTitle : YourInvestmentsTitle);

            // Cold stream: mapping and SetData run only while something subscribes, once per
            // subscriber per value. A failed request is swallowed and produces no update.
            InvestmentsDataUpdated = _investmentsData.Catch(Observable.Return<List<IFund>>(null))
                .FilterNonNull()
                .Select(MapInvestmentsData)
                .Select(list =>
                {
                    _investmentsList.SetData(list);
                    return Unit.Default;
                });

            VestedBalanceDataUpdated = _vestedBalanceData.Catch(Observable.Return<VestedBalanceModel>(null))
                .FilterNonNull()
                .Select(MapVestedBalanceData)
                .Select(list =>
                {
                    _balanceBySourceList.SetData(list);
                    return Unit.Default;
                });

            // GetSelectedPlanIid is evaluated here, during construction, so these three streams
            // keep following the plan selected at that moment.
            PartnerBrand = dashboardData
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SelectBrand()
                .MapBrand(brandingHelper);

            // Plans whose balance is null emit nothing instead of an empty amount.
            Balance = dashboardData.SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SelectBalance()
                .FilterNonNull()
                .Select(balance => balance.Amount.ToDollarValueString(2));

            BalanceDate = dashboardData.SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SelectBalance()
                .FilterNonNull()
                .Select(balance => balance.PriceDate.ToBalanceDate());

            // Each input of the combined state completes after one value, so the combined stream
            // completes and TakeLast(1) can emit. The states never return to NoError once an error
            // appears, so the last one is the final state. If that final state is NoError, Error
            // completes without emitting.
            Error = GetCombinedErrorObservable().Where(it => it != ErrorState.NoError).TakeLast(1);

            // A full-screen error gets its own text; any other error shows the vested balance
            // error text only when that flag is on. An InvestmentsError with the flag on therefore
            // still yields the vested balance text.
            ErrorMessage = _featuresConfiguration.VestedBalanceFlag()
                .CombineLatest(Error)
                .Select(it =>
                {
                    var (isVestedBalanceFlagOn, error) = it;
                    if (error == ErrorState.FullScreenError)
                        return FullScreenErrorString;
                    return isVestedBalanceFlagOn ? VestedBalanceErrorString : "";
                });


            // Because Error emits only on failure, this stays silent until an error is known. An
            // InvestmentsError alone never shows this message.
            ShowErrorMessage = _featuresConfiguration.VestedBalanceFlag()
                .CombineLatest(Error)
                .Select(it =>
                {
                    var (isVestedBalanceFlagOn, error) = it;

                    if (error == ErrorState.FullScreenError)
                        return true;

                    if (error == ErrorState.VestedBalanceError)
                        return isVestedBalanceFlagOn;

                    return false;
                });


            // StartWith lets the list show as soon as the flag is known, before any data arrives.
            // It is hidden later if vested balance failed or was empty, or on a full-screen error.
            ShowBalanceBySourceList = _featuresConfiguration.VestedBalanceFlag()
                .CombineLatest(Error.StartWith(ErrorState.NoError))
                .Select(it =>
                {
                    var (isVestedBalanceFlagOn, error) = it;

                    if (!isVestedBalanceFlagOn)
                        return false;

                    if (error == ErrorState.FullScreenError)
                        return false;

                    if (error == ErrorState.VestedBalanceError)
                        return false;

                    return true;
                });


            // Unlike the balance list, the footnote stays visible on a VestedBalanceError and
            // hides only on a full-screen error or with the flag off.
            ShowFootNote = _featuresConfiguration.VestedBalanceFlag()
                .CombineLatest(Error.StartWith(ErrorState.NoError))
                .Select(it =>
                {
                    var (isVestedBalanceFlagOn, error) = it;

                    if (!isVestedBalanceFlagOn)
                        return false;

                    if (error == ErrorState.FullScreenError)
                        return false;

                    return true;
                });


            // Runs after _featuresConfiguration is assigned, which the next two calls need. Both
            // of them wait for the first feature list, so their requests start only once dashboard
            // data arrives or fails.
            GetDashboardData();
            GetInvestmentsData();
            GetVestedBalanceData();
        }


        public void SetUp(ISetupData setupData = null)
        {
        }


        public void ViewDidShow()
        {
            // Returning from a detail screen re-enables taps on investment rows.
            _navigationInProgress = false;

            var flagObservable = _featuresConfiguration
                .VestedBalanceFlag()
                .Select(it => it ? AnalyticsEvent.ScreenBalanceBreakdown : AnalyticsEvent.ScreenYourInvestmentsList);

            // The state is not filtered here, so NoError is reported too. The event fires only
            // after both data results and the flag are known. Each call subscribes anew, so every
            // showing fires its own event.
            GetCombinedErrorObservable().TakeLast(1)
                .CombineLatest(flagObservable)
                 .SafeSubscribe(it => FireScreenViewAnalyticsEvent(it.Item1, it.Item2));
        }


        public void TearDown()
        {
        }


        public void HandleDismissAction()
        {
            _navigateBackEvent.OnNext();
        }


        void GetDashboardData()
        {
            _veldaniaRepository.GetDashboardDataObservable()
                .Subscribe(_dashboardData);
        }


        void GetInvestmentsData()
        {
            // Only the first feature list counts. With the flag off an empty list is pushed
            // instead of a request, and GetCombinedErrorObservable treats that as zero
            // investments, giving InvestmentsError.
            _featuresConfiguration.Take(1).InvestmentsFlag().SafeSubscribe(flag =>
            {
                if (!flag)
                {
                    _investmentsData.OnNext(new List<IFund>());
                    return;
                }

                _veldaniaRepository.GetInvestmentsObservable()
                    .Subscribe(_investmentsData);
            });
        }


        void GetVestedBalanceData()
        {
            _featuresConfiguration.Take(1).VestedBalanceFlag().SafeSubscribe(flag =>
            {
                if (!flag)
                {
                    // With the flag off a fresh model stands in for the request, so the error
                    // computation still gets a value and completes.
                    _vestedBalanceData.OnNext(new VestedBalanceModel());
                    return;
                }

                _veldaniaRepository.GetVestedBalanceObservable()
                    .Subscribe(_vestedBalanceData);
            });
        }


        void InvestmentListItemPressed(string investmentId)
        {
            // A second tap before ViewDidShow runs again is dropped.
            if (_navigationInProgress)
                return;

            _navigationInProgress = true;

            SelectedFundId = investmentId;
            _navigateToDetailEvent.OnNext(investmentId);
        }


        IObservable<ErrorState> GetCombinedErrorObservable()
        {
            // Each of these four flags starts false, then takes the first value or failure of its
            // subject; a failure maps to true. Take(1) makes each complete, which lets
            // CombineLatest and the callers' TakeLast(1) finish.
            var investmentsError = _investmentsData
                .Take(1)
                .Select(_ => false)
                .Catch((Exception err) => Observable.Return(true))
                .StartWith(false);

            var investmentsZero = _investmentsData
               .Take(1)
               .Select(it => it.Count == 0)
               .Catch((Exception err) => Observable.Return(true))
               .StartWith(false);

            var vestedBalanceError = _vestedBalanceData
                .Take(1)
                .Select(_ => false)
                .Catch((Exception err) => Observable.Return(true))
                .StartWith(false);

            // Vested balance counts as empty only when both totals are zero and there are no
            // money-type rows; any one non-zero value keeps it valid.
            var vestedBalanceZero = _vestedBalanceData
                .Take(1)
                .Select(it =>
                {
                    var totalVestedIsZero = it.TotalVestedBalance.Equals(decimal.Zero);
                    var totalLoanIsZero = it.TotalLoanBalance.Equals(decimal.Zero);
                    var vestedBalanceListIsEmpty = it.VestedBalanceList.Count == 0;

                    return (totalVestedIsZero && totalLoanIsZero && vestedBalanceListIsEmpty);
                })
                .Catch((Exception err) => Observable.Return(true))
                .StartWith(false);

            return Observable.CombineLatest(investmentsError, investmentsZero, vestedBalanceError, vestedBalanceZero,
                 (investmentError, investmentZero, balanceError, balanceZero) =>
             {
                 // Example: investments arrive as an empty list and vested balance fails, so both
                 // sides are true and the whole screen shows the error. With investments non-empty
                 // it would be VestedBalanceError.
                 if ((investmentError || investmentZero) && (balanceError || balanceZero))
                     return ErrorState.FullScreenError;

                 if (investmentError || investmentZero)
                     return ErrorState.InvestmentsError;

                 if (balanceError || balanceZero)
                     return ErrorState.VestedBalanceError;

                 return ErrorState.NoError;

             });
        }


        List<InvestmentsListItemViewData> MapInvestmentsData(List<IFund> investments)
        {
            // Null funds are dropped; each row's tap callback captures that fund's id and goes
            // through the navigation guard.
            return investments
                .Where(it => it != null)
                .Select((IFund fund) =>
            {
                return new InvestmentsListItemViewData(
                    fund.Name,
                    fund.Balance.ToDollarValueString(2),
                    () => InvestmentListItemPressed(fund.Id)
                );
            }).ToList();
        }

        static List<BalanceListItemViewData> MapVestedBalanceData(VestedBalanceModel vestedBalanceModel)
        {
            // One regular row per money type: total amount, vested amount, the money type name and
            // a localized percent-vested caption.
            var vestedBalanceItems = vestedBalanceModel.VestedBalanceList.Select((VestedBalanceModel.VestedBalanceByMoneyTypes vestedBalance) =>
            {
                return new BalanceListItemViewData(
                    BalanceListItemViewData.ItemStyle.Regular,
                    vestedBalance.Amount.ToDollarValueString(2),
                    vestedBalance.VestedBalance.ToDollarValueString(2),
                    vestedBalance.MoneyTypeName,
                    string.Format(LocalizedStrings.Percent_Vested, vestedBalance.VestedPercentage.ToPercentValueString())
                );
            });

            var totalLoan = new BalanceListItemViewData(
                BalanceListItemViewData.ItemStyle.Red,
                leftText: null,
                rightText: vestedBalanceModel.TotalLoanBalance.ToDollarValueString(2),
                leftAltText: null,
                rightAltText: LocalizedStrings.Outstanding_Loan_Balance
                );

            var totalBalance = new BalanceListItemViewData(
                BalanceListItemViewData.ItemStyle.Bold,
                leftText: vestedBalanceModel.Balance.ToDollarValueString(2),
                rightText: vestedBalanceModel.TotalVestedBalance.ToDollarValueString(2),
                leftAltText: LocalizedStrings.Total_Balance,
                rightAltText: LocalizedStrings.Total_Vested_Balance);

            // Money-type rows come first, then the red loan row, then the bold total row. For
            // example, 3 money types give 5 rows; the two summary rows are always added.
            var balanceList = new List<BalanceListItemViewData>();
            balanceList.AddRange(vestedBalanceItems);
            balanceList.Add(totalLoan);
            balanceList.Add(totalBalance);

            return balanceList;
        }

        void FireScreenViewAnalyticsEvent(ErrorState err, AnalyticsEvent analyticsEvent)
        {
            // Only NoError counts as success; every error state also adds an ErrorSource parameter
            // naming which side failed.
            EventParameter.Value balanceBreakdownStatus = err == ErrorState.NoError ? EventParameter.Value.Success : EventParameter.Value.Failure;
            EventParameter.Value? errorValue = err switch
            {
                ErrorState.InvestmentsError => EventParameter.Value.ErrorInvestmentList,
                ErrorState.VestedBalanceError => EventParameter.Value.ErrorVestedBalance,
                ErrorState.FullScreenError => EventParameter.Value.ErrorBalanceBreakdown,
                _ => null
            };

            // Counts are whatever the data sources hold right now, filled only while the
            // *DataUpdated streams are subscribed. The balance count includes the two summary
            // rows.
            var balanceListCount = _balanceBySourceList.ItemCount();

            var investmentsListCount = _investmentsList.ItemCount();

            var eventParameters = new List<EventParameter>() {
                new EventParameter(EventParameter.Name.BalanceBreakdownStatus, balanceBreakdownStatus),
                new EventParameter(EventParameter.Name.VestedBalanceRowCount, balanceListCount)
            };

            // The investment count is sent only with the investments-list screen event, chosen
            // when the vested balance flag is off.
            if (analyticsEvent == AnalyticsEvent.ScreenYourInvestmentsList)
            {
                eventParameters.Add(new EventParameter(EventParameter.Name.InvestmentCount, investmentsListCount));
            }

            if (errorValue != null)
            {
                eventParameters.Add(new EventParameter(EventParameter.Name.ErrorSource, errorValue.Value));
            }

            _analytics.FireEvent(analyticsEvent, eventParameters.ToArray());
        }
    }
}
