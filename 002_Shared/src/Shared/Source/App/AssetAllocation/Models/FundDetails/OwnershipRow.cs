/*
 * Computes what the ownership row shows from optional text fields: percent of portfolio, future
 * contributions and balance each show only when non-empty. When all three are empty, the main
 * value falls back to the price and its as-of date; otherwise it shows the percent when present.
 * The accessibility label picks one of five formats from the combination of shown parts.
 */
using Shared.Resources.Localization;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class OwnershipRow
    {
        public string Price;
        public string PriceDate;
        public string PercentPortfolio;
        public string FutureContributions;
        public string Balance;
        public string BalanceDate;

        public string PriceOrPercent => GetPriceOrPercent();
        public string PriceOrPercentSubTitle => GetPriceOrPercentSubTitle();
        public bool ShowPercentPortfolio => !string.IsNullOrEmpty(PercentPortfolio);
        public bool ShowFutureContributions => !string.IsNullOrEmpty(FutureContributions);

        public string FutureContributionsSubTitle =>
            ShowFutureContributions
                ? LocalizedStrings.FundDetails_PercentFutureContributions
                : string.Empty;

        public bool ShowBalance => !string.IsNullOrEmpty(Balance);
        /// <summary>
        /// Falls back to the unavailable text both when the balance is hidden and when its date is
        /// missing.
        /// </summary>
        public string BalanceAsOfDate => !ShowBalance || string.IsNullOrEmpty(BalanceDate)
                ? LocalizedStrings.FundDetails_BalanceDate_Unavailable
                : string.Format(LocalizedStrings.FundDetails_Balance_AsOf, BalanceDate);

        /// <summary>
        /// Defaults to visible.
        /// </summary>
        public bool ShowOwnershipRow { get; set; } = true;
        public string AccessibilityLabel
        {
            get
            {
                // Five of the eight combinations have a format; the other three (contributions
                // shown without percent, or percent and contributions without balance) fall
                // through to an empty string.
                if (ShowPercentPortfolio && ShowFutureContributions && ShowBalance)
                {
                    return string.Format(AccessibilityStrings.InvestmentDetail_OwnershipRow, PriceOrPercent,
                        PriceOrPercentSubTitle, FutureContributions, FutureContributionsSubTitle, Balance,
                        BalanceAsOfDate);
                }
                else if (ShowPercentPortfolio && !ShowFutureContributions && ShowBalance)
                {
                    return string.Format(AccessibilityStrings.InvestmentDetail_OwnershipRow_OnlyPortfolioBalance, PriceOrPercent,
                        PriceOrPercentSubTitle, Balance, BalanceAsOfDate);
                }
                else if (ShowPercentPortfolio && !ShowFutureContributions && !ShowBalance)
                {
                    return string.Format(AccessibilityStrings.InvestmentDetail_OwnershipRow_OnlyPortfolio, PriceOrPercent,
                        PriceOrPercentSubTitle);
                }
                else if (!ShowPercentPortfolio && !ShowFutureContributions && ShowBalance)
                {
                    return string.Format(AccessibilityStrings.InvestmentDetail_OwnershipRow_OnlyBalance, Balance,
                        BalanceAsOfDate);
                }
                else if (!ShowPercentPortfolio && !ShowFutureContributions && !ShowBalance)
                {
                    // In the price-only case the format receives the price date first, then the
                    // price.
                    return string.Format(AccessibilityStrings.InvestmentDetail_Price, PriceDate, Price);
                }

                return string.Empty;
            }
        }

        private string GetPriceOrPercent()
        {
            // Example: only Price "12.34" set gives "12.34"; PercentPortfolio "5%" set gives "5%"
            // whatever else is set; only Balance set gives an empty string.
            if (!ShowPercentPortfolio && !ShowFutureContributions && !ShowBalance)
            {
                return Price ?? string.Empty;
            }
            else if (ShowPercentPortfolio)
            {
                return PercentPortfolio;
            }

            return string.Empty;
        }

        private string GetPriceOrPercentSubTitle()
        {
            if (!ShowPercentPortfolio && !ShowFutureContributions && !ShowBalance)
            {
                // A null price yields an empty subtitle even when a price date exists.
                return Price == null ? string.Empty : string.Format(LocalizedStrings.FundDetails_OwnershipRow_Price_AsOfDate, PriceDate);
            }
            else if (ShowPercentPortfolio)
            {
                return LocalizedStrings.FundDetails_PercentPortfolio;
            }

            // Reached when the percent is hidden but contributions or balance show.
            return string.Empty;
        }
    }
}
