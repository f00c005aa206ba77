/*
 * Builds the data template for a recipient card bound to a MessageUser, showing the name above the
 * mobile number inside a rounded, outlined frame. Font sizes come from FindStaticResource, which
 * checks the page's resources before the application's.
 */
using SydaRel.Infopoint.Base.Struct;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class MessagingPage : ContentPage
    {
        private DataTemplate CreateMessageUserTemplate()
        {
            // The factory runs once for each card created, so resources are looked up and every
            // view is built fresh each time.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    FontSize = (double)FindStaticResource("FontSize12"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White
                };
                nameLabel.SetBinding(Label.TextProperty, nameof(MessageUser.Name));

                var numberLabel = new Label
                {
                    FontSize = (double)FindStaticResource("FontSize9"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Gainsboro
                };
                numberLabel.SetBinding(Label.TextProperty, nameof(MessageUser.MobileNumber));
                // The name label stays in row 0 by default, so only the number needs a row set.
                Grid.SetRow(numberLabel, 1);

                var detailsGrid = new Grid
                {
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.Center
                };
                // Row 0 keeps the default star height, taking any space left after the auto-sized
                // number row.
                detailsGrid.RowDefinitions.Add(new RowDefinition());
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                detailsGrid.Children.Add(nameLabel);
                detailsGrid.Children.Add(numberLabel);

                var frame = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(5, 0),
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.SteelBlue,
                    CornerRadius = 5,
                    HasShadow = false,
                    Content = detailsGrid
                };

                var root = new Grid();
                // Auto row and column make the card shrink to the frame's content instead of
                // filling the cell.
                root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                root.Children.Add(frame);
                return root;
            });
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Falls back to the application dictionary, whose indexer throws if the key is missing
            // there too.
            return Application.Current.Resources[key];
        }
    }
}
