/*
 * Popover content made of HTML text plus the asset allocation category, one of five, that it
 * attaches to.
 */
namespace Shared.Source.App.Shared
{
  public enum PopoverAttachTo
  {
    AssetAllocationBalancedCategory,
    AssetAllocationStockCategory,
    AssetAllocationCapPresCategory,
    AssetAllocationBondCategory,
    AssetAllocationOtherCategory,
  }

  /// <summary>
  /// As a struct, PopoverData is copied on assignment, so changing a copy leaves the original
  /// unchanged.
  /// </summary>
  public struct PopoverData
  {
    public PopoverAttachTo AttachTo;
    public string HtmlContent;
  }
}
