/*
 * Extra debug menu entries, including two separators, cache and logout options, and rows for the
 * build number and deployment environment.
 */
using Shared.Source.Api.Veldania;
using Shared.Source.Api.Support;
using Shared.Source.Config;
using Shared.Source.Util;

namespace Shared.Source.App.DebugMenu
{
  enum ExtraOptions
  {
    Separator_1,
    LogOut,
    InvalidateCache,
    ResetBackToDefaults,
    HideFloatingButton,
    InvestmentsDetailsDummyData,
    Separator_2,
    BuildNumber,
    DeploymentEnvironment,
  }
}
