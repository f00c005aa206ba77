// Stand-in for Xamarin.CommunityToolkit: namespaces the app imports but uses nothing from (it defines no TranslateExtension: the app has its own).
namespace Xamarin.CommunityToolkit.Extensions
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.Core
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}
