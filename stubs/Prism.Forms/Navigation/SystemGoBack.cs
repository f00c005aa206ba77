// Stand-in for Prism.Forms' handling of the system back button: pages popped outside the navigation service still get their life cycle.
using System.Runtime.CompilerServices;
using System.Threading;
using Prism.Common;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// When a page leaves without the navigation service (the back button pops a navigation page or closes a
    /// modal page), the page that left gets <see cref="INavigatedAware.OnNavigatedFrom"/> and
    /// <see cref="IDestructible.Destroy"/>, and the page shown again <see cref="INavigatedAware.OnNavigatedTo"/>.
    /// </summary>
    internal static class SystemGoBack
    {
        private static readonly ConditionalWeakTable<NavigationPage, object> watchedNavigationPages = new ConditionalWeakTable<NavigationPage, object>();
        private static int ownNavigations;

        /// <summary>Marks pops made by the navigation service itself until the returned scope is disposed.</summary>
        public static OwnNavigationScope OwnNavigation()
        {
            Interlocked.Increment(ref ownNavigations);
            return new OwnNavigationScope();
        }

        public static void Watch(NavigationPage navigationPage)
        {
            if (watchedNavigationPages.TryGetValue(navigationPage, out _))
            {
                return;
            }
            watchedNavigationPages.Add(navigationPage, null);
            navigationPage.Popped += (sender, args) =>
            {
                if (Volatile.Read(ref ownNavigations) == 0)
                {
                    OnPageLeft(args.Page, ((NavigationPage)sender).CurrentPage);
                }
            };
        }

        public static void OnModalPopped(Page modalPage)
        {
            if (Volatile.Read(ref ownNavigations) == 0)
            {
                OnPageLeft(modalPage, PageUtilities.GetTopPage());
            }
        }

        private static void OnPageLeft(Page leftPage, Page shownPage)
        {
            var parameters = new NavigationParameters();
            PageUtilities.OnNavigatedFrom(PageUtilities.GetVisibleChain(leftPage), parameters);
            PageUtilities.Destroy(PageUtilities.GetPageTree(leftPage));
            if (shownPage != null)
            {
                PageUtilities.OnNavigatedTo(PageUtilities.GetVisibleChain(shownPage), parameters);
            }
        }

        internal readonly struct OwnNavigationScope : System.IDisposable
        {
            public void Dispose()
            {
                Interlocked.Decrement(ref ownNavigations);
            }
        }
    }
}
