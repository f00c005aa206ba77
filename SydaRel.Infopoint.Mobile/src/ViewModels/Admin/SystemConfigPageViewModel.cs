/*
 * Lists option groups for the system settings screen and opens the settings page for a chosen
 * group. Initialize reads the AppOptionTypeAttribute of each public property of
 * App.AppConfiguration.Options and collects distinct group names in first-seen order. SelectGroup
 * navigates to SystemSettingsPage with the chosen name under "GroupName".
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Linq;

namespace SydaRel.Infopoint.Mobile.ViewModels.Admin
{
    public class SystemConfigPageViewModel : ViewModelBase
    {
		#region Private Variables
		private ObservableCollection<string> _groups = new ObservableCollection<string>();
		#endregion
		#region Constructor(s)
		public SystemConfigPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
			CommandSelectGroup = new DelegateCommand<string>(SelectGroup).ObservesCanExecute(() => CanNavigate);
		}
        #endregion
        #region Override Method(s)
        public override void Initialize(INavigationParameters parameters)
        {
			foreach (var property in App.AppConfiguration.Options.GetType().GetProperties())
			{
				// With inherit set to false, only attributes declared on the property itself
				// count; properties without one are skipped.
				var attributes = property.GetCustomAttributes(typeof(AppOptionTypeAttribute), false);
				if (attributes.Length > 0)
				{
					// When a property carries several such attributes, only the first gives the
					// group.
					var group = ((AppOptionTypeAttribute)attributes[0]).GroupName;
					// The check keeps each group name once, even if Initialize runs again on the
					// same instance.
					if (!Groups.Any(c => c == group)) { Groups.Add(group); }
				}
			}
			base.Initialize(parameters);
		}
		private async void SelectGroup(string group)
		{
			try
			{
				// Clearing CanNavigate disables CommandSelectGroup until navigation finishes, so a
				// second tap cannot push the page twice.
				CanNavigate = false;
				await NavigationService.NavigateAsync(nameof(Views.Admin.SystemSettingsPage), new NavigationParameters { { "GroupName", group } });
			}
			finally
			{
				CanNavigate = true;
			}
		}
		#endregion
		#region Command(s)
		public DelegateCommand<string> CommandSelectGroup { get; set; }
		#endregion
		#region Public Properties(s)
		public ObservableCollection<string> Groups 
        { 
            get => _groups;
            set => SetProperty(ref _groups, value);
        }
		#endregion
	}
}
