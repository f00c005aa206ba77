/*
 * Keeps the message list scrolled to its newest entry. The view model asks for a scroll through a
 * callback that the page installs when it appears. Height changes of the page or of the sender
 * handled in KeyboardView_PropertyChanged also bring the newest message into view. Every scroll is
 * queued on the main thread and goes to the last child of the messages layout without animation.
 */
using System;
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using System.Linq;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class MessagingPage : ContentPage
    {
        public MessagingPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var bindingContext = (MessagingPageViewModel)BindingContext;
            if (bindingContext == null) return;

            // Plain assignment, so each appearance replaces any callback installed before rather
            // than adding another.
            bindingContext.RefreshScrollDown = message =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    System.Diagnostics.Debug.WriteLine($"[MessagingPage] {message}");
                    View lastChild = messages.Children.LastOrDefault();
                    if (lastChild != null)
                    {
                        // Start puts the newest message at the top of the viewport, while the
                        // height handlers only use MakeVisible.
                        await messageScroller.ScrollToAsync(lastChild, ScrollToPosition.Start, false);
                    }
                });
            };
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only height changes matter here, since a resize can push the last message out of
            // view.
            if (propertyName != "Height")
            {
                return;
            }
            var bindingContext = (MessagingPageViewModel)BindingContext;
            // A missing view model or an empty list leaves nothing to scroll to.
            if (bindingContext == null || bindingContext.Messages.Count <= 0)
            {
                return;
            }
            
            Device.BeginInvokeOnMainThread(async () =>
            {
                View lastChild = messages.Children.LastOrDefault();
                // The layout may still have no children even when the view model's list has items.
                if (lastChild != null)
                {
                    await messageScroller.ScrollToAsync(lastChild, ScrollToPosition.MakeVisible, false);
                }
            });
        }

        /// <summary>
        /// Runs the same steps as the page's own height handler, but for changes raised by the
        /// sender.
        /// </summary>
        private void KeyboardView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Height")
            {
                return;
            }
            var bindingContext = (MessagingPageViewModel)BindingContext;
            if (bindingContext == null || bindingContext.Messages.Count <= 0)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                View lastChild = messages.Children.LastOrDefault();
                if (lastChild != null)
                {
                    await messageScroller.ScrollToAsync(lastChild, ScrollToPosition.MakeVisible, false);
                }
            });
        }
    }
}
