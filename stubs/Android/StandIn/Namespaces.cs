// Stand-in namespaces of Material, AndroidX.Core and Android that the app imports without using a type from them.
namespace Google.Android.Material.Card
{
    internal static class NamespaceMarker
    {
    }
}

namespace Google.Android.Material.Dialog
{
    internal static class NamespaceMarker
    {
    }
}

namespace AndroidX.Core.View
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Provider
{
    internal static class NamespaceMarker
    {
    }
}
