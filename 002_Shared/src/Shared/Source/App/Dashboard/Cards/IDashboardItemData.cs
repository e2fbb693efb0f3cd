/*
 * Dashboard card data reports one of five display states, from Loading through to Error.
 */
namespace Shared.Source.App.Dashboard.Cards
{
  public enum DashboardItemState
  {
    Loading,
    Empty,
    Ready,
    Hidden,
    Error
  }

  public interface IDashboardItemData
  {
    DashboardItemState State { get; }
  }
}
