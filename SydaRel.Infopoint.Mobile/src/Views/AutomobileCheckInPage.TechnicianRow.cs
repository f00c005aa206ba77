/*
 * Builds the data template for the technician rows of the automobile check-in page. Each row is a
 * checkbox beside a name over an id, bound to the row's TechnicianViewModel. The factory lambda
 * runs each time the template creates content, so every row gets its own controls, and the
 * bindings resolve against that row's BindingContext.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AutomobileCheckInPage : ContentPage
    {
        /// <summary>
        /// Static, so it reads no page state and the returned template can be shared by every list
        /// that uses it.
        /// </summary>
        private static DataTemplate CreateTechnicianTemplate()
        {
            return new DataTemplate(() =>
            {
                var checkbox = new CheckBox
                {
                    StyleId = "checkbox",
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.Start
                };
                // IsChecked binds two-way by default, so ticking the box writes back to
                // IsSelected.
                checkbox.SetBinding(CheckBox.IsCheckedProperty, nameof(TechnicianViewModel.IsSelected));

                var nameLabel = new Label
                {
                    Margin = new Thickness(0),
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, nameof(TechnicianViewModel.TechnitianName));
                // Black in the light theme and white in the dark theme, so the text stays readable
                // on the transparent frame.
                nameLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));

                // The 8-point size sets the id off as secondary text under the name.
                var idLabel = new Label
                {
                    FontSize = 8,
                    Margin = new Thickness(0),
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                idLabel.SetBinding(Label.TextProperty, nameof(TechnicianViewModel.TechnicianId));
                idLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));

                var textStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };
                // Column 1 places the text right of the checkbox, which stays in the default
                // column 0.
                Grid.SetColumn(textStack, 1);
                textStack.Children.Add(nameLabel);
                textStack.Children.Add(idLabel);

                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Both Auto columns size to their content, so the row is only as wide as its
                // controls.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.Children.Add(checkbox);
                grid.Children.Add(textStack);

                // With no padding, shadow or background, the frame only adds a 2-unit margin, and
                // Start keeps it from stretching.
                return new Frame
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                    HasShadow = false,
                    Margin = new Thickness(2),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Content = grid
                };
            });
        }
    }
}
