/*
 * Supplies vehicle lists and the check-in entry flow for the branch's vehicle type. Make and model
 * lists are read from the locally cached make/model table and filtered by App.Branch.VehicleType,
 * with None treated as FourWheeler. CheckCustomerVehicles narrows a customer's vehicles to those
 * that fit the branch. It then shows an alert, opens a vehicle picker, or uses
 * CheckConflictingsJobcards to ask the server about open job cards before navigating to check-in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.Helpers
{
    public class AutomobileHelperMethods
    {
        /// <summary>
        /// Returns each make once for the branch's vehicle type. If the cached table or its
        /// MakeModel list is null, an empty collection comes back instead of an exception.
        /// </summary>
        public static ObservableCollection<string> PopulateMakesBasedOnBranch()
        {
            var vehicleType = App.Branch.VehicleType == VehicleTypes.None ? VehicleTypes.FourWheeler : App.Branch.VehicleType;
            var enums = LocalSettings.MakeAndModels?.MakeModel?.Where(m => m.Type.Equals(vehicleType)).Select(c => c.Make).Distinct();
            var items = new ObservableCollection<string>();

            if (enums is null) return items;

            foreach (var enu in enums)
            {
                items.Add(enu);
            }

            return items;
        }

        public static ObservableCollection<string> GetModels(string make)
        {
            var vehicleType = App.Branch.VehicleType == VehicleTypes.None ? VehicleTypes.FourWheeler : App.Branch.VehicleType;

            // SelectMany flattens the Model lists of every entry whose make and type both match,
            // so a make listed twice for the same type yields the models of both entries.
            var enums = LocalSettings.MakeAndModels?.MakeModel?.Where(c => c.Make == make && c.Type == vehicleType)
                                                                                                             .SelectMany(c => c.Model);
            var items = new ObservableCollection<string>();

            if (enums is null) return items;

            // A blank first entry is added whenever the table exists, so a make with no matching
            // models still gives a one-item list.
            items.Add(string.Empty);
            foreach (var enu in enums)
            {
                items.Add(enu);
            }

            return items;
        }

        public static async void CheckCustomerVehicles(CustomerViewModel customerViewModel, INavigationService navigationService, bool fromSelectCheckout, IServiceClient serviceClient)
        {
            // Any branch type other than TwoWheeler, None included, keeps every vehicle that is
            // not a two-wheeler; a TwoWheeler branch keeps only two-wheelers.
            var vehicles = App.Branch.VehicleType != VehicleTypes.TwoWheeler ? // NOTE: This applies to Automobile even if the VehicleType for the branch is Both.
                               customerViewModel.VehicleDetails.Where(v => v.VehicleType != VehicleTypes.TwoWheeler)
                               : customerViewModel.VehicleDetails.Where(v => v.VehicleType == VehicleTypes.TwoWheeler);

            if (!vehicles.Any())
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorAddVehicle, AppResources.StringError, AppResources.StringOK);
                return;
            }

            // Exactly one match goes straight to check-in. Two or more go to VehiclesPage, which
            // receives only the customer and no selected vehicle.
            if (vehicles.ToList().Count == 1)
            {
                var selectedVehicle = vehicles.FirstOrDefault(v => v.VehicleType == App.Branch.VehicleType) ?? vehicles.First();

                // Check if the selected vehicle has existing job cards today and not closed
                var hasConflictingJobcards = await CheckConflictingsJobcards(serviceClient, selectedVehicle.Number);

                var confirmCheckInPrompt = string.Format(AppMessages.ConfirmJobCard, selectedVehicle.Number);
                
                // The confirmation appears only when open job cards exist, and answering No ends
                // the flow before any navigation.
                if (hasConflictingJobcards && !await UserDialogs.Instance.ConfirmAsync(
                    confirmCheckInPrompt,
                    AppResources.StringConfirm,
                    AppResources.StringYes,
                    AppResources.StringNo))
                {
                    return;
                }

                // Phones get AutomobileCheckInPage and every other idiom gets the tab variant;
                // both receive the same three parameters.
                if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                {
                    await navigationService.NavigateAsync("AutomobileCheckInPage", new NavigationParameters { { "Pass", customerViewModel }, { "SelectedVehicle", selectedVehicle }, { "SentFromSelectCheckout", fromSelectCheckout } });
                }
                else
                {
                    await navigationService.NavigateAsync("AutomobileCheckInPageTab", new NavigationParameters { { "Pass", customerViewModel }, { "SelectedVehicle", selectedVehicle }, { "SentFromSelectCheckout", fromSelectCheckout } });
                }
            }
            else
            {
                await navigationService.NavigateAsync("VehiclesPage", new NavigationParameters { { "Pass", customerViewModel } });
            }
        }

        public static async Task<bool> CheckConflictingsJobcards(IServiceClient serviceClient, string vehicleNumber)
        {
            // The request carries the current business id, the vehicle number and the current UTC
            // time, and it is sent with the stored device token.
            var jobcards = await serviceClient.PostAsync<GetJobcardRequest, List<CustomerVisit>>(MethodOperations.GetConflictingJobcard, "Post", "{0}/Customer/GetConflictingJobcard", new GetJobcardRequest { BusinessId = App.BusinessEntityConfiguration.Id, VehicleNumber = vehicleNumber, CreatedDT = DateTime.UtcNow }, LocalSettings.DeviceInfo.Token);

            // A null response counts as no conflict, so only a non-empty list returns true.
            return jobcards != null && jobcards.Any();
        }
    }
}
