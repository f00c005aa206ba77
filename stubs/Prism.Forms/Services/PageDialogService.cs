// Stand-in for Prism.Forms' IPageDialogService: alerts and action sheets on the page shown.
using System;
using System.Threading.Tasks;
using Prism.Common;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        /// <returns>True when the user chose <paramref name="acceptButton"/>.</returns>
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        /// <returns>The text of the button the user chose.</returns>
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    /// <summary>Shows the dialogs through the shown page's <c>DisplayAlert</c> and <c>DisplayActionSheet</c>.</summary>
    public class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return ShownPage().DisplayAlert(title, message, cancelButton);
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return ShownPage().DisplayAlert(title, message, acceptButton, cancelButton);
        }

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
        {
            return ShownPage().DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
        }

        private static Xamarin.Forms.Page ShownPage()
        {
            return PageUtilities.GetCurrentPage() ?? throw new InvalidOperationException("No page is shown to display the dialog on.");
        }
    }
}
