using Shared.Source.App.SavingsRate;
using Shared.Source.GraphQL.AppModels;
using Xunit;

namespace Tests
{
    public class StringResourceTests
    {
        [Fact]
        public void SavingsRateCardLabelIsFormattedFromTheResources()
        {
            var entry = new FormattedSavingsRateCardEntry(SavingsRateModel.DeferralTaxType.PreTax, percentAmount: 0.06m);

            Assert.Equal("6<small>%</small>", entry.AmountHtml);
            Assert.Equal("You are saving 6% of your pay as <b>pre-tax</b>.", entry.CopyHtml);
        }
    }
}
