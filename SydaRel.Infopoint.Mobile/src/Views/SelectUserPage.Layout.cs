/*
 * Builds the popup in code: a header, a searchable user list, and a bottom row showing either a
 * send bar or a forwarded-message preview, depending on MessageForward.
 */
using SydaRel.Infopoint.Mobile.Converters;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectUserPage : PopupPage
    {
        /// <summary>
        /// Background of both send buttons, so they stay the same green.
        /// </summary>
        private static readonly Color ConfirmColor = Color.FromHex("#22C064");

        private void InitializeComponent()
        {
            var negateBoolConverter = new NegateBoolConverter();
            Resources = new ResourceDictionary
            {
                { "NegateBoolConverter", negateBoolConverter },
                { "TextLengthConverter", new TextLengthConverter() },
                { "DoubleToBoolConverter", new DoubleToBoolConverter() }
            };

            this.SetAppThemeColor(BackgroundColorProperty, Color.FromHex("#F1F3F5"), Color.FromHex("#1B1F2A"));

            Animation = new ScaleAnimation
            {
                DurationIn = 400,
                DurationOut = 300,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true,
                PositionIn = MoveAnimationOptions.Center,
                PositionOut = MoveAnimationOptions.Center,
                ScaleIn = 1.2,
                ScaleOut = 0.8
            };

            var outerFrame = new Frame
            {
                Margin = new Thickness(10),
                Padding = new Thickness(0),
                CornerRadius = 10,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            outerFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#e3e3e3"), Color.FromHex("#1B1F2A"));

            var rootGrid = new Grid
            {
                ColumnSpacing = 0,
                IsClippedToBounds = true,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 40 },
                    new RowDefinition(),
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // Header
            var headerGrid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["ThemeColor"],
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var titleLabel = new Label
            {
                Margin = new Thickness(10, 5),
                FontSize = 20,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            headerGrid.Children.Add(titleLabel);

            var closeLabel = new Label
            {
                Margin = new Thickness(10, 5),
                HorizontalOptions = LayoutOptions.End,
                Text = "\uF12A",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(closeLabel, 1);
            closeLabel.SetDynamicResource(Label.FontFamilyProperty, "IconizeShapesFontFamily");
            var closeTap = new TapGestureRecognizer();
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandClosePopup");
            closeLabel.GestureRecognizers.Add(closeTap);
            headerGrid.Children.Add(closeLabel);

            rootGrid.Children.Add(headerGrid);

            // Search and user list
            var listGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition()
                }
            };
            Grid.SetRow(listGrid, 1);

            var searchBar = new SearchBar
            {
                Margin = new Thickness(10)
            };
            searchBar.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);
            searchBar.SetAppThemeColor(SearchBar.TextColorProperty, Color.Black, Color.White);
            searchBar.SetBinding(SearchBar.TextProperty, "SearchText");
            listGrid.Children.Add(searchBar);

            var usersList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = false,
                RowHeight = 65,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorColor = Color.Gray,
                ItemTemplate = new DataTemplate(() => new ViewCell { View = new SelectUserTemplate() })
            };
            Grid.SetRow(usersList, 1);
            usersList.SetBinding(ListView.ItemsSourceProperty, "Users");
            listGrid.Children.Add(usersList);

            rootGrid.Children.Add(listGrid);

            var separator = new BoxView
            {
                HeightRequest = 1
            };
            Grid.SetRow(separator, 2);
            separator.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.LightGray, Color.DimGray);
            rootGrid.Children.Add(separator);

            // Selected users (new message)
            var selectedGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 5),
                HeightRequest = 50,
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(selectedGrid, 3);
            selectedGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.Gainsboro, Color.Black);
            selectedGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("MessageForward", converter: negateBoolConverter));

            var selectedUsersStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };
            selectedUsersStack.SetBinding(BindableLayout.ItemsSourceProperty, "SelectedUsers");
            BindableLayout.SetItemTemplate(selectedUsersStack, new DataTemplate(LoadUserTemplate));

            var selectedUsersScroll = new ScrollView
            {
                Margin = new Thickness(10, 5, 0, 5),
                Orientation = ScrollOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Content = selectedUsersStack
            };
            selectedGrid.Children.Add(selectedUsersScroll);

            var sendFrame = new Frame
            {
                Margin = new Thickness(10, 5),
                Padding = new Thickness(10, 5),
                BackgroundColor = ConfirmColor,
                CornerRadius = 5
            };
            Grid.SetColumn(sendFrame, 1);
            var sendTap = new TapGestureRecognizer();
            sendTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandProcessSelected");
            sendFrame.GestureRecognizers.Add(sendTap);

            var sendGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var sendIconSource = new FontImageSource
            {
                Glyph = "\uF383",
                Color = Color.White
            };
            sendIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            var sendIcon = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = sendIconSource
            };
            sendGrid.Children.Add(sendIcon);
            sendFrame.Content = sendGrid;
            selectedGrid.Children.Add(sendFrame);

            rootGrid.Children.Add(selectedGrid);

            // Forward message
            var forwardGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 5),
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Start,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(forwardGrid, 3);
            forwardGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.Gainsboro, Color.Black);
            forwardGrid.SetBinding(VisualElement.IsVisibleProperty, "MessageForward");

            var forwardUsersStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };
            forwardUsersStack.SetBinding(BindableLayout.ItemsSourceProperty, "SelectedUsers");
            BindableLayout.SetItemTemplate(forwardUsersStack, new DataTemplate(LoadUserItemTemplate));

            var forwardUsersScroll = new ScrollView
            {
                Margin = new Thickness(10, 5),
                Orientation = ScrollOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Content = forwardUsersStack
            };
            forwardGrid.Children.Add(forwardUsersScroll);

            var forwardContentGrid = new Grid
            {
                Margin = new Thickness(10, 5),
                HorizontalOptions = LayoutOptions.End,
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(forwardContentGrid, 1);

            var messageFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.Gray,
                BorderColor = Color.Silver,
                CornerRadius = 5,
                HasShadow = false
            };

            var messageGrid = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var mediaGrid = new Grid
            {
                Margin = new Thickness(3),
                HorizontalOptions = LayoutOptions.End,
                RowDefinitions =
                {
                    new RowDefinition { Height = 133 }
                }
            };
            mediaGrid.SetBinding(VisualElement.IsVisibleProperty, "HasMedia");

            var mediaStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 3
            };
            mediaStack.SetBinding(BindableLayout.ItemsSourceProperty, "SelectedMedia");
            BindableLayout.SetItemTemplate(mediaStack, new DataTemplate(LoadMediaTemplate));

            var mediaScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = mediaStack
            };
            mediaGrid.Children.Add(mediaScroll);

            var mediaFrame = new Frame
            {
                Margin = new Thickness(5),
                Padding = new Thickness(10, 5),
                HeightRequest = 150,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 250
            };
            mediaFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.FromHex("#1B1F2A"));
            mediaFrame.Content = mediaGrid;
            mediaFrame.SetBinding(VisualElement.IsVisibleProperty, "HasMedia");
            messageGrid.Children.Add(mediaFrame);

            var mediaSeparator = new BoxView
            {
                BackgroundColor = Color.Gainsboro
            };
            Grid.SetRow(mediaSeparator, 1);
            mediaSeparator.SetBinding(VisualElement.IsVisibleProperty, "ShowSeparator");
            messageGrid.Children.Add(mediaSeparator);

            var messageStack = new StackLayout();
            Grid.SetRow(messageStack, 2);
            var messageLabel = new Label
            {
                Padding = new Thickness(5),
                FontSize = (double)Application.Current.Resources["FontSize14"],
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            messageLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowMessage");
            messageLabel.SetBinding(Label.TextProperty, "Message");
            messageStack.Children.Add(messageLabel);
            messageGrid.Children.Add(messageStack);

            var audioFrame = new Frame
            {
                Margin = new Thickness(10, 5),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 5,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(audioFrame, 2);
            audioFrame.SetBinding(VisualElement.IsVisibleProperty, "IsAudio");

            var audioGrid = new Grid
            {
                Padding = new Thickness(5, 5, 10, 5),
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var audioIconSource = new FontImageSource
            {
                Glyph = "\uF204",
                Size = 24,
                Color = Color.MediumVioletRed
            };
            audioIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            var audioIcon = new Image
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                Source = audioIconSource
            };
            audioGrid.Children.Add(audioIcon);

            var audioDurationLabel = new Label
            {
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(audioDurationLabel, 1);
            audioDurationLabel.SetBinding(Label.TextProperty, "AudioDuration");
            audioGrid.Children.Add(audioDurationLabel);

            audioFrame.Content = audioGrid;
            messageGrid.Children.Add(audioFrame);

            messageFrame.Content = messageGrid;
            forwardContentGrid.Children.Add(messageFrame);

            var forwardSendFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 5),
                BackgroundColor = ConfirmColor,
                CornerRadius = 5,
                WidthRequest = 75
            };
            Grid.SetColumn(forwardSendFrame, 1);
            var forwardSendTap = new TapGestureRecognizer();
            forwardSendTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandProcessSelected");
            forwardSendFrame.GestureRecognizers.Add(forwardSendTap);

            var forwardSendGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var forwardSendIconSource = new FontImageSource
            {
                Glyph = "\uF2F6",
                Color = Color.White
            };
            forwardSendIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            var forwardSendIcon = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = forwardSendIconSource
            };
            forwardSendIcon.SetBinding(VisualElement.IsVisibleProperty, "CanProcess");
            forwardSendGrid.Children.Add(forwardSendIcon);

            var busyIndicator = new ActivityIndicator
            {
                HeightRequest = 25,
                IsRunning = true,
                WidthRequest = 25,
                Color = Color.White
            };
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanProcess", converter: negateBoolConverter));
            forwardSendGrid.Children.Add(busyIndicator);

            forwardSendFrame.Content = forwardSendGrid;
            forwardContentGrid.Children.Add(forwardSendFrame);

            forwardGrid.Children.Add(forwardContentGrid);
            rootGrid.Children.Add(forwardGrid);

            outerFrame.Content = rootGrid;
            Content = outerFrame;
        }
    }
}
