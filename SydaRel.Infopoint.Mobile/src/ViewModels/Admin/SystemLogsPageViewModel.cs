/*
 * Lists the application log files the backend reports and lets an admin filter them and open one.
 * Initialize fetches the names once into _logs through GetAppLogList. Search then rebuilds the
 * bound LogList from that cached list, and each change to SearchText reruns Search, so filtering
 * needs no further server call. Choosing an entry navigates to SystemLogPage and passes the name
 * under the SelectedLog parameter. Both commands are enabled only while CanNavigate is true, and
 * DisplayLog clears it while navigating.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Admin
{
    public class SystemLogsPageViewModel : ViewModelBase
    {
        private string _searchText;

        public DelegateCommand CommandSearch { get; set; }
        public DelegateCommand<string> CommandDisplayLog { get; set; }

        /// <summary>
        /// Holds the full name list from the last server call. Search only reads it, so it stays
        /// unchanged while the user types a filter.
        /// </summary>
        private List<string> _logs = new List<string>();

        private ObservableCollection<string> _logList = new ObservableCollection<string>();

        public SystemLogsPageViewModel(INavigationService navigationService, IStorageClient storageClient, IServiceClient serviceClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);
            CommandDisplayLog = new DelegateCommand<string>(DisplayLog).ObservesCanExecute(() => CanNavigate);
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            // The log list is fetched before base.Initialize is called.
            await GetAppLogList();

            base.Initialize(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }

        private async Task GetAppLogList()
        {
            try
            {                
                UserDialogs.Instance.ShowLoading();

                //Get log file list here
                _logs = await ServiceClient.PostAsync<string, List<string>>(MethodOperations.Get, string.Empty,
                    "{0}/Account/GetAppLogList", string.Empty, LocalSettings.DeviceInfo.Token);

                // Fills LogList from the new names, applying any search text already entered.
                Search();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                
                // When the device is online, the exception is reported to App Center and its
                // message is shown. Without internet, the localized offline message is shown
                // instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {                    
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {                    
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess,
                        AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private void Search()
        {
            LogList.Clear();
            // Only names starting with "log" are kept, in descending string order. For example,
            // log2.txt, app.txt and log1.txt become log2.txt followed by log1.txt.
            foreach (string log in _logs.Where(b => b.StartsWith("log")).OrderByDescending(c => c))
            {
                if (string.IsNullOrWhiteSpace(SearchText))
                {
                    LogList.Add(log);
                }
                else
                {
                    // The filter is a case-sensitive substring match, so "Log" does not match
                    // "log1.txt".
                    if (log.Contains(SearchText))
                    {
                        LogList.Add(log);
                    }
                }
            }
        }

        private async void DisplayLog(string logfile)
        {
            CanNavigate = false;
            // An empty or blank name skips navigation but still re-enables the commands below.
            if (!string.IsNullOrWhiteSpace(logfile))
            {
                UserDialogs.Instance.ShowLoading();
                await NavigationService.NavigateAsync("SystemLogPage", new NavigationParameters
                {
                    {"SelectedLog", logfile}
                });
            }

            CanNavigate = true;
        }

        public string SearchText
        {
            get
            {
                return _searchText;
            }

            set
            {
                // Passing Search as the change callback refilters LogList on each new value.
                // SetProperty skips the callback when the value is unchanged.
                SetProperty(ref _searchText, value, Search);
            }
        }

        public ObservableCollection<string> LogList
        {
            get
            {
                return _logList;
            }

            set
            {
                SetProperty(ref _logList, value);
            }
        }
    }
}
