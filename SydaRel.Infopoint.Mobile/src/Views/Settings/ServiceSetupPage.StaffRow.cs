/*
 * Builds, in code, the row template for the staff list on the service setup page. Each row binds
 * to one staff item. Its name and id sit in a two-row text stack on the left, and an icon glyph on
 * the right shows only while the item's Selected is true. Tapping the row sends the item to the
 * page view model's staff selection command. Font sizes come from resources looked up on the page
 * first, then on the application.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceSetupPage : ContentPage
    {
        private DataTemplate CreateStaffTemplate()
        {
            // The factory runs once for each realized row, so every row gets its own grid, tap
            // recognizer and labels, all bound to that row's item.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(10, 5),
                    AutomationId = "ServiceSetup_SelectStaff"
                };

                var tap = new TapGestureRecognizer();
                // The row's context is a staff item, so the command is found on the nearest
                // ancestor whose BindingContext is a ServiceSetupPageViewModel. A plain path would
                // look for CommandSelectStaff on the item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandSelectStaff",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceSetupPageViewModel))));
                // The "." path passes the tapped staff item itself as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                // The star column gives the text all remaining width, and the Auto column is only
                // as wide as the icon.
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var textGrid = new Grid
                {
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The Auto row fits the name, and the id takes what is left.
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                textGrid.RowDefinitions.Add(new RowDefinition());

                var nameLabel = new Label
                {
                    FontSize = GetResourceValue<double>("FontSize14"),
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(ServiceStaffViewModel.Name)));
                // The first colour applies in the light theme and the second in the dark theme.
                nameLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                textGrid.Children.Add(nameLabel);

                var idLabel = new Label
                {
                    FontSize = GetResourceValue<double>("FontSize11"),
                    LineBreakMode = LineBreakMode.WordWrap
                };
                Grid.SetRow(idLabel, 1);
                idLabel.SetBinding(Label.TextProperty, new Binding(nameof(ServiceStaffViewModel.Id)));
                idLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                textGrid.Children.Add(idLabel);

                grid.Children.Add(textGrid);

                var selectedLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    HorizontalOptions = LayoutOptions.End,
                    Text = "\uF120",
                    TextColor = Color.LimeGreen,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(selectedLabel, 1);
                selectedLabel.SetDynamicResource(Label.FontFamilyProperty, "IconizeShapesFontFamily");
                // Visibility follows Selected, so the icon toggles without rebuilding the row.
                selectedLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ServiceStaffViewModel.Selected)));
                grid.Children.Add(selectedLabel);

                return grid;
            });
        }

        /// <summary>
        /// A missing key in both dictionaries makes the application indexer throw, and a value of
        /// another type fails the cast.
        /// </summary>
        private T GetResourceValue<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;

            return (T)Application.Current.Resources[key];
        }
    }
}
