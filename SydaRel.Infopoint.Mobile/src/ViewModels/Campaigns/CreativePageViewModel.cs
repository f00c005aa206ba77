/*
 * Takes a creative string from navigation, passes it to an embedded web page as a query value, and
 * waits for that page to call back. The callback either returns the edited content to the previous
 * page under the same parameter key or, when the page sends nothing, just navigates back.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Navigation;
using System;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Campaigns
{
    public class CreativePageViewModel : ViewModelBase
    {
        string _content;
        HybridWebView _source;
       
        public CreativePageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base (navigationService, serviceClient, storageClient)
        {
        }

        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        public HybridWebView Source
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // The creative is read under the key nameof(CreativePage.Creative), and the same key
            // is used when going back, so the caller reads the edited value with the name it sent.
            Content = parameters.GetValue<string>(nameof(CreativePage.Creative));
            // The current content goes into the page URI as an escaped query value; null
            // becomes an empty value.
            Source = new HybridWebView
            {
                Uri = "creative.html?content=" + System.Uri.EscapeDataString(Content ?? string.Empty)
            };

            // The action runs on the main thread because it updates bound properties and
            // navigates. Blank or whitespace data means the web page was cancelled.
            Source.RegisterAction((data) => Device.BeginInvokeOnMainThread(async () =>
            {
                if (!string.IsNullOrWhiteSpace(data))
                {
                    try
                    {
                        // The data must be a JSON string literal, so a payload of "\"<p>Hi</p>\""
                        // becomes <p>Hi</p>. Malformed JSON goes to the catch block, which logs
                        // the error and shows its message, and the page stays open.
                        Content = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(data);
                        await NavigationService.GoBackAsync(new NavigationParameters { { nameof(CreativePage.Creative), Content } });
                    }
                    catch (Exception ex)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
                    }
                }
                else
                {
                    //Cancel clicked
                    await NavigationService.GoBackAsync();
                }
            }));

            base.Initialize(parameters);
        }
    }
}
