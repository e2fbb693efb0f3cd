/*
 * Contracts that map a dashboard brand identifier to resource ids for colours and an image, plus a
 * text colour and an accessibility name.
 */
using static Shared.Source.GraphQL.AppModels.DashboardModel;

namespace Shared.Source.Util
{
    public interface IBrand
    {
        int ColorResource { get; }

        int ColorResourceDark { get; }

        int ImageResource { get; }

        int TextColor { get; set; }

        string AccessibilityBrandName { get; }
    }

    public interface IBrandingHelper
    {
        IBrand MapBrand(BrandIdentifier brandIdentifier);

        IBrand Default { get; }
    }
}
