// Stand-in for the phone: which page a person sees. One rule for the phone's screen and for the Acr.UserDialogs
// stand-in (which shows its dialogs on that page); this file is compiled into both.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Phone
{
    /// <summary>
    /// The pages on the screen: the top page and the pages shown inside it.
    /// </summary>
    internal static class ShownPages
    {
        /// <summary>
        /// The page on top: the last modal page (popups are modal pages too), else the main page; null with no app.
        /// </summary>
        public static Page TopPage()
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }
            var modalStack = application.MainPage?.Navigation.ModalStack;
            if (modalStack != null && modalStack.Count > 0)
            {
                return modalStack[modalStack.Count - 1];
            }
            return application.MainPage;
        }

        /// <summary>
        /// The pages a container page shows, from the outside in: a navigation page's current page, a flyout page's
        /// flyout while it is shown (else its detail), the current page of a tabbed or carousel page.
        /// </summary>
        public static List<Page> ShownChain(Page page)
        {
            var chain = new List<Page>();
            while (page != null)
            {
                chain.Add(page);
                switch (page)
                {
                    case NavigationPage navigationPage:
                        page = navigationPage.CurrentPage;
                        break;
                    case FlyoutPage flyoutPage:
                        page = ShowsFlyout(flyoutPage) ? flyoutPage.Flyout : flyoutPage.Detail;
                        break;
                    case MultiPage<Page> multiPage:
                        page = multiPage.CurrentPage;
                        break;
                    case CarouselPage carouselPage:
                        page = carouselPage.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
            return chain;
        }

        /// <summary>
        /// Whether the screen shows the flyout page's menu: while it is open, or, for a split page (a tablet's menu
        /// always beside its detail), until the person turns to the detail.
        /// </summary>
        public static bool ShowsFlyout(FlyoutPage flyoutPage)
        {
            return flyoutPage.FlyoutLayoutBehavior == FlyoutLayoutBehavior.Split ? !splitDetailsShown.TryGetValue(flyoutPage, out _) : flyoutPage.IsPresented;
        }

        /// <summary>
        /// Opens or closes the menu; on a split page, turns the screen to the other pane.
        /// </summary>
        public static void ToggleFlyout(FlyoutPage flyoutPage)
        {
            if (flyoutPage.FlyoutLayoutBehavior != FlyoutLayoutBehavior.Split)
            {
                flyoutPage.IsPresented = !flyoutPage.IsPresented;
            }
            else if (!splitDetailsShown.Remove(flyoutPage))
            {
                splitDetailsShown.Add(flyoutPage, null);
            }
        }

        private static readonly ConditionalWeakTable<FlyoutPage, object> splitDetailsShown = new ConditionalWeakTable<FlyoutPage, object>();

        /// <summary>
        /// The page a person sees: the innermost page shown inside the top page; null with no app.
        /// </summary>
        public static Page ShownPage()
        {
            var chain = ShownChain(TopPage());
            return chain.Count == 0 ? null : chain[chain.Count - 1];
        }
    }
}
