// Stand-in for Rg.Plugins.Popup: namespaces the app imports but uses nothing from.
namespace Rg.Plugins.Popup
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Rg.Plugins.Popup.Events
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}
