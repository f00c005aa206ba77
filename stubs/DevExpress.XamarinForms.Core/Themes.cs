// Stand-in for DevExpress.XamarinForms.Core.Themes (package DevExpress.XamarinForms.Core, not served here):
// the current theme name and the handler interface of pages that restyle themselves when it changes.
using System.Collections.Generic;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Core.Themes
{
    /// <summary>
    /// Implemented by pages that reload their theme resources when <see cref="ThemeManager.ThemeName"/> changes.
    /// </summary>
    public interface IThemeChangingHandler
    {
        void OnThemeChanged();
    }

    /// <summary>
    /// Holds the name of the current theme ("Light" or "Dark").
    /// </summary>
    public static class ThemeManager
    {
        static string themeName = "Light";

        /// <summary>
        /// Setting another name tells every page of the running application that implements
        /// <see cref="IThemeChangingHandler"/>: the main page, the pages of its navigation stacks and the modal pages.
        /// </summary>
        public static string ThemeName
        {
            get { return themeName; }
            set
            {
                if (themeName == value)
                {
                    return;
                }
                themeName = value;
                foreach (var handler in FindHandlers())
                {
                    handler.OnThemeChanged();
                }
            }
        }

        static List<IThemeChangingHandler> FindHandlers()
        {
            var handlers = new List<IThemeChangingHandler>();
            var application = Application.Current;
            if (application?.MainPage == null)
            {
                return handlers;
            }
            var pages = new List<Page>();
            CollectPages(application.MainPage, pages);
            foreach (var modalPage in application.MainPage.Navigation.ModalStack)
            {
                CollectPages(modalPage, pages);
            }
            foreach (var page in pages)
            {
                if (page is IThemeChangingHandler handler && !handlers.Contains(handler))
                {
                    handlers.Add(handler);
                }
            }
            return handlers;
        }

        static void CollectPages(Page page, List<Page> pages)
        {
            if (page == null || pages.Contains(page))
            {
                return;
            }
            pages.Add(page);
            if (page is NavigationPage navigationPage)
            {
                foreach (var stackedPage in navigationPage.Navigation.NavigationStack)
                {
                    CollectPages(stackedPage, pages);
                }
            }
            else if (page is MultiPage<Page> multiPage)
            {
                foreach (var child in multiPage.Children)
                {
                    CollectPages(child, pages);
                }
            }
            else if (page is FlyoutPage flyoutPage)
            {
                CollectPages(flyoutPage.Flyout, pages);
                CollectPages(flyoutPage.Detail, pages);
            }
        }
    }
}
