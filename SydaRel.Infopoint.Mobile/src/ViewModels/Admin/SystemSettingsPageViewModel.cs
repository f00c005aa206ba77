/*
 * Shows and edits one group of app configuration options by reflecting over the properties of
 * App.AppConfiguration.Options. Initialize reads the group name from the navigation parameters and
 * wraps each property of that group, marked by AppOptionTypeAttribute, in an AppConfigViewModel.
 * Each wrapper holds the property's current value and type flags, and Options is filled sorted by
 * description. Save copies the edited values back onto the same Options object by property name,
 * then sends the whole object to the backend with the Put operation. The save command is enabled
 * only while CanNavigate is true, which Save clears for its duration.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using System;
using System.Linq.Expressions;
using System.Reflection;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using System.Net;
using SydaRel.Infopoint.Base.Struct;
using System.ComponentModel;

namespace SydaRel.Infopoint.Mobile.ViewModels.Admin
{
    public class SystemSettingsPageViewModel : ViewModelBase
    {
        public DelegateCommand CommandSave { get; set; }

        private ObservableCollection<AppConfigViewModel> _options = new ObservableCollection<AppConfigViewModel>();

        public SystemSettingsPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // The group name arrives under the key "GroupName", which is the attribute's property
            // name. When it is missing or blank, nothing is listed and the title is left
            // unchanged.
            string GroupName = parameters.GetValue<string>(nameof(AppOptionTypeAttribute.GroupName));

            if (!string.IsNullOrWhiteSpace(GroupName))
            {
                Title = GroupName;
                List<AppConfigViewModel> list = new List<AppConfigViewModel>();
                foreach (PropertyInfo prop in App.AppConfiguration.Options.GetType().GetProperties())
                {
                    // Properties without the attribute are skipped, and only the first attribute
                    // found is used. Inherited attributes are not looked up because inherit is
                    // false.
                    object[] attrs = prop.GetCustomAttributes(typeof(AppOptionTypeAttribute), false);
                    if (attrs != null && attrs.Length > 0)
                    {
                        AppOptionTypeAttribute appOptionTypeAttribute = (AppOptionTypeAttribute)attrs[0];
                        if (appOptionTypeAttribute.GroupName == GroupName)
                        {
                            object[] descAttrs = prop.GetCustomAttributes(typeof(DescriptionAttribute), false);
                            
                            // The type flags tell the page which editor to show and tell Save
                            // which value to write back. A property of any other type gets all
                            // flags false, so it is listed but never written back. Value fields
                            // that do not match the type keep false, 0 or an empty string. The
                            // description falls back to the property name when no
                            // DescriptionAttribute exists.
                            list.Add(new AppConfigViewModel()
                            {
                                BoolValue = prop.PropertyType == typeof(bool) ? (bool)prop.GetValue(App.AppConfiguration.Options) : false,
                                Description = descAttrs.Length > 0 ? ((DescriptionAttribute)descAttrs[0]).Description : prop.Name,
                                DoubleValue = prop.PropertyType == typeof(double) ? (double)prop.GetValue(App.AppConfiguration.Options) : 0,
                                IntValue = prop.PropertyType == typeof(int) ? (int)prop.GetValue(App.AppConfiguration.Options) : 0,
                                IsBool = prop.PropertyType == typeof(bool),
                                IsDouble = prop.PropertyType == typeof(double),
                                IsInteger = prop.PropertyType == typeof(int),
                                IsString = prop.PropertyType == typeof(string),
                                MaxLength = appOptionTypeAttribute.Length,
                                Name = prop.Name,
                                StringValue = prop.PropertyType == typeof(string) ? (string)prop.GetValue(App.AppConfiguration.Options) : ""
                            });
                        }
                    }
                }

                // The description sets the order the user sees. For example, "Timeout" and "Cache
                // size" appear as Cache size, then Timeout.
                foreach (AppConfigViewModel b in list.OrderBy(c => c.Description))
                {
                    Options.Add(b);
                }   
            }            

            base.Initialize(parameters);
        }

        private async void Save()
        {
            try
            {
                CanNavigate = false;
                UserDialogs.Instance.ShowLoading();


                foreach (AppConfigViewModel option in Options)
                {
                    // Each option is matched back to its property by name, and an option with no
                    // matching property is skipped.
                    PropertyInfo prop = App.AppConfiguration.Options.GetType().GetProperties().FirstOrDefault(c => c.Name == option.Name);
                    if (prop != null)
                    {
                        // At most one flag is true per option, so only the value field that
                        // matches the property's type is written.
                        if (option.IsBool)
                        {
                            prop.SetValue(App.AppConfiguration.Options, option.BoolValue);
                        }
                        else if (option.IsDouble)
                        {
                            prop.SetValue(App.AppConfiguration.Options, option.DoubleValue);
                        }
                        else if (option.IsInteger)
                        {
                            prop.SetValue(App.AppConfiguration.Options, option.IntValue);
                        }
                        else if (option.IsString)
                        {
                            prop.SetValue(App.AppConfiguration.Options, option.StringValue);
                        }
                    }
                }

                //Post data to backend
                if (await ServiceClient.PostAsync<AppOptions, bool>(MethodOperations.Put,
                    string.Empty, "{0}/Account/SaveAppConfig", App.AppConfiguration.Options,
                    LocalSettings.DeviceInfo.Token))
                {
                    // Only a true reply shows the confirmation; a false reply ends without any
                    // message.
                    await UserDialogs.Instance.AlertAsync("Changes saved.");
                }    
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

                // When online, errors are logged to App Center and their message is shown; without
                // internet, the localized offline message is shown instead. In both cases, values
                // already written onto App.AppConfiguration.Options stay changed.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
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
                // Re-enables the save command whether the post succeeded, returned false or threw.
                CanNavigate = true;
            }
        }

        public ObservableCollection<AppConfigViewModel> Options
        {
            get
            {
                return _options;
            }

            set
            {
                SetProperty(ref _options, value);
            }
        }
    }
}
