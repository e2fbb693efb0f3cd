/*
 * Runs the app's GraphQL queries and mutations through the client supplied by a controller and
 * returns the raw data object as a JObject. Each public method builds a GraphQLRequest from a
 * query string in RequestStrings plus an anonymous variables object. It then routes through
 * MakeRequestApiCall or MakeMutationApiCall into MakeApiCall. MakeApiCall wraps send failures and
 * turns the first response error into an AuthException, MaintenanceWindowException or
 * NetworkException, chosen by its extensions code. Apart from the controller reference, nothing is
 * kept between calls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GraphQL.Client;
using GraphQL.Common.Request;
using GraphQL.Common.Response;
using Newtonsoft.Json.Linq;
using Shared.Source.Api.Auth;
using Shared.Source.Api.Support;
using Shared.Source.GraphQL.Requests;
using Shared.Source.Util;

namespace Shared.Source.Api.Veldania
{
    public class VeldaniaApi : BaseApi, IVeldaniaApi
    {
      #region Constants
        private const string NotAuthenticatedErrorCode = "AuthorizationError";
        private const string MaintenanceErrorCode = "MaintenanceError";
      #endregion                                              
        private readonly IClientController _clientController;

        /// <summary>
        /// Read on every call rather than cached, so a client that is replaced on the controller is
        /// used by the next request.
        /// </summary>
        private IGraphQlClient GraphQlClient => _clientController.GraphQlClient;

        public VeldaniaApi(IClientController clientController)
        {
            _clientController = clientController;
        }

        public async Task<JObject> GetDashboardData(int buildNumber)
        {
            var query = new GraphQLRequest
                {Query = RequestStrings.Dashboard, Variables = new {buildNumberFilter = new {push_build = buildNumber}}};

            return await MakeRequestApiCall(query);
        }

        public async Task<JObject> GetRateOfReturnData(long planIid)
        {
            // Plan queries wrap the single id in an array, e.g. planIid 42 gives planFilter {
            // planIids: [42] }.
            var query = new GraphQLRequest {Query = RequestStrings.RateOfReturn, Variables = new {planFilter = new {planIids = new[] { planIid }}}};

            return await MakeRequestApiCall(query);
        }

        public async Task<JObject> GetActivityHistory(long planIid, int days)
        {
            // The window runs in whole days up to today at local midnight: days 30 gives from =
            // today minus 30 days and to = today, both with zero time of day.
            var from = DateTime.Today.AddDays(-days);
            var query = new GraphQLRequest
                {Query = RequestStrings.ActivityHistory, Variables = new {planFilter = new {planIids = new[] {planIid}}, activityFilter = new {from = from, to = DateTime.Today}}};

            return await MakeRequestApiCall(query);
        }

        public async Task<JObject> GetInvestments(long planIid)
        {
            var query = new GraphQLRequest
                {Query = RequestStrings.Investments, Variables = new {planFilter = new {planIids = new[] {planIid}}, investmentsFilter = new {forceRefresh = true}}};

            return await MakeRequestApiCall(query);
        }

        public async Task<JObject> GetFundDetails(long planIid, string fundId)
        {
            var query = new GraphQLRequest
                {Query = RequestStrings.FundDetails, Variables = new {planFilter = new {planIids = new[] {planIid}}, investmentOptionsFilter = new {fundId = fundId}}};


            return await MakeRequestApiCall(query);
        }

        public async Task<JObject> GetVestedBalance(long planIid)
        {
            var query = new GraphQLRequest {Query = RequestStrings.VestedBalance, Variables = new {planFilter = new {planIids = new[] {planIid}}}};

            return await MakeRequestApiCall(query);
        }
        
        public async Task<JObject> GetSavingsRates(long planIid)
        {
            var query = new GraphQLRequest {Query = RequestStrings.SavingsRate, Variables = new {planFilter = new {planIids = new[] { planIid} }}};

            return await MakeRequestApiCall(query);
        }

        public async Task<JObject> GetRetirementOutlookCardData(long planIid)
        {
            var query = new GraphQLRequest
                {Query = RequestStrings.RetirementOutlookCardData, Variables = new {planFilter = new {planIids = new[] {planIid}}}};

            return await MakeRequestApiCall(query);
        }

        public async Task<JObject> GetRetirementOutlookFullData(long planIid)
        {
            var query = new GraphQLRequest
                {Query = RequestStrings.RetirementOutlookFullData, Variables = new {planFilter = new {planIids = new[] {planIid}}}};

            return await MakeRequestApiCall(query);
        }

        public async Task<JObject> GetRetirementOutlookCalculationData(long planIid,
            GraphQL.AppModels.RetirementOutlookOverrides overrideData = null)
        {
            // A null overrideData sends overrides as null through the null-conditional call
            // instead of throwing.
            var query = new GraphQLRequest
            {
                Query = RequestStrings.RetirementOutlookCalculationData, Variables = new
                {
                    planFilter = new {planIids = new[] {planIid}}, overrides = overrideData?.ToApiData()
                }
            };

            return await MakeRequestApiCall(query);
        }
        
        public async Task<JObject> GetAssetAllocationData(long planIid)
        {
            var query = new GraphQLRequest
                {Query = RequestStrings.AssetAllocations, Variables = new {planFilter = new {planIids = new[] { planIid }}}};

            return await MakeRequestApiCall(query);
        }

        public async Task<JObject> ValidateSavingsRateChanges(GraphQL.AppModels.SavingsRateChange changes, decimal balance)
        {
            // The validation input combines the change data with consequence data derived from the
            // given balance; SaveSavingsRateChanges builds the same input with null consequence
            // data.
            var query = new GraphQLRequest
                {
                    Query = RequestStrings.SavingsRateValidateData,
                    Variables = new
                    {
                        input = changes.ToApiData(changes.ToApiChangesData(),
                            changes.ToApiConsequenceRequestData(balance))
                    }
                };

            return await MakeMutationApiCall(query);
        }

        public async Task<JObject> SaveSavingsRateChanges(GraphQL.AppModels.SavingsRateChange changes)
        {
            var query = new GraphQLRequest
                {Query = RequestStrings.SavingsRateSaveData, Variables = new {input = changes.ToApiData(changes.ToApiChangesData(), null)}};

            return await MakeMutationApiCall(query);
        }

        public async Task<JObject> SaveRetirementOutlookData(long planIid, GraphQL.AppModels.RetirementOutlookOverrides overrideData)
        {
            var query = new GraphQLRequest
                {Query = RequestStrings.RetirementOutlookSaveData, Variables = new {overrides = overrideData.ToApiData(planIid)}};

            return await MakeMutationApiCall(query);
        }


        /// <summary>
        /// Sends no variables; like the other queries it returns only the data object.
        /// </summary>
        public async Task<JObject> GetMinimumVersion()
        {
            var query = new GraphQLRequest
                {Query = RequestStrings.MinimumVersion};

            return await MakeRequestApiCall(query);
        }

        /// <summary>
        /// Mutations and queries differ only in which client method MakeApiCall calls.
        /// </summary>
        private async Task<JObject> MakeMutationApiCall(GraphQLRequest request, bool ignoreErrors = false)
        {
            return await MakeApiCall(request, true, ignoreErrors);
        }

        private async Task<JObject> MakeRequestApiCall(GraphQLRequest request, bool ignoreErrors = false)
        {
            return await MakeApiCall(request, false, ignoreErrors);
        }

        /// <summary>
        /// As in AuthApi, cancellation is wrapped separately from every other send failure, so
        /// callers see the wrapped exceptions instead of client-library ones.
        /// </summary>
        private async Task<JObject> MakeApiCall(GraphQLRequest request, bool isMutation, bool ignoreErrors = false)
        {
            GraphQLResponse graphQlResponse;
            try
            {
                if(isMutation)
                {
                    graphQlResponse = await GraphQlClient.SendMutationAsync(request);
                }
                else
                {
                    graphQlResponse = await GraphQlClient.SendQueryAsync(request);
                }
            }
            catch (OperationCanceledException e)
            {
                throw WrapOperationCanceledException(e);
            }
            catch (Exception e)
            {
                throw WrapNetworkException(e);
            }

            // A null Errors array makes the comparison false, so only a non-empty array throws;
            // only the first error is converted and any others are dropped. With ignoreErrors set,
            // Data is returned even when errors are present.
            if (graphQlResponse.Errors?.Length > 0 && !ignoreErrors)
            {
                throw WrapResponseError(graphQlResponse.Errors.First());
            }

            return graphQlResponse.Data;
        }

        private BaseException WrapResponseError(GraphQLError error)
        {
            var message = error.Message;
            JToken extensions = null;
            // TryGetValue leaves extensions null when there is no "extensions" entry, and the
            // null-conditional calls send a missing dictionary or code to the else branch.
            error.AdditionalEntries?.TryGetValue("extensions", out extensions);
            var code = extensions?["code"]?.ToString();
            BaseException e;
            if(code != null)
            {
                switch(code)
                {
                    case NotAuthenticatedErrorCode:
                        // An authorization code becomes the same AuthException type that AuthApi
                        // throws, with type NotAuthenticated.
                        e = new AuthException(message, AuthException.ExceptionType.NotAuthenticated);
                        break;
                    case MaintenanceErrorCode:
                        // The two extra texts come from message_en and message_es in extensions
                        // and are null when an entry is missing.
                        e = new MaintenanceWindowException(message, VeldaniaApiException.ExceptionType.MaintenanceWindow, null, extensions["message_en"]?.ToString(), extensions["message_es"]?.ToString());
                        break;
                    default:
                        // Any other code, like an error with no code at all, becomes
                        // NetworkException.Other carrying the server's message.
                        e = new NetworkException(message, NetworkException.ExceptionType.Other);
                        break;
                }
            }
            else
            {
                e = new NetworkException(message, NetworkException.ExceptionType.Other);
            }
            return e;
        }
    }
}
