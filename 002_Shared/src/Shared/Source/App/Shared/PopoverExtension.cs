/*
 * Converts in both directions between the popover attach points for the five asset-allocation
 * categories and the matching top-level category values. For those five pairs the two methods are
 * inverses of each other; they differ only in how they handle any other value.
 */
using Shared.Source.GraphQL.AppModels;

namespace Shared.Source.App.Shared
{
    public static class PopoverExtensions
    {
        /// <summary>
        /// Any attach point other than the five category ones yields null, which lets callers tell
        /// that a popover is not tied to an asset category.
        /// </summary>
        public static AssetAllocationsModel.AssetTopCategory? ToCategoryType(this PopoverAttachTo attachTo)
        {
            switch (attachTo)
            {
                case PopoverAttachTo.AssetAllocationBalancedCategory:
                    return AssetAllocationsModel.AssetTopCategory.Balanced;
                case PopoverAttachTo.AssetAllocationStockCategory:
                    return AssetAllocationsModel.AssetTopCategory.Stock;
                case PopoverAttachTo.AssetAllocationCapPresCategory:
                    return AssetAllocationsModel.AssetTopCategory.Capitalpreservation;
                case PopoverAttachTo.AssetAllocationBondCategory:
                    return AssetAllocationsModel.AssetTopCategory.Bond;
                case PopoverAttachTo.AssetAllocationOtherCategory:
                    return AssetAllocationsModel.AssetTopCategory.Other;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlisted category values fall back to the Other attach point instead of failing, so this
        /// direction always returns an attach point, and converting that back gives Other.
        /// </summary>
        public static PopoverAttachTo ToPopoverAttachPoint(this AssetAllocationsModel.AssetTopCategory type)
        {
            switch (type)
            {
                case AssetAllocationsModel.AssetTopCategory.Balanced:
                    return PopoverAttachTo.AssetAllocationBalancedCategory;
                case AssetAllocationsModel.AssetTopCategory.Bond:
                    return PopoverAttachTo.AssetAllocationBondCategory;
                case AssetAllocationsModel.AssetTopCategory.Capitalpreservation:
                    return PopoverAttachTo.AssetAllocationCapPresCategory;
                case AssetAllocationsModel.AssetTopCategory.Other:
                    return PopoverAttachTo.AssetAllocationOtherCategory;
                case AssetAllocationsModel.AssetTopCategory.Stock:
                    return PopoverAttachTo.AssetAllocationStockCategory;
                default:
                    return PopoverAttachTo.AssetAllocationOtherCategory;
            }
        }
    }
}
