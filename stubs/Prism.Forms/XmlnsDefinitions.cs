// Stand-in for Prism.Forms: the XAML namespace "http://prismlibrary.com" and the namespaces the app only imports.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Services.Dialogs")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation.Xaml")]

namespace Prism.Events
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Prism.AppModel
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Prism.Navigation.TabbedPages
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Prism.Navigation.Xaml
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}
