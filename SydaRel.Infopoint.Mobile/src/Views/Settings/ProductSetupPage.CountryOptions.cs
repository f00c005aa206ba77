using Prism.Navigation;
using Xamarin.CommunityToolkit.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using System;
using Xamarin.Forms;
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Shared.Extensions;
using Prism.Ioc;
using Prism.Events;
using Prism.Services.Dialogs;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class ProductSetupPage : ContentPage
    {


        /// <summary>
        /// The handler runs on any change to the UK option. It reads e.Value and clears
        /// IsIndiaSelected only when the option was just checked.
        /// </summary>
        void UKCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            this.TrackUserAction("UKCheckedChanged");

            try
            {
                // The cast yields null if the context is unset or is another view model. In that
                // case the flag is left unchanged.
                ProductSetupPageViewModel viewModel = BindingContext as ProductSetupPageViewModel;
                if (viewModel is not null && e.Value)
                {
                    viewModel.IsIndiaSelected = false;
                }
            }
            catch (Exception exception)
            {
                // When there is an inner exception, its message is logged instead of the outer
                // one. The last argument is "InnerException" or "Message", which records which of
                // the two was used.
                if (exception.InnerException != null)
                {
                    this.TrackError(exception.InnerException.Message, nameof(UKCheckedChanged), nameof(exception.InnerException));
                }
                else
                {
                    this.TrackError(exception.Message, nameof(UKCheckedChanged), nameof(exception.Message));
                }
            }
        }
        /// <summary>
        /// This mirrors the UK handler. It sets IsIndiaSelected to true only when the India
        /// option was just checked, again reading e.Value.
        /// </summary>
        void IndiaCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            this.TrackUserAction("IndiaCheckedChanged");

            try
            {
                ProductSetupPageViewModel viewModel = BindingContext as ProductSetupPageViewModel;
                if (viewModel is not null && e.Value)
                {
                    viewModel.IsIndiaSelected = true;
                }
            }
            catch (Exception exception)
            {
                if (exception.InnerException != null)
                {
                    this.TrackError(exception.InnerException.Message, nameof(IndiaCheckedChanged), nameof(exception.InnerException));
                }
                else
                {
                    this.TrackError(exception.Message, nameof(IndiaCheckedChanged), nameof(exception.Message));
                }
            }
        }
    }
}
