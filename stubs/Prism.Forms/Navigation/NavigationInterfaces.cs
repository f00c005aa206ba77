// Stand-in for Prism's navigation contracts (Prism.Navigation in Prism.Core and Prism.Forms).
using System;
using System.Threading.Tasks;
using Prism.Common;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters : IParameters
    {
    }

    /// <summary>Parameters handed to the pages a navigation reaches; a missing key reads as <c>default</c>.</summary>
    public class NavigationParameters : ParametersBase, INavigationParameters
    {
        public NavigationParameters()
        {
        }

        public NavigationParameters(string query)
            : base(query)
        {
        }
    }

    public static class KnownNavigationParameters
    {
        /// <summary>The query key naming the tab a tabbed page opens on (<c>/MainPage?selectedTab=OverviewPage</c>).</summary>
        public const string SelectedTab = "selectedTab";
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    /// <summary>Navigation from the page the service belongs to (or, for the application's own service, from the page shown).</summary>
    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(Uri uri);

        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    /// <summary>A navigation service that knows the page it navigates from.</summary>
    public interface IPageAware
    {
        Page Page { get; set; }
    }

    public interface IInitialize
    {
        /// <summary>Called once, when the navigation has created the page, before it is shown.</summary>
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IDestructible
    {
        /// <summary>Called when the page leaves the navigation for good.</summary>
        void Destroy();
    }

    /// <summary>A master-detail page that says whether its master stays open after a navigation.</summary>
    public interface IMasterDetailPageOptions
    {
        bool IsPresentedAfterNavigation { get; }
    }

    /// <summary>A flyout page that says whether its flyout stays open after a navigation.</summary>
    public interface IFlyoutPageOptions
    {
        bool IsPresentedAfterNavigation { get; }
    }
}
