using System.Linq;
using Newtonsoft.Json.Linq;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.GraphQL.ResponseModels.DashboardResponse;
using Xunit;

namespace Tests
{
    public class AppModelMappingTests
    {
        [Fact]
        public void DashboardReplyMapsToCardsFeaturesAndPlans()
        {
            var data = JObject.Parse(@"{
                configuration: { cards: [ { cardType: 'BALANCE' }, { cardType: 'SAVINGSRATE' } ],
                                 features: [ { featureType: 'VESTEDBALANCES' }, { featureType: 'DEFAULT' } ] },
                plans: { nodes: [ {
                    iID: 7, planName: 'Plan A', status: 'TERMINATED',
                    planAvailabilityInformation: { isInConversion: false, isShutOff: false },
                    planBrand: { brand: 'MUTUAL', fundDisclaimerText: 'disclaimer' },
                    financialSummary: { balance: [ { amount: 1234.5, balanceDate: '2026-11-30T00:00:00Z' } ],
                                        savingsRate: { deferrals: [ { taxType: 'PRETAX' } ] } },
                    retirementOutlook: { isAvailable: true } } ] } }");

            var model = DashboardModel.FromApiData(new DashboardResponse { Data = data.ToObject<Data>() });

            Assert.Equal(new[] { DashboardModel.CardType.Balance, DashboardModel.CardType.SavingsRate }, model.Cards);
            Assert.Equal(new[] { DashboardModel.FeatureType.VestedBalances }, model.Features);
            var plan = model.Plans.Single();
            Assert.Equal(7, plan.IId);
            Assert.Equal(DashboardModel.BrandIdentifier.Mutual, plan.PlanBrand);
            Assert.Equal(DashboardModel.AccountStatus.Terminated, plan.Status);
            Assert.Equal(1234.5m, plan.FinancialSummary.Single().Amount);
            Assert.True(plan.CanViewSavingsRates);
            Assert.True(plan.ShouldShowRetirementOutlook);
        }
    }
}
