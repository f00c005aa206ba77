using System.Collections.Generic;
using System.Linq;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>
    /// The app's languages, each a resource key shown by its resource text. The chosen key is kept
    /// in the "Language" preference, which the settings page shows on return.
    /// </summary>
    public class SettingsLanguagePageViewModel : ViewModelBase
    {
        /// <summary>
        /// The languages a user can have (the dashboard sets the culture for each).
        /// </summary>
        private static readonly string[] LanguageKeys = { "English", "Tamil", "Hindi" };

        public SettingsLanguagePageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandSelectLanguage = new DelegateCommand<LanguageOption>(SelectLanguage).ObservesCanExecute(() => CanNavigate);
            Title = AppResources.StringLanguage;

            var current = Preferences.Get(LocalSettings.Language, "English");
            Languages = LanguageKeys.Select(key => new LanguageOption { Key = key, Name = AppResources.ResourceManager.GetString(key), Selected = key == current }).ToList();
        }

        public List<LanguageOption> Languages { get; }

        public DelegateCommand<LanguageOption> CommandSelectLanguage { get; }

        private async void SelectLanguage(LanguageOption language)
        {
            CanNavigate = false;
            Preferences.Set(LocalSettings.Language, language.Key);
            await NavigationService.GoBackAsync();
            CanNavigate = true;
        }
    }
}
