/*
 * Dashboard card view models push data updates through an observable, report a background style,
 * and handle press actions.
 */
using System;

namespace Shared.Source.App.Dashboard.Cards
{
  public enum DashboardItemBackgroundStyle
  {
    ProminentCard,
    RegularCard,
    ClearBackground
  }

  /// <summary>
  /// Because this extends IViewModel, dashboard cards also receive the SetUp, ViewDidShow and
  /// TearDown calls.
  /// </summary>
  public interface IDashboardItemViewModel : Base.IViewModel
  {
    IObservable<IDashboardItemData> DataUpdated { get; }

    DashboardItemBackgroundStyle Style { get; }
    void HandlePressAction();
  }
}
