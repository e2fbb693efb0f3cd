/*
 * Fetches retirement-plan data from the API as JSON, converts each payload into a response object
 * and then into an app model, and keeps most results in one in-memory Cache. Each public getter
 * wraps a private async fetcher in the access controller's ExecuteWithRefreshAndRetry. Most
 * fetchers first look in the cache for the plan whose IId matches the selected plan IId, and call
 * the API only on a miss. The selected IId is stored in the same Cache, so SetSelectedPlanIid must
 * be called before plan-scoped reads. A logout, or InvalidateCache, swaps in a fresh Cache and
 * drops every cached model along with the selected IId.
 */
using System;
using System.Collections.Generic;
using Shared.Source.Session;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Shared.Source.GraphQL.AppModels;
using static Shared.Source.GraphQL.AppModels.ActivityHistoryModel;
using static Shared.Source.GraphQL.AppModels.FundDetailsModel;
using static Shared.Source.GraphQL.AppModels.InvestmentsModel;
using Shared.Source.GraphQL.ResponseModels.ActivityHistoryResponse;
using Shared.Source.GraphQL.ResponseModels.AssetAllocationsResponse;
using Shared.Source.GraphQL.ResponseModels.DashboardResponse;
using Shared.Source.GraphQL.ResponseModels.FundDetailsResponse;
using Shared.Source.GraphQL.ResponseModels.InvestmentsResponse;
using Shared.Source.GraphQL.ResponseModels.MinimumVersionResponse;
using Shared.Source.GraphQL.ResponseModels.ProfileResponse;
using Shared.Source.GraphQL.ResponseModels.RateOfReturnResponse;
using Shared.Source.GraphQL.ResponseModels.RetirementOutlookCalculationDataResponse;
using Shared.Source.GraphQL.ResponseModels.RetirementOutlookCardDataResponse;
using Shared.Source.GraphQL.ResponseModels.RetirementOutlookFullDataResponse;
using Shared.Source.GraphQL.ResponseModels.RetirementOutlookSaveDataResponse;
using Shared.Source.GraphQL.ResponseModels.SavingsRateResponse;
using Shared.Source.GraphQL.ResponseModels.SavingsRateSaveDataResponse;
using Shared.Source.GraphQL.ResponseModels.SavingsRateValidateDataResponse;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using ActivityHistoryData = Shared.Source.GraphQL.ResponseModels.ActivityHistoryResponse.Data;
using AssetAllocationData = Shared.Source.GraphQL.ResponseModels.AssetAllocationsResponse.Data;
using DashboardData = Shared.Source.GraphQL.ResponseModels.DashboardResponse.Data;
using FundDetailsData = Shared.Source.GraphQL.ResponseModels.FundDetailsResponse.Data;
using InvestmentsData = Shared.Source.GraphQL.ResponseModels.InvestmentsResponse.Data;
using MinimumVersionData = Shared.Source.GraphQL.ResponseModels.MinimumVersionResponse.Data;
using ProfileData = Shared.Source.GraphQL.ResponseModels.ProfileResponse.Data;
using RateOfReturnData = Shared.Source.GraphQL.ResponseModels.RateOfReturnResponse.Data;
using RetirementOutlookCalculationData = Shared.Source.GraphQL.ResponseModels.RetirementOutlookCalculationDataResponse.Data;
using RetirementOutlookCardData = Shared.Source.GraphQL.ResponseModels.RetirementOutlookCardDataResponse.Data;
using RetirementOutlookFullData = Shared.Source.GraphQL.ResponseModels.RetirementOutlookFullDataResponse.Data;
using RetirementOutlookSaveData = Shared.Source.GraphQL.ResponseModels.RetirementOutlookSaveDataResponse.Data;
using SavingsRateData = Shared.Source.GraphQL.ResponseModels.SavingsRateResponse.Data;
using SavingsRateSaveData = Shared.Source.GraphQL.ResponseModels.SavingsRateSaveDataResponse.Data;
using SavingsRateValidateData = Shared.Source.GraphQL.ResponseModels.SavingsRateValidateDataResponse.Data;
using VestedBalanceData = Shared.Source.GraphQL.ResponseModels.VestedBalanceResponse.Data;
using IActivityHistoryEntry = Shared.Source.GraphQL.AppModels.ActivityHistoryModel.IActivityHistoryEntry;
using IFund = Shared.Source.GraphQL.AppModels.InvestmentsModel.IFund;
using IPlanFund = Shared.Source.GraphQL.AppModels.FundDetailsModel.IPlanFund;

namespace Shared.Source.Api.Veldania
{
    public class VeldaniaRepository : IVeldaniaRepository
    {
        /// <summary>
        /// Message for the DashboardException thrown when the first plan's first financial summary
        /// has no amount.
        /// </summary>
        private const string NullBalanceMessage = "Null Balance";

        /// <summary>
        /// Day counts passed to the activity-history API. Full and partial results are cached in
        /// separate fields, so a cached 90-day result never answers a 30-day request, and the
        /// reverse.
        /// </summary>
        private const int FullActivityHistoryDays = 90;
        private const int PartialActivityHistoryDays = 30;
        
        private readonly IVeldaniaApi _api;
        private readonly IUserAccessController _userAccess;
        private readonly IVersionProvider _versionProvider;

        /// <summary>
        /// Not readonly because ClearData replaces the whole instance rather than resetting fields
        /// one by one.
        /// </summary>
        private Cache _cache;

        public VeldaniaRepository(IVeldaniaApi api, IUserAccessController userAccess, IVersionProvider versionProvider)
        {
            _api = api;
            _userAccess = userAccess;
            _versionProvider = versionProvider;

            // Hooks the logout event so that the cached account data and the selected plan IId are
            // discarded when the user is logged out.
            _userAccess.UserHasBeenLoggedOutEvent.ObserveOnCurrentThread().SafeSubscribe(OnUserLogOut);

            // A fresh Cache starts with selectedPlanIid at 0, so plan-scoped calls made before
            // SetSelectedPlanIid send IId 0 to the API.
            _cache = new Cache();
        }

        //  Gets the observable for Profile data
        public IObservable<ProfileModel.Plan> GetProfileDataObservable() => _userAccess.ExecuteWithRefreshAndRetry(GetProfileData);

        //  Gets the observable for Dashboard data
        public IObservable<DashboardModel> GetDashboardDataObservable() => _userAccess.ExecuteWithRefreshAndRetry(GetDashboardData);

        //  Gets the observable for Rate of Return data
        public IObservable<decimal?> GetRateOfReturnObservable() => _userAccess.ExecuteWithRefreshAndRetry(GetRateOfReturn);

        //  Gets the observable for Full activity history data
        public IObservable<List<IActivityHistoryEntry>> GetFullActivityHistoryObservable() => _userAccess.ExecuteWithRefreshAndRetry(() => GetActivityHistory(true));

        //  Gets the observable for Partial activity history data
        public IObservable<List<IActivityHistoryEntry>> GetPartialActivityHistoryObservable() => _userAccess.ExecuteWithRefreshAndRetry(() => GetActivityHistory(false));

        //  Gets the observable for Investments data
        public IObservable<List<IFund>> GetInvestmentsObservable() => _userAccess.ExecuteWithRefreshAndRetry(GetInvestments);

        //  Gets the observable for Vested Balance data
        public IObservable<VestedBalanceModel> GetVestedBalanceObservable() => _userAccess.ExecuteWithRefreshAndRetry(GetVestedBalance);

        //  Gets the observable for Savings Rate data
        public IObservable<SavingsRateModel.Plan> GetSavingsRatesObservable() => _userAccess.ExecuteWithRefreshAndRetry(GetSavingsRates);

        //  Gets the observable for Retirement Outlook data
        public IObservable<RetirementOutlookCardModel.Plan> GetRetirementOutlookCardDataObservable() => _userAccess.ExecuteWithRefreshAndRetry(GetRetirementOutlookCardData);

        //  Gets the observable for Retirement Outlook Full data
        public IObservable<RetirementOutlookFullModel.Plan> GetRetirementOutlookFullDataObservable() => _userAccess.ExecuteWithRefreshAndRetry(GetRetirementOutlookFullData);

        //  Gets the observable for Retirement Outlook Calculation data
        public IObservable<RetirementOutlookCalculationModel> GetRetirementOutlookCalculationObservable(RetirementOutlookOverrides overrideData = default) => _userAccess.ExecuteWithRefreshAndRetry(() => GetRetirementOutlookCalculationData(overrideData));

        //  Gets the observable for Fund Details data
        public IObservable<IPlanFund> GetFundDetailsObservable(string fundId) => _userAccess.ExecuteWithRefreshAndRetry(() => GetFundDetails(fundId));
        
        //  Gets the observable for Asset Allocations data
        public IObservable<AssetAllocationsModel.Plan> GetAssetAllocations() => _userAccess.ExecuteWithRefreshAndRetry(GetAssetAllocationsData);

        //  Gets the observable for Validate Savings Rates data
        public IObservable<SavingsRateConsequencesModel> ValidateSavingsRates(SavingsRateChange changes, decimal balance) =>
            _userAccess.ExecuteWithRefreshAndRetry(() => ValidateSavingsRateChanges(changes, balance));

        //  Gets the observable for Save Savings Rates data
        public IObservable<Unit> SaveSavingsRates(SavingsRateChange changes) =>
            _userAccess.ExecuteWithRefreshAndRetry(() => SaveSavingsRateChanges(changes));

        //  Gets the observable for Save Retirement Outlook data
        public IObservable<Unit> SaveRetirementOutlookData(RetirementOutlookOverrides outlookData) =>
            _userAccess.ExecuteWithRefreshAndRetry(() => SaveRetirementOutlookChanges(outlookData));

        //  Gets the available minimum version requirements for the app
        public IObservable<MinimumVersionModel> GetMinimumSupportedVersion()
        {
            // This call skips ExecuteWithRefreshAndRetry and the cache, so it hits the API on
            // every subscription. A null JObject becomes a response with null Data, which is then
            // passed to FromApiData.
            return _api.GetMinimumVersion().ToObservable()
                .Select(responseJObject=>responseJObject?.ToObject<MinimumVersionData>())
                .Select(data=>new MinimumVersionResponse {Data = data})
                .Select(MinimumVersionModel.FromApiData);
        }

        //  Clears the cached dashboard data
        public void InvalidateDashboardResponse()
        {
            // Only the mapped dashboard model is cleared. dashboardJObject and profileResponse
            // stay as they are, and the next GetDashboardData refetches and overwrites the
            // JObject.
            _cache.dashboardResponse = default;
        }

        //  Clears the cached savings rate data
        public void InvalidateSavingsRates()
        {
            // Clearing savings rates also clears the card and full outlook caches, so the next
            // outlook read goes back to the API.
            _cache.savingsRates = default;

            _cache.retirementOutlookCardData = default;
            InvalidateRetirementOutlookFullData();
        }

        //  Clears the cached retirement outlook data (can leave full data as is)
        public void InvalidateRetirementOutlookCardData()
        {
            // Leaves savings rates and the full outlook untouched.
            _cache.retirementOutlookCardData = default;
        }

        //  Clears the cached retirement outlook full data (can leave card data as is)
        public void InvalidateRetirementOutlookFullData()
        {
            _cache.retirementOutlookFullData = default;
        }

        //  Clears the cached response objects
        public void InvalidateCache() => ClearData();

        // selected plan iid
        public void SetSelectedPlanIid(long iId) => _cache.selectedPlanIid = iId;

        //  Gets the selected plan iid after login.
        public long GetSelectedPlanIid() => _cache.selectedPlanIid;

        //  Gets the `dashboard` data.
        private async Task<DashboardModel> GetDashboardData()
        {
            // The cache is not checked against the selected plan here, because the dashboard model
            // holds every plan from a single call.
            if (_cache.dashboardResponse != null) return _cache.dashboardResponse;

            // If the build number does not parse (for example "abc"), TryParse leaves build at 0
            // and 0 is sent to the API.
            int.TryParse(_versionProvider.GetBuildNumber(), out var build);
            // The raw JObject is kept so that GetProfileData can parse profile fields from the
            // same payload without a second request.
            _cache.dashboardJObject = await _api.GetDashboardData(build);

            //  Converts the JToken to the response object
            var dashboardData = _cache.dashboardJObject?.ToObject<DashboardData>();
            var apiResponse = new DashboardResponse {Data = dashboardData};
            // When the JObject is null, the response carries null Data. The verification step then
            // decides whether the mapped model is usable.
            var response = DashboardModel.FromApiData(apiResponse);

            //  Verifies the response has what is needed
            VerifyDashboardResponse(response);

            // The model is cached only after verification passes. If VerifyDashboardResponse
            // throws, the next call fetches again, but dashboardJObject has already been
            // overwritten.
            _cache.dashboardResponse = response;
            return response;
        }

        //  Gets the `profile` data of the selected plan.
        private async Task<ProfileModel.Plan> GetProfileData()
        {
            if (_cache.profileResponse != null)
            {
                // A cache hit requires the selected IId to be among the cached plans. Otherwise
                // the code falls through and rebuilds the profile from the dashboard payload.
                var result = _cache.profileResponse.Plans.FirstOrDefault(it=>it.IId == GetSelectedPlanIid());
                if (result != null)
                {
                    return result;
                }
            }

            // Ensures that dashboardJObject is populated. When the dashboard model is already
            // cached, no request is made and the stored JObject is reused. A dashboard
            // verification failure propagates out of this method.
            await GetDashboardData();

            //  Converts the JToken to the response object
            var data = _cache.dashboardJObject?.ToObject<ProfileData>();
            var apiResponse = new ProfileResponse {Data = data};
            var response = ProfileModel.FromApiData(apiResponse);

            // The whole profile model is replaced, including plans other than the selected one.
            _cache.profileResponse = response;
            // Unlike the other plan-scoped getters, this one matches on the selected IId even
            // after a fresh build. It returns an empty Plan rather than null when that plan is
            // absent.
            return response.Plans.FirstOrDefault(it=>it.IId == GetSelectedPlanIid()) ?? new ProfileModel.Plan();
        }

        //  Verifies the response has what is needed
        private void VerifyDashboardResponse(DashboardModel response)
        {
            // Only the first plan and its first financial summary are checked. An empty Plans list
            // or an empty summary list yields a null amount and throws InvalidBalance.
            var planSummary = response.Plans.FirstOrDefault();
            var initialBalance = planSummary?.FinancialSummary.FirstOrDefault()?.Amount;

            if (initialBalance == null)
            {
                throw new DashboardException(NullBalanceMessage, DashboardException.ExceptionType.InvalidBalance);
            }
        }

        //  Gets the Rate of Return data
        private async Task<decimal?> GetRateOfReturn()
        {
            if (_cache.rateOfReturn != null)
            {
                // Returns the cached rate only for the selected plan. A miss refetches, even when
                // other plans are cached.
                var result = _cache.rateOfReturn.Plans.FirstOrDefault(it=>it.IId == GetSelectedPlanIid());
                if (result != null)
                {
                    return result.RateOfReturn;
                }
            }

            //  Gets the response and converts the JToken to the response object
            var responseJObject = await _api.GetRateOfReturnData(GetSelectedPlanIid());
            var data = responseJObject?.ToObject<RateOfReturnData>();
            var apiResponse = new RateOfReturnResponse {Data = data};
            var response = RateOfReturnModel.FromApiData(apiResponse);

            _cache.rateOfReturn = response;
            // After a fetch, the first plan of the response is returned rather than one matched by
            // IId; the request was made for the selected IId. This is null when no plan came back.
            // The cache is replaced, so rates cached for earlier plans are lost.
            return response.Plans.FirstOrDefault()?.RateOfReturn;
        }

        //  Gets the data for recent activity
        private async Task<List<IActivityHistoryEntry>> GetActivityHistory(bool getFullHistory)
        {
            // The flag picks which cache field to inspect, and the pattern both null-checks it and
            // binds it.
            if ((getFullHistory ? _cache.fullActivityHistory : _cache.partialActivityHistory) is { } activityHistory)
            {
                var result = activityHistory.Plans.FirstOrDefault(it=>it.IId == GetSelectedPlanIid());
                if (result != null)
                {
                    return result.ActivityHistory;
                }
            }

            // For example, getFullHistory true asks for 90 days and false asks for 30.
            var days = getFullHistory ? FullActivityHistoryDays : PartialActivityHistoryDays;
            var responseJObject = await _api.GetActivityHistory(GetSelectedPlanIid(), days);
            var data = responseJObject?.ToObject<ActivityHistoryData>();
            var apiResponse = new ActivityHistoryResponse {Data = data};
            var response = ActivityHistoryModel.FromApiData(apiResponse);

            //  Caches the response
            if (getFullHistory)
            {
                // Only the field for the requested range is replaced. The other range keeps
                // whatever it held, possibly for another plan.
                _cache.fullActivityHistory = response;
            }
            else
            {
                _cache.partialActivityHistory = response;
            }

            // Falls back to an empty list when the response has no plans, so callers never receive
            // null from a fresh fetch.
            return response.Plans.FirstOrDefault()?.ActivityHistory ?? new List<IActivityHistoryEntry>();
        }


        //  Gets the data for recent investments
        private async Task<List<IFund>> GetInvestments()
        {
            if (_cache.investments != null)
            {
                // Same cache check as the other getters: the plan must match the selected IId, or
                // the investments are refetched and the whole cache entry is replaced.
                var result = _cache.investments.Plans.FirstOrDefault(it=>it.IId == GetSelectedPlanIid());
                if (result != null)
                {
                    return result.Funds;
                }
            }

            //  Gets the response and converts the JToken to the response object
            var responseJObject = await _api.GetInvestments(GetSelectedPlanIid());
            var data = responseJObject?.ToObject<InvestmentsData>();
            var apiResponse = new InvestmentsResponse {Data = data};
            var response = InvestmentsModel.FromApiData(apiResponse);

            _cache.investments = response;
            // The first plan in the response is used, with an empty list when there is none.
            return response.Plans.FirstOrDefault()?.Funds ?? new List<IFund>();
        }

        //  Gets the data for fund details
        private async Task<IPlanFund> GetFundDetails(string fundId)
        {
            // Kept outside the cache check so that a cached plan lacking the requested fund can
            // later be extended with the fetched options.
            FundDetailsModel.Plan resultPlan = null;
            if (_cache.fundDetailsModel is { } fundDetails)
            {
                resultPlan = fundDetails.Plans.FirstOrDefault(it=>it.IId == GetSelectedPlanIid());
                // A cache hit needs both the selected plan and a fund with the requested id inside
                // it.
                if (resultPlan?.InvestmentOptions.FirstOrDefault(x=>x.Id == fundId) is { } cachedFund)
                {
                    return cachedFund;
                }
            }

            var responseJObject = await _api.GetFundDetails(GetSelectedPlanIid(), fundId);
            var data = responseJObject?.ToObject<FundDetailsData>();
            var apiResponse = new FundDetailsResponse {Data = data};
            var response = FundDetailsModel.FromApiData(apiResponse);
            // This is null when the response does not contain the requested fund, and that null is
            // what the caller receives.
            var apiFund = response.Plans.FirstOrDefault()?.InvestmentOptions.FirstOrDefault(x=>x.Id == fundId);

            // When the selected plan is already cached, the fetched options are merged into it and
            // the fetched response is not stored. For example, a cached A,B plus a fetched B,C
            // leaves the cached plan as A,B,C.
            if (resultPlan != null)
            {
                response.Plans.FirstOrDefault()?.InvestmentOptions.Let(it =>
                {
                    // Options are compared by Id. A fetched option whose Id is already cached is
                    // skipped, so the cached instance wins over the newer data.
                    resultPlan.InvestmentOptions.AddRange(it.Where(fetchedOption => resultPlan.InvestmentOptions.All(cachedOption=>cachedOption.Id != fetchedOption.Id)));
                });
                return apiFund;
            }
            
            // With no cached plan for the selected IId, the response replaces the whole
            // fund-details cache, discarding funds cached for any other plan.
            _cache.fundDetailsModel = response;
            return apiFund;
        }
        
        //  Gets the data for the vested balance
        private async Task<VestedBalanceModel> GetVestedBalance()
        {
            if (_cache.vestedBalance != null)
            {
                // The vested-balance model holds a single plan, keyed by its PlanIid, so switching
                // plans always triggers a refetch.
                if (_cache.vestedBalance.PlanIid == GetSelectedPlanIid())
                {
                    return _cache.vestedBalance;
                }
            }

            var responseJObject = await _api.GetVestedBalance(GetSelectedPlanIid());
            var data = responseJObject?.ToObject<VestedBalanceData>();
            var apiResponse = new Shared.Source.GraphQL.ResponseModels.VestedBalanceResponse.VestedBalanceResponse {Data = data};
            var response = VestedBalanceModel.FromApiData(apiResponse);

            // Cached without further checks, so a model built from a null payload is also reused
            // for the same plan.
            _cache.vestedBalance = response;
            return response;
        }

        //  Gets the Savings Rate data
        private async Task<SavingsRateModel.Plan> GetSavingsRates()
        {
            if (_cache.savingsRates != null)
            {
                // Lookup by the selected IId. A miss refetches and replaces cached rates for every
                // plan.
                var result = _cache.savingsRates.Plans.FirstOrDefault(it => it.IId == GetSelectedPlanIid());
                if (result != null)
                {
                    return result;
                }
            }

            var responseJObject = await _api.GetSavingsRates(GetSelectedPlanIid());
            var data = responseJObject?.ToObject<SavingsRateData>();
            var apiResponse = new SavingsRateResponse{Data = data};
            var response = SavingsRateModel.FromApiData(apiResponse);

            _cache.savingsRates = response;
            // Returns an empty Plan instead of null when the response holds no plans.
            return response.Plans.FirstOrDefault() ?? new SavingsRateModel.Plan();
        }

        //  Gets the retirement outlook data
        private async Task<RetirementOutlookCardModel.Plan> GetRetirementOutlookCardData()
        {
            if (_cache.retirementOutlookCardData != null)
            {
                // InvalidateSavingsRates also clears this field, so a rate change forces a reload
                // here.
                var result = _cache.retirementOutlookCardData.Plans.FirstOrDefault(it => it.IId == GetSelectedPlanIid());
                if (result != null)
                {
                    return result;
                }
            }

            var responseJObject = await _api.GetRetirementOutlookCardData(GetSelectedPlanIid());
            var data = responseJObject?.ToObject<RetirementOutlookCardData>();
            var apiResponse = new RetirementOutlookCardDataResponse {Data = data};
            var response = RetirementOutlookCardModel.FromApiData(apiResponse);

            _cache.retirementOutlookCardData = response;
            // Takes the first plan of the response, falling back to an empty Plan.
            return response.Plans.FirstOrDefault() ?? new RetirementOutlookCardModel.Plan();
        }

        //  Gets the Retirement Outlook Full data
        private async Task<RetirementOutlookFullModel.Plan> GetRetirementOutlookFullData()
        {
            if (_cache.retirementOutlookFullData != null)
            {
                // Invalidated separately from the card data, but also cleared by
                // InvalidateSavingsRates.
                var result = _cache.retirementOutlookFullData.Plans.FirstOrDefault(it => it.IId == GetSelectedPlanIid());
                if (result != null)
                {
                    return result;
                }
            }

            var responseJObject = await _api.GetRetirementOutlookFullData(GetSelectedPlanIid());
            var data = responseJObject?.ToObject<RetirementOutlookFullData>();
            var apiResponse = new RetirementOutlookFullDataResponse {Data = data};
            var response = RetirementOutlookFullModel.FromApiData(apiResponse);

            _cache.retirementOutlookFullData = response;
            // Takes the first plan of the response, falling back to an empty Plan.
            return response.Plans.FirstOrDefault() ?? new RetirementOutlookFullModel.Plan();
        }

        //  Gets the Retirement Outlook Calculation data
        private async Task<RetirementOutlookCalculationModel> GetRetirementOutlookCalculationData(RetirementOutlookOverrides overrideData = default)
        {
            // The IId is read once so that the request and the model mapping use the same value.
            // The result is never cached, so each call hits the API with the current overrides,
            // which are null when omitted.
            var iid = GetSelectedPlanIid();
            var responseJObject = await _api.GetRetirementOutlookCalculationData(iid, overrideData);
            var data = responseJObject?.ToObject<RetirementOutlookCalculationData>();
            var apiResponse = new RetirementOutlookCalculationDataResponse {Data = data};
            return RetirementOutlookCalculationModel.FromApiData(iid, apiResponse);
        }

        //  Gets the Asset Allocations data
        private async Task<AssetAllocationsModel.Plan> GetAssetAllocationsData()
        {
            // Same cache check as the other getters. A miss refetches and replaces allocations
            // cached for any plan.
            if (_cache.assetAllocations != null)
            {
                var result = _cache.assetAllocations.Plans.FirstOrDefault(it => it.IId == GetSelectedPlanIid());
                if (result != null)
                {
                    return result;
                }
            }

            var responseJObject = await _api.GetAssetAllocationData(GetSelectedPlanIid());
            var data = responseJObject?.ToObject<AssetAllocationData>();
            var apiResponse = new AssetAllocationsResponse {Data = data};
            var response = AssetAllocationsModel.FromApiData(apiResponse);

            _cache.assetAllocations = response;
            // Takes the first plan of the response, falling back to an empty Plan.
            return response.Plans.FirstOrDefault() ?? new AssetAllocationsModel.Plan();
        }

        //  Validates savings rate changes
        private async Task<SavingsRateConsequencesModel> ValidateSavingsRateChanges(SavingsRateChange changes, decimal balance)
        {
            // Not scoped by the selected IId; the change set and the balance are sent as given.
            var responseJObject = await _api.ValidateSavingsRateChanges(changes, balance);
            var data = responseJObject?.ToObject<SavingsRateValidateData>();
            var apiResponse = new SavingsRateValidateDataResponse {Data = data};
            var response = SavingsRateConsequencesModel.FromApiData(apiResponse);

            //  Checks the response
            if (data?.ValidateSavingsRateChangesForEmployee?.IsValid == true)
            {
                return response;
            }

            // Maps the server's validation error to an exception type. An unrecognised error, or
            // none at all, yields a null type, and the exception is still thrown.
            var exceptionType = data?.ValidateSavingsRateChangesForEmployee?.ValidationError switch
            {
                ValidateSetDeferralsErrorType.Requestdatainvalid => VeldaniaApiException.ExceptionType.VerifySavingsRateInvalid,
                ValidateSetDeferralsErrorType.Requestnotallowed => VeldaniaApiException.ExceptionType.VerifySavingsRateNotAllowed,
                ValidateSetDeferralsErrorType.Systemerror => VeldaniaApiException.ExceptionType.VerifySavingsRateOther,
                _ => (VeldaniaApiException.ExceptionType?) null
            };

            throw new VeldaniaApiException("Savings rate validation failed", exceptionType);
        }

        //  Saves savings rate changes
        private async Task<Unit> SaveSavingsRateChanges(SavingsRateChange changes)
        {
            var responseJObject = await _api.SaveSavingsRateChanges(changes);
            var data = responseJObject?.ToObject<SavingsRateSaveData>();
            // The save fails if any plan entry reports Success false, or if the data is null. For
            // example, [true,false] fails, [true,true] succeeds, and an empty list succeeds
            // because it contains no false.
            var updateFailed = data?.UpdateSavingsRateForPlan.Select(it=>it.Success).Contains(false) ?? true;

            if (updateFailed)
            {
                throw new VeldaniaApiException("Savings rate update failed", VeldaniaApiException.ExceptionType.SaveSavingsRateFailed);
            }

            return Unit.Default;
        }

        //  Saves retirement outlook changes
        private async Task<Unit> SaveRetirementOutlookChanges(RetirementOutlookOverrides outlookData)
        {
            var iid = GetSelectedPlanIid();
            var responseJObject = await _api.SaveRetirementOutlookData(iid, outlookData);
            var data = responseJObject?.ToObject<RetirementOutlookSaveData>();
            // A missing payload, a missing result, or Success false or null all count as failure.
            var updateFailed = data?.SaveRetirementOutlookFields?.Success != true;

            if (updateFailed)
            {
                throw new VeldaniaApiException("Retirement outlook update failed", VeldaniaApiException.ExceptionType.SaveOutlookDataFailed);
            }

            // Unit signals completion only; no cache is invalidated here, so callers must
            // invalidate the outlook data themselves if they need fresh reads.
            return Unit.Default;
        }

        //  Clears the account data when the user is logged out
        private void OnUserLogOut(LogoutReason _)
        {
            // The logout reason is ignored; every logout clears the same data.
            ClearData();
        }

        //  Clears the account data
        private void ClearData()
        {
            // Replacing the instance also resets selectedPlanIid to 0, so a plan must be selected
            // again before plan-scoped reads.
            _cache = new Cache();
        }

        //  Holds the cached data
        private class Cache
        {
            //  Dashboard
            public JObject dashboardJObject;
            /// <summary>
            /// Cleared alone by InvalidateDashboardResponse, while dashboardJObject remains
            /// available to GetProfileData.
            /// </summary>
            public DashboardModel dashboardResponse;
            
            //  Profile
            public ProfileModel profileResponse;

            /// <summary>
            /// Stored here rather than on the repository, so it is reset together with the cached
            /// data.
            /// </summary>
            public long selectedPlanIid;

            //  Rate of Return
            public RateOfReturnModel rateOfReturn;

            //  Activity history
            public ActivityHistoryModel fullActivityHistory;
            /// <summary>
            /// Kept separate from the full history because the two are requested with different day
            /// counts.
            /// </summary>
            public ActivityHistoryModel partialActivityHistory;

            //  Investments
            public InvestmentsModel investments;

            //  Vested Balance
            public VestedBalanceModel vestedBalance;

            //  Savings Rate
            public SavingsRateModel savingsRates;

            //  Retirement Outlook
            public RetirementOutlookCardModel retirementOutlookCardData;
            /// <summary>
            /// Cleared independently of the card data, or together with it through
            /// InvalidateSavingsRates.
            /// </summary>
            public RetirementOutlookFullModel retirementOutlookFullData;

            //  AssetAllocations
            public AssetAllocationsModel assetAllocations;

            //  Fund Details
            public FundDetailsModel fundDetailsModel;
        }
    }
}
