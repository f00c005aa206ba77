/*
 * Builds the item template for the app-module list: each item shows a checkbox bound to the item's
 * IsChecked state and a label bound to its DisplayName, inside a borderless frame. Tapping the
 * frame calls the command on the page's view model, not the item's, and passes the checkbox as the
 * parameter.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Admin;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Admin
{
    public partial class BusinessConfigPage : ContentPage
    {

        private DataTemplate CreateAppModuleTemplate()
        {
            // The factory runs once per displayed item, so each item gets its own checkbox, label,
            // grid and frame.
            return new DataTemplate(() =>
            {
                var checkbox = new CheckBox
                {
                    StyleId = "checkbox",
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.Center
                };
                checkbox.SetBinding(CheckBox.IsCheckedProperty, nameof(AppModulesViewModel.IsChecked));

                var label = new Label
                {
                    Margin = new Thickness(0),
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.TextProperty, nameof(AppModulesViewModel.DisplayName));
                // The text is black under the light app theme and white under the dark one.
                label.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                // The checkbox stays in column 0 by default, and the label sits to its right.
                Grid.SetColumn(label, 1);

                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.Children.Add(checkbox);
                grid.Children.Add(label);

                var frame = new Frame
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                    HasShadow = false,
                    Margin = new Thickness(2),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start
                };

                var tap = new TapGestureRecognizer();
                // The frame's binding context is the module item, so the binding walks up to the
                // nearest ancestor whose binding context is a BusinessConfigPageViewModel to find
                // CommandToggleCheckbox.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandToggleCheckbox",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BusinessConfigPageViewModel))));
                // The command receives the checkbox control itself, not the bound item.
                tap.CommandParameter = checkbox;
                frame.GestureRecognizers.Add(tap);

                frame.Content = grid;
                return frame;
            });
        }
    }
}
