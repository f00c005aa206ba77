/*
 * Hides the navigation bar and, when the page appears bound to a PayoutSettingsViewModel whose
 * payout type list is null or empty, fills that list from the payout account type table,
 * converting each row's description with GetPayoutType.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.Services.Database;
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.Enumerations;
using SydaRel.Infopoint.Mobile.Globals;
using SydaRel.Infopoint.Mobile.Utils;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.Services.User;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayoutSetupPage : ContentPage
    {
        public PayoutSetupPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            if (BindingContext is PayoutSettingsViewModel viewModel)
            {
                // Populating only a null or empty list keeps repeated appearances from appending
                // the same types again.
                if (viewModel.PayoutTypeList == null ||
                   viewModel.PayoutTypeList.Count == 0)
                {
                    if (viewModel.PayoutTypeList == null)
                        viewModel.PayoutTypeList = new List<string>();

                    viewModel.PayoutTypeList.Clear();

                    var payouts = PayoutAccountTypeDataTable.Instance.GetList();

                    payouts.ForEach(item =>
                    {
                        // One entry is added per table row, in the order GetList returns them.
                        viewModel.PayoutTypeList.Add(item.description.GetPayoutType());
                    });
                }
            }
        }
    }
}
