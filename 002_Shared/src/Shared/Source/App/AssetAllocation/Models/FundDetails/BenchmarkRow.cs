/*
 * Fund-details row for a benchmark; the accessibility label formats Benchmark's plain string, so
 * Benchmark must be set before the label is read.
 */
using Shared.Resources.Localization;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class BenchmarkRow : IFundDetailsListItem, IListDataSourceItem
    {
        public StyleableString Benchmark;

        public ItemType Type => ItemType.BenchmarkRow;

        public string AccessiblityLabel => string.Format(AccessibilityStrings.InvestmentDetail_Benchmark, Benchmark.String);
    }
}
