/*
 * Builds in code the item view for one user: a bordered frame with a name line above a smaller
 * mobile number line, both bound to the item's context. Font sizes come from FindResource.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class SelectUserPage : PopupPage
    {
        /// <summary>
        /// Each call returns a new view tree, so items never share controls. The bindings name only
        /// property paths, so they resolve against whatever binding context each item gets.
        /// </summary>
        private object LoadUserTemplate()
        {
            var itemGrid = new Grid();
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var frame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                CornerRadius = 5f,
                HasShadow = false,
                HeightRequest = 30
            };
            // The first colour is for the light theme and the second for the dark one.
            frame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.DimGray);

            var contentGrid = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            contentGrid.RowDefinitions.Add(new RowDefinition());
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var nameLabel = new Label
            {
                FontSize = (double)FindResource("FontSize11"),
                HorizontalTextAlignment = TextAlignment.Start
            };
            nameLabel.SetBinding(Label.TextProperty, nameof(SelectUserViewModel.Name));
            nameLabel.SetAppThemeColor(Label.TextColorProperty, Color.MediumVioletRed, Color.White);
            contentGrid.Children.Add(nameLabel);

            var numberLabel = new Label
            {
                FontSize = (double)FindResource("FontSize9"),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray
            };
            // Row 1 has auto height, so the number takes its natural height below the name.
            Grid.SetRow(numberLabel, 1);
            numberLabel.SetBinding(Label.TextProperty, nameof(SelectUserViewModel.MobileNumber));
            contentGrid.Children.Add(numberLabel);

            frame.Content = contentGrid;
            itemGrid.Children.Add(frame);
            return itemGrid;
        }

        private object FindResource(string key)
        {
            // Page keys take precedence over application keys. If the key is missing at both
            // levels, the application indexer throws.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
