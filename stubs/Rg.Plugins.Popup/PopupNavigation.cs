// Stand-in for Rg.Plugins.Popup's popup navigation (IPopupNavigation, PopupNavigation.Instance).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        /// <summary>The same as <see cref="PopAsync"/> (the app calls it by this name too).</summary>
        Task PopPopupAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    /// <summary>The animation a popup page names; a setting only.</summary>
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new ModalPopupNavigation();
    }

    /// <summary>
    /// Popups live on the application's modal stack: a push puts the popup on top, a pop removes the top
    /// popup. Popping a popup that is not on top is refused.
    /// </summary>
    internal sealed class ModalPopupNavigation : IPopupNavigation
    {
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return Navigation().PushModalAsync(page, false);
        }

        public async Task PopAsync(bool animate = true)
        {
            var modalStack = ModalStack();
            if (modalStack.Count == 0 || !(modalStack[modalStack.Count - 1] is PopupPage))
            {
                throw new InvalidOperationException("No popup is shown on top.");
            }
            await Navigation().PopModalAsync(false);
        }

        public Task PopPopupAsync(bool animate = true)
        {
            return PopAsync(animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            var modalStack = ModalStack();
            if (modalStack.Count == 0 || modalStack[modalStack.Count - 1] != page)
            {
                throw new InvalidOperationException("Only the popup on top can be removed.");
            }
            return Navigation().PopModalAsync(false);
        }

        private static INavigation Navigation()
        {
            return Application.Current?.MainPage?.Navigation ?? throw new InvalidOperationException("There is no page to show a popup over.");
        }

        private static IReadOnlyList<Page> ModalStack()
        {
            return Application.Current?.MainPage?.Navigation.ModalStack ?? (IReadOnlyList<Page>)Array.Empty<Page>();
        }
    }
}
