// Stand-in for Prism.Forms' PageUtilities: which page is shown, the pages a page holds, and the life-cycle calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    public static class PageUtilities
    {
        /// <summary>
        /// The page the user sees: the top of the application's modal stack, else its main page; inside it the
        /// current page of a navigation page, the current tab of a tabbed page, the detail of a master-detail page.
        /// </summary>
        public static Page GetCurrentPage()
        {
            var chain = GetVisibleChain(GetTopPage());
            return chain.Count == 0 ? null : chain[chain.Count - 1];
        }

        /// <summary>The top modal page, else the main page (null when there is none).</summary>
        public static Page GetTopPage()
        {
            var mainPage = Application.Current?.MainPage;
            if (mainPage == null)
            {
                return null;
            }
            var modalStack = mainPage.Navigation.ModalStack;
            return modalStack.Count > 0 ? modalStack[modalStack.Count - 1] : mainPage;
        }

        /// <summary><paramref name="page"/> and the pages shown inside it, outermost first.</summary>
        public static IList<Page> GetVisibleChain(Page page)
        {
            var chain = new List<Page>();
            while (page != null)
            {
                chain.Add(page);
                page = GetShownChild(page);
            }
            return chain;
        }

        /// <summary>The page shown inside a container page (null for a plain page).</summary>
        public static Page GetShownChild(Page page)
        {
            switch (page)
            {
                case NavigationPage navigationPage:
                    return navigationPage.CurrentPage;
                case FlyoutPage flyoutPage:
                    return flyoutPage.Detail;
                case MultiPage<Page> multiPage:
                    return multiPage.CurrentPage;
                default:
                    return null;
            }
        }

        /// <summary><paramref name="page"/> and every page it holds (navigation stack, tabs, master and detail).</summary>
        public static IList<Page> GetPageTree(Page page)
        {
            var pages = new List<Page>();
            AddPageTree(page, pages);
            return pages;
        }

        private static void AddPageTree(Page page, List<Page> pages)
        {
            if (page == null || pages.Contains(page))
            {
                return;
            }
            pages.Add(page);
            switch (page)
            {
                case NavigationPage navigationPage:
                    foreach (var child in navigationPage.Navigation.NavigationStack.ToList())
                    {
                        AddPageTree(child, pages);
                    }
                    break;
                case FlyoutPage flyoutPage:
                    AddPageTree(flyoutPage.Flyout, pages);
                    AddPageTree(flyoutPage.Detail, pages);
                    break;
                case MultiPage<Page> multiPage:
                    foreach (var child in multiPage.Children.ToList())
                    {
                        AddPageTree(child, pages);
                    }
                    break;
            }
        }

        /// <summary>
        /// Gives every page of the tree its view model where the page has not said whether it wants one, and
        /// watches its navigation pages for pages popped by the back button.
        /// </summary>
        public static void AutowireViewModels(Page page)
        {
            foreach (var each in GetPageTree(page))
            {
                if (each is NavigationPage navigationPage)
                {
                    SystemGoBack.Watch(navigationPage);
                }
                if (!each.IsSet(ViewModelLocator.AutowireViewModelProperty))
                {
                    ViewModelLocator.SetAutowireViewModel(each, true);
                }
            }
        }

        /// <summary>
        /// The pages and the pages' own view models (not one a page inherits from its parent) that implement
        /// <typeparamref name="T"/>, each once. Collected before a page is removed, so the parent is still known.
        /// </summary>
        public static IList<T> GetTargets<T>(IEnumerable<Page> pages)
            where T : class
        {
            var targets = new List<T>();
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var page in pages)
            {
                if (page is T pageTarget && seen.Add(page))
                {
                    targets.Add(pageTarget);
                }
                var viewModel = page.BindingContext;
                var inherited = page.Parent != null && ReferenceEquals(page.Parent.BindingContext, viewModel);
                if (!inherited && viewModel is T viewModelTarget && seen.Add(viewModel))
                {
                    targets.Add(viewModelTarget);
                }
            }
            return targets;
        }

        public static void InvokeOnPagesAndViewModels<T>(IEnumerable<Page> pages, Action<T> action)
            where T : class
        {
            foreach (var target in GetTargets<T>(pages))
            {
                action(target);
            }
        }

        public static void Initialize(IEnumerable<Page> pages, INavigationParameters parameters)
        {
            InvokeOnPagesAndViewModels<IInitialize>(pages, target => target.Initialize(parameters));
        }

        public static void OnNavigatedFrom(IEnumerable<Page> pages, INavigationParameters parameters)
        {
            InvokeOnPagesAndViewModels<INavigatedAware>(pages, target => target.OnNavigatedFrom(parameters));
        }

        public static void OnNavigatedTo(IEnumerable<Page> pages, INavigationParameters parameters)
        {
            InvokeOnPagesAndViewModels<INavigatedAware>(pages, target => target.OnNavigatedTo(parameters));
        }

        public static void Destroy(IEnumerable<Page> pages)
        {
            InvokeOnPagesAndViewModels<IDestructible>(pages, target => target.Destroy());
        }
    }
}
