/*
 * Opens the dialog registered as ConfirmCustomDialog with a title, a message and button labels,
 * and returns the ConfirmResult that the dialog hands back under the Result key.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Services.Dialogs;
using System.Threading.Tasks;

namespace SydaRel.Infopoint.Mobile.Helpers
{
    public static class CustomDialogHelper
    {
        public static async Task<ConfirmResult> ConfirmCustomDialogAsync(this IDialogService dialogService,
            string title, string message, string yesText, string noText, string cancelText = null)
        {
            // A null, empty or whitespace-only cancel label falls back to the localized Cancel
            // text.
            if (string.IsNullOrWhiteSpace(cancelText))
            {
                cancelText = AppResources.StringCancel;
            }

            var parameters = new DialogParameters
            {
                {"Title", title},
                {"Message", message},
                {"YesText", yesText},
                {"NoText", noText},
                {"CancelText", cancelText},
            };
            var dialogResult = await dialogService.ShowDialogAsync("ConfirmCustomDialog", parameters);

            return dialogResult.Parameters.GetValue<ConfirmResult>("Result");
        }
    }
}
