/*
 * Shows a one-time reminder alert when the main page is navigated to, for non-admin users whose
 * subscription check is needed. The alert warns that the subscription, or the trial if no
 * subscription end date is set, ends soon.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Navigation;
using System;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        public MainPageViewModel(INavigationService navigationService,
          IStorageClient storageClient,
          IServiceClient serviceClient) : base(navigationService, serviceClient, storageClient)
        {
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AlertRemainingDays();
        }
        /// <summary>
        /// Returns without any alert for admins or when the helper reports no check is needed.
        /// </summary>
        public async void AlertRemainingDays()
        {
            int nDays = 0;
            // A default DateTime serves as the marker for "no subscription end date set".
            DateTime endDate = new DateTime();
            // int.Parse throws if this setting is not a whole number.
            int subRemainderDays = int.Parse(AppSettingsManager.Settings["SubcriptionEndDaysRemainder"]);

            if (!App.Admin)
            {
                if (!SubscriptionHelper.IsSubscriptionCheckNeeded(App.BusinessEntityConfiguration))
                    return;

                // No subscription end date yet, so the trial end date decides the reminder.
                if (App.BusinessEntityConfiguration.SubscriptionEndDate == endDate)
                {
                    // Comparing whole UTC dates ignores the time of day: a trial ending tomorrow
                    // gives 1 even if only minutes remain today.
                    nDays = (App.BusinessEntityConfiguration.TrialEndDate.Date - DateTime.UtcNow.Date).Days;
                    // The trial window is fixed at 0 to 2 days, while the subscription window
                    // below comes from settings.
                    if (nDays >= 0 && nDays <= 2)
                    {
                        await UserDialogs.Instance.AlertAsync(string.Format(AppMessages.AlertTrialRemainder, nDays.ToString()));
                    }
                }
                else
                {
                    nDays = (App.BusinessEntityConfiguration.SubscriptionEndDate.Date - DateTime.UtcNow.Date).Days;
                    if (nDays >= 0 && nDays <= subRemainderDays)
                    {
                        await UserDialogs.Instance.AlertAsync(string.Format(AppMessages.AlertSubscriptionRemainder, nDays.ToString()));
                    }
                }
            }
        }
    }
}
