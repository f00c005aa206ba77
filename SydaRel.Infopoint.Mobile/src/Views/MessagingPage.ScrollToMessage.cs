/*
 * Lets the view model scroll the message list on demand: once the page is attached to a parent, it
 * installs a callback on its MessagingPageViewModel that scrolls either to a given message or to
 * the newest one.
 */
using MediaManager;
using MediaManager.Media;
using MediaManager.Playback;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\Messages\\MessagingPage.xaml")]
    public partial class MessagingPage : ContentPage
    {
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (BindingContext != null)
            {
                var bindingContext = BindingContext as MessagingPageViewModel;
                // The callback is reassigned on every parent change, replacing any earlier one; a
                // blank id means "scroll to the bottom".
                bindingContext.RefreshScrollDown = messageId =>
                {
                    if (bindingContext.Messages.Count > 0)
                    {
                        // Reading the layout's children and scrolling run on the main thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var viewItem = this.messages.Children.LastOrDefault();

                            if (!string.IsNullOrWhiteSpace(messageId))
                            {
                                // A non-blank id with no matching child leaves viewItem null, so
                                // nothing scrolls instead of falling back to the last item.
                                viewItem = this.messages.Children.FirstOrDefault(c => (c.BindingContext as SydaRel.Infopoint.Mobile.ViewModels.Base.MessagingViewModel).MessageId == messageId);
                            }

                            if (viewItem != null)
                            {
                                // The jump happens without animation.
                                await this.messageScroller.ScrollToAsync(viewItem, ScrollToPosition.MakeVisible, false);
                            }
                        });
                    }
                };
            }
        }
    }
}
