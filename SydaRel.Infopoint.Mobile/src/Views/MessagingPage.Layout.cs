/*
 * Builds the messaging page in code: recipients, user selection, the message list, chosen media, a
 * reply preview and the entry box, with an action sheet drawn over them, all bound to
 * MessagingPageViewModel properties.
 */
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class MessagingPage : ContentPage
    {
        /// <summary>
        /// These four fields are set only in InitializeComponent and hold the controls it creates.
        /// </summary>
        private StackLayout messages;
        private ScrollView messageScroller;
        private MessagingEntryView messageEntry;
        private Frame BottomSheet;

        /// <summary>
        /// Builds the page in code; BottomSheet spans all six rows, added last so it draws over
        /// them.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, nameof(MessagingPageViewModel.Title));

            var recipients = new FlexLayout { Wrap = FlexWrap.Wrap };
            recipients.SetBinding(IsVisibleProperty, nameof(MessagingPageViewModel.EnableAdd));
            recipients.SetBinding(BindableLayout.ItemsSourceProperty, nameof(MessagingPageViewModel.ToUserListFinal));
            BindableLayout.SetItemTemplate(recipients, CreateMessageUserTemplate());

            var userSelection = new StackLayout();
            userSelection.SetBinding(IsVisibleProperty, nameof(MessagingPageViewModel.EnableAdd));
            userSelection.SetBinding(BindableLayout.ItemsSourceProperty, nameof(MessagingPageViewModel.ToUserList));
            BindableLayout.SetItemTemplate(userSelection, CreateMessageUserTemplate());
            var selectUserTap = new TapGestureRecognizer();
            selectUserTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MessagingPageViewModel.CommandSelectUser));
            userSelection.GestureRecognizers.Add(selectUserTap);

            messages = new StackLayout();
            messages.SetBinding(BindableLayout.ItemsSourceProperty, nameof(MessagingPageViewModel.Messages));
            BindableLayout.SetItemTemplate(messages, new DataTemplate(typeof(MessagingTemplate)));
            messageScroller = new ScrollView { Content = messages };

            var actionButton = new Button { Text = "+" };
            actionButton.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding(nameof(MessagingPageViewModel.HideButtons)),
                Value = true,
                Setters = { new Setter { Property = IsVisibleProperty, Value = false } }
            });
            actionButton.SetBinding(Button.CommandProperty, nameof(MessagingPageViewModel.CommandActionSheet));

            // The photos, video or document chosen for the next message, each with its remove icon.
            var selectedMedia = new StackLayout { Orientation = StackOrientation.Horizontal };
            selectedMedia.SetBinding(IsVisibleProperty, nameof(MessagingPageViewModel.IsMedia));
            selectedMedia.SetBinding(BindableLayout.ItemsSourceProperty, nameof(MessagingPageViewModel.SelectedMediaList));
            BindableLayout.SetItemTemplate(selectedMedia, LoadDataTemplate());

            var replyName = new Label { FontAttributes = FontAttributes.Bold };
            replyName.SetBinding(Label.TextProperty, nameof(MessagingPageViewModel.ReplyName));

            var replyText = new Label();
            replyText.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding(nameof(MessagingPageViewModel.ReplyIsAudio)),
                Value = true,
                Setters = { new Setter { Property = IsVisibleProperty, Value = false } }
            });
            replyText.SetBinding(Label.TextProperty, nameof(MessagingPageViewModel.ReplyMessageText));

            var replyAudio = new Label();
            replyAudio.SetBinding(IsVisibleProperty, nameof(MessagingPageViewModel.ReplyIsAudio));
            replyAudio.SetBinding(Label.TextProperty, nameof(MessagingPageViewModel.ReplyAudioDuration));

            var replyImage = new Image { HeightRequest = 40, WidthRequest = 40, Aspect = Aspect.AspectFill };
            replyImage.SetBinding(IsVisibleProperty, nameof(MessagingPageViewModel.ShowReplyImage));
            replyImage.SetBinding(Image.SourceProperty, nameof(MessagingPageViewModel.ReplyImage));

            var replyVideo = new Label { Text = "Video" };
            replyVideo.SetBinding(IsVisibleProperty, nameof(MessagingPageViewModel.ReplyIsVideo));

            var replyDocument = new Label { Text = "Document" };
            replyDocument.SetBinding(IsVisibleProperty, nameof(MessagingPageViewModel.ReplyIsDocument));

            var replyPanel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children = { replyName, replyText, replyAudio }
                    },
                    replyImage,
                    replyVideo,
                    replyDocument
                }
            };
            replyPanel.SetBinding(IsVisibleProperty, nameof(MessagingPageViewModel.ShowReply));

            messageEntry = new MessagingEntryView();
            messageEntry.Triggers.Add(new DataTrigger(typeof(MessagingEntryView))
            {
                Binding = new Binding(nameof(MessagingPageViewModel.IsNewsArticle)),
                Value = true,
                Setters = { new Setter { Property = IsVisibleProperty, Value = false } }
            });
            messageEntry.SetBinding(BindingContextProperty, ".");
            messageEntry.SetBinding(MessagingEntryView.IsMediaProperty, nameof(MessagingPageViewModel.IsMedia));
            messageEntry.SetBinding(MessagingEntryView.SelectedMediaListProperty, nameof(MessagingPageViewModel.SelectedMediaList));
            messageEntry.SetBinding(MessagingEntryView.IsAudioMessageProperty, nameof(MessagingPageViewModel.IsAudioMessage));
            messageEntry.SetBinding(MessagingEntryView.KeepOpenProperty, nameof(MessagingPageViewModel.KeepOpen));
            messageEntry.SetBinding(MessagingEntryView.MessageProperty, nameof(MessagingPageViewModel.Message));

            BottomSheet = new Frame { IsVisible = false, VerticalOptions = LayoutOptions.End };
            // The action button's sheet: where the next message's photos, video or document come from.
            BottomSheet.SetBinding(IsVisibleProperty, nameof(MessagingPageViewModel.ShowActionSheet));
            var sheetButtons = new StackLayout();
            foreach (var (text, command) in new[]
            {
                (AppResources.StringPhoto, nameof(MessagingPageViewModel.CommandSelectImage)),
                (AppResources.StringTakePhoto, nameof(MessagingPageViewModel.CommandCaptureImage)),
                (AppResources.StringVideo, nameof(MessagingPageViewModel.CommandSelectVideo)),
                (AppResources.StringDocument, nameof(MessagingPageViewModel.CommandSelectDocument))
            })
            {
                var sheetButton = new Button { Text = text };
                sheetButton.SetBinding(Button.CommandProperty, command);
                sheetButtons.Children.Add(sheetButton);
            }
            BottomSheet.Content = sheetButtons;

            var layout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            layout.Children.Add(recipients, 0, 0);
            layout.Children.Add(userSelection, 0, 1);
            layout.Children.Add(messageScroller, 0, 2);
            layout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { actionButton, selectedMedia } }, 0, 3);
            layout.Children.Add(replyPanel, 0, 4);
            layout.Children.Add(messageEntry, 0, 5);
            layout.Children.Add(BottomSheet, 0, 0);
            Grid.SetRowSpan(BottomSheet, 6);

            Content = layout;
        }
    }
}
