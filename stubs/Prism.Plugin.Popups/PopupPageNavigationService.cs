// Stand-in for Prism.Plugin.Popups: navigation that opens popup pages on the popup stack, and ClearPopupStackAsync.
using System.Threading.Tasks;
using Prism.Ioc;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Plugin.Popups
{
    /// <summary>
    /// The navigation service with popups: a navigation to a <see cref="PopupPage"/> shows it through
    /// <see cref="PopupNavigation"/> (never on a navigation page's stack), and going back from it closes it.
    /// </summary>
    public class PopupPageNavigationService : Prism.Navigation.PageNavigationService
    {
        public PopupPageNavigationService(IContainerProvider container)
            : base(container)
        {
        }

        protected override bool CanBePushed(Page page)
        {
            return !(page is PopupPage) && base.CanBePushed(page);
        }

        protected override Task PushModalAsync(Page page, bool animated)
        {
            return page is PopupPage popupPage ? PopupNavigation.Instance.PushAsync(popupPage, animated) : base.PushModalAsync(page, animated);
        }

        protected override Task PopModalAsync(Page page, bool animated)
        {
            return page is PopupPage popupPage ? PopupNavigation.Instance.RemovePageAsync(popupPage, animated) : base.PopModalAsync(page, animated);
        }
    }

    public static class PopupRegistrationExtensions
    {
        /// <summary>Makes <see cref="PopupPageNavigationService"/> the navigation service.</summary>
        public static IContainerRegistry RegisterPopupNavigationService(this IContainerRegistry containerRegistry)
        {
            return containerRegistry.Register(typeof(Prism.Navigation.INavigationService), typeof(PopupPageNavigationService));
        }
    }
}

namespace Prism.Navigation
{
    public static class PopupExtensions
    {
        /// <summary>
        /// Closes every popup shown on top; the page under them gets <c>OnNavigatedTo</c> with
        /// <paramref name="parameters"/>.
        /// </summary>
        public static Task<INavigationResult> ClearPopupStackAsync(this INavigationService navigationService, INavigationParameters parameters = null, bool animated = true)
        {
            if (navigationService is PageNavigationService pageNavigationService)
            {
                return pageNavigationService.PopModalPagesAsync(page => page is PopupPage, parameters, animated);
            }
            return Task.FromResult<INavigationResult>(new NavigationResult { Success = false });
        }
    }
}
