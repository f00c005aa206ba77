// Stand-in for Prism.Forms' PageNavigationService: navigation by address over Xamarin.Forms pages, with the view-model life cycle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Navigates from <see cref="Page"/> (from the page shown when the service belongs to the application).
    /// An address is segments separated by '/', each a page name with an optional query:
    /// <list type="bullet">
    /// <item>a leading '/' makes it absolute: the first page becomes the application's main page and every page
    /// shown before is destroyed;</item>
    /// <item>a page goes onto the navigation page it follows (or that holds the page navigated from), a
    /// master-detail page's next segment becomes its detail, anything else (navigation pages, popups, pages
    /// outside a navigation page) is shown modally;</item>
    /// <item><c>selectedTab=Name</c> selects that tab of a tabbed page; the query and the parameters given reach
    /// every new page.</item>
    /// </list>
    /// New pages get their view models, then <see cref="IInitialize.Initialize"/>; the pages left get
    /// <see cref="INavigatedAware.OnNavigatedFrom"/>, the pages reached <see cref="INavigatedAware.OnNavigatedTo"/>,
    /// and pages that go away <see cref="IDestructible.Destroy"/>.
    /// </summary>
    public class PageNavigationService : INavigationService, IPageAware
    {
        public PageNavigationService(IContainerProvider container)
        {
            Container = container;
        }

        protected IContainerProvider Container { get; }

        /// <summary>The page navigated from; null for the application's own service.</summary>
        public Page Page { get; set; }

        public Task<INavigationResult> NavigateAsync(string name)
        {
            return NavigateAsync(name, null);
        }

        public Task<INavigationResult> NavigateAsync(Uri uri)
        {
            return NavigateAsync(uri, null);
        }

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters)
        {
            return NavigateAsync(uri.IsAbsoluteUri ? uri.PathAndQuery : uri.OriginalString, parameters);
        }

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            try
            {
                using (SystemGoBack.OwnNavigation())
                {
                    await NavigateInternalAsync(name, parameters ?? new NavigationParameters());
                }
                return new NavigationResult { Success = true };
            }
            catch (Exception exception)
            {
                Console.WriteLine($"[navigation] {name} failed: {exception.Message}");
                return new NavigationResult { Success = false, Exception = exception };
            }
        }

        public Task<INavigationResult> GoBackAsync()
        {
            return GoBackAsync(null);
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            try
            {
                bool wentBack;
                using (SystemGoBack.OwnNavigation())
                {
                    wentBack = await GoBackInternalAsync(parameters ?? new NavigationParameters());
                }
                return new NavigationResult { Success = wentBack };
            }
            catch (Exception exception)
            {
                Console.WriteLine($"[navigation] back failed: {exception.Message}");
                return new NavigationResult { Success = false, Exception = exception };
            }
        }

        /// <summary>Pops the navigation page that holds <see cref="Page"/> down to its first page.</summary>
        public async Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters)
        {
            try
            {
                parameters = parameters ?? new NavigationParameters();
                var navigationPage = FindNavigationPage(Page ?? PageUtilities.GetCurrentPage());
                if (navigationPage == null || navigationPage.Navigation.NavigationStack.Count < 2)
                {
                    return new NavigationResult { Success = false };
                }
                var popped = navigationPage.Navigation.NavigationStack.Skip(1).SelectMany(PageUtilities.GetPageTree).ToList();
                var leaving = PageUtilities.GetTargets<INavigatedAware>(PageUtilities.GetVisibleChain(navigationPage.CurrentPage));
                var destroying = PageUtilities.GetTargets<IDestructible>(popped);
                foreach (var target in leaving)
                {
                    target.OnNavigatedFrom(parameters);
                }
                using (SystemGoBack.OwnNavigation())
                {
                    await navigationPage.PopToRootAsync(false);
                }
                foreach (var target in destroying)
                {
                    target.Destroy();
                }
                PageUtilities.OnNavigatedTo(PageUtilities.GetVisibleChain(navigationPage.CurrentPage), parameters);
                return new NavigationResult { Success = true };
            }
            catch (Exception exception)
            {
                Console.WriteLine($"[navigation] back to root failed: {exception.Message}");
                return new NavigationResult { Success = false, Exception = exception };
            }
        }

        /// <summary>
        /// Pops modal pages from the top while <paramref name="shouldPop"/> says so; the page then shown gets
        /// <see cref="INavigatedAware.OnNavigatedTo"/> with <paramref name="parameters"/> when anything was popped.
        /// </summary>
        public async Task<INavigationResult> PopModalPagesAsync(Func<Page, bool> shouldPop, INavigationParameters parameters, bool animated)
        {
            try
            {
                parameters = parameters ?? new NavigationParameters();
                var poppedAny = false;
                while (true)
                {
                    var top = TopModalPage();
                    if (top == null || !shouldPop(top))
                    {
                        break;
                    }
                    var leaving = PageUtilities.GetTargets<INavigatedAware>(PageUtilities.GetVisibleChain(top));
                    var destroying = PageUtilities.GetTargets<IDestructible>(PageUtilities.GetPageTree(top));
                    foreach (var target in leaving)
                    {
                        target.OnNavigatedFrom(parameters);
                    }
                    using (SystemGoBack.OwnNavigation())
                    {
                        await PopModalAsync(top, animated);
                    }
                    foreach (var target in destroying)
                    {
                        target.Destroy();
                    }
                    poppedAny = true;
                }
                if (poppedAny)
                {
                    PageUtilities.OnNavigatedTo(PageUtilities.GetVisibleChain(PageUtilities.GetTopPage()), parameters);
                }
                return new NavigationResult { Success = true };
            }
            catch (Exception exception)
            {
                Console.WriteLine($"[navigation] closing pages failed: {exception.Message}");
                return new NavigationResult { Success = false, Exception = exception };
            }
        }

        /// <summary>Whether the page may go onto a navigation page's stack; other pages are shown modally.</summary>
        protected virtual bool CanBePushed(Page page)
        {
            return !(page is NavigationPage);
        }

        protected virtual Task PushModalAsync(Page page, bool animated)
        {
            return Application.Current.MainPage.Navigation.PushModalAsync(page, animated);
        }

        /// <summary>Removes <paramref name="page"/>, the top of the modal stack.</summary>
        protected virtual Task PopModalAsync(Page page, bool animated)
        {
            return Application.Current.MainPage.Navigation.PopModalAsync(animated);
        }

        /// <summary>Creates the page registered under <paramref name="name"/> (else the application's page class of that name) with its view models.</summary>
        protected virtual Page CreatePage(string name)
        {
            // An unregistered name falls back to FindPageTypeByName, which picks the one
            // non-abstract Page class of that name in the application's assembly. Prism itself has
            // no such fallback: navigating to a name that was never registered fails there.
            var pageType = PageNavigationRegistry.GetPageType(name) ?? FindPageTypeByName(name)
                ?? throw new KeyNotFoundException($"No page is registered for navigation under the name '{name}'.");
            var page = (Page)Container.Resolve(pageType);
            PageUtilities.AutowireViewModels(page);
            return page;
        }

        private static Type FindPageTypeByName(string name)
        {
            var assembly = Application.Current?.GetType().Assembly;
            if (assembly == null)
            {
                return null;
            }
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                types = exception.Types.Where(type => type != null).ToArray();
            }
            var matches = types.Where(type => type.Name == name && typeof(Page).IsAssignableFrom(type) && !type.IsAbstract).Take(2).ToList();
            return matches.Count == 1 ? matches[0] : null;
        }

        private async Task NavigateInternalAsync(string address, INavigationParameters parameters)
        {
            address = (address ?? string.Empty).Trim();
            var isAbsolute = address.StartsWith("/", StringComparison.Ordinal);
            var segments = address.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
            {
                throw new ArgumentException("The navigation address names no page.", nameof(address));
            }
            var origin = isAbsolute ? null : Page ?? PageUtilities.GetCurrentPage();
            isAbsolute = isAbsolute || origin == null;

            var previousTop = PageUtilities.GetTopPage();
            // In this stub, leaving pages are never asked through IConfirmNavigation or
            // IConfirmNavigationAsync, neither here nor when going back. Prism asks them and
            // cancels the navigation when CanNavigate returns false.
            var leaving = PageUtilities.GetTargets<INavigatedAware>(PageUtilities.GetVisibleChain(previousTop));
            var previousPages = isAbsolute ? AllShownPages() : new List<Page>();
            var destroying = PageUtilities.GetTargets<IDestructible>(previousPages);

            var arrived = new List<(Page Page, INavigationParameters Parameters)>();
            Page context = origin;
            for (var index = 0; index < segments.Length; index++)
            {
                var segment = segments[index];
                var queryStart = segment.IndexOf('?');
                var name = queryStart < 0 ? segment : segment.Substring(0, queryStart);
                var segmentParameters = new NavigationParameters(queryStart < 0 ? null : segment.Substring(queryStart));
                foreach (var parameter in parameters)
                {
                    segmentParameters.Add(parameter.Key, parameter.Value);
                }

                var page = CreatePage(name);
                SelectTab(page, segmentParameters);
                // Only IInitialize runs on the new pages here; Prism also awaits IInitializeAsync
                // on the pages and their view models.
                PageUtilities.Initialize(PageUtilities.GetPageTree(page), segmentParameters);
                if (index == 0)
                {
                    foreach (var target in leaving)
                    {
                        target.OnNavigatedFrom(segmentParameters);
                    }
                }

                if (index == 0 && isAbsolute)
                {
                    await ReplaceMainPageAsync(page);
                }
                else
                {
                    await PlaceAsync(context, page);
                }
                arrived.Add((page, segmentParameters));
                context = page;
            }

            foreach (var target in destroying)
            {
                target.Destroy();
            }
            // Each new page and the pages shown inside it (up to the next new page) get their own segment's parameters.
            var reached = new HashSet<object>(ReferenceEqualityComparer.Instance);
            for (var index = 0; index < arrived.Count; index++)
            {
                var nextPage = index + 1 < arrived.Count ? arrived[index + 1].Page : null;
                var shownPages = PageUtilities.GetVisibleChain(arrived[index].Page).TakeWhile(page => page != nextPage);
                foreach (var target in PageUtilities.GetTargets<INavigatedAware>(shownPages))
                {
                    if (reached.Add(target))
                    {
                        target.OnNavigatedTo(arrived[index].Parameters);
                    }
                }
            }
        }

        /// <summary>Puts <paramref name="page"/> after <paramref name="context"/>, as the address implies.</summary>
        private async Task PlaceAsync(Page context, Page page)
        {
            if (context is NavigationPage contextNavigationPage && CanBePushed(page))
            {
                // Every push, detail change and modal page here is made without animation, unlike
                // Prism, whose navigation animates unless told otherwise.
                await contextNavigationPage.PushAsync(page, false);
                return;
            }
            if (context is FlyoutPage flyoutPage && (page is NavigationPage || CanBePushed(page)))
            {
                flyoutPage.Detail = page;
                flyoutPage.IsPresented = (context as IFlyoutPageOptions)?.IsPresentedAfterNavigation
                    ?? (context as IMasterDetailPageOptions)?.IsPresentedAfterNavigation
                    ?? (context.BindingContext as IFlyoutPageOptions)?.IsPresentedAfterNavigation
                    ?? (context.BindingContext as IMasterDetailPageOptions)?.IsPresentedAfterNavigation
                    ?? false;
                return;
            }
            var holder = FindNavigationPage(context);
            var stackMember = context;
            while (holder != null && stackMember.Parent != holder)
            {
                stackMember = (Page)stackMember.Parent;
            }
            if (holder != null && holder.CurrentPage == stackMember && CanBePushed(page))
            {
                await holder.PushAsync(page, false);
                return;
            }
            await PushModalAsync(page, false);
        }

        private async Task ReplaceMainPageAsync(Page page)
        {
            var application = Application.Current ?? throw new InvalidOperationException("There is no application to show the page in.");
            if (application.MainPage != null)
            {
                while (application.MainPage.Navigation.ModalStack.Count > 0)
                {
                    await PopModalAsync(TopModalPage(), false);
                }
            }
            application.MainPage = page;
        }

        private async Task<bool> GoBackInternalAsync(INavigationParameters parameters)
        {
            var from = Page ?? PageUtilities.GetCurrentPage();
            if (from == null)
            {
                return false;
            }
            var navigationPage = FindNavigationPage(from);
            if (navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1)
            {
                var top = navigationPage.CurrentPage;
                var leaving = PageUtilities.GetTargets<INavigatedAware>(PageUtilities.GetVisibleChain(top));
                var destroying = PageUtilities.GetTargets<IDestructible>(PageUtilities.GetPageTree(top));
                foreach (var target in leaving)
                {
                    target.OnNavigatedFrom(parameters);
                }
                await navigationPage.PopAsync(false);
                foreach (var target in destroying)
                {
                    target.Destroy();
                }
                PageUtilities.OnNavigatedTo(PageUtilities.GetVisibleChain(navigationPage.CurrentPage), parameters);
                return true;
            }
            var outermost = from;
            while (outermost.Parent is Page parent)
            {
                outermost = parent;
            }
            if (outermost != TopModalPage())
            {
                return false;
            }
            var result = await PopModalPagesAsync(page => page == outermost, parameters, false);
            if (result.Exception != null)
            {
                throw result.Exception;
            }
            return true;
        }

        /// <summary>The navigation page whose stack holds <paramref name="page"/> or one of its containers.</summary>
        private static NavigationPage FindNavigationPage(Page page)
        {
            while (page != null)
            {
                if (page.Parent is NavigationPage navigationPage)
                {
                    return navigationPage;
                }
                page = page.Parent as Page;
            }
            return null;
        }

        private static Page TopModalPage()
        {
            var modalStack = Application.Current?.MainPage?.Navigation.ModalStack;
            return modalStack == null || modalStack.Count == 0 ? null : modalStack[modalStack.Count - 1];
        }

        private static List<Page> AllShownPages()
        {
            var mainPage = Application.Current?.MainPage;
            if (mainPage == null)
            {
                return new List<Page>();
            }
            return mainPage.Navigation.ModalStack.Reverse().Concat(new[] { mainPage }).SelectMany(PageUtilities.GetPageTree).ToList();
        }

        private static void SelectTab(Page page, INavigationParameters parameters)
        {
            if (!(page is MultiPage<Page> multiPage) || !parameters.TryGetValue(KnownNavigationParameters.SelectedTab, out string tabName))
            {
                return;
            }
            var tabType = PageNavigationRegistry.GetPageType(tabName);
            foreach (var child in multiPage.Children)
            {
                var shown = child is NavigationPage navigationPage ? navigationPage.RootPage ?? navigationPage.CurrentPage : child;
                if (shown != null && (shown.GetType() == tabType || shown.GetType().Name == tabName))
                {
                    multiPage.CurrentPage = child;
                    return;
                }
            }
        }
    }
}
