/*
 * Builds one inventory list row in code: a three-column grid holding a tappable icon, a
 * description label and a switch. Label and switch bind to the row's own item, while the icon's
 * tap runs a command on the page view model found up the tree and passes that item along.
 */
namespace SydaRel.Infopoint.Mobile.Views.Settings {
    using SydaRel.Infopoint.Mobile.ViewModels.Base;
    using SydaRel.Infopoint.Mobile.ViewModels.Settings;
    using Xamarin.Forms;
    
    
    public partial class BranchSetupPage : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class InventoryItemTemplate {
            internal object LoadDataTemplate() {
                var grid = new Grid();
                // The OnIdiom value cast to double picks the figure for the running device: 400 on
                // phones, 500 on tablets and desktops.
                grid.WidthRequest = (double)new OnIdiom<double> { Phone = 400, Desktop = 500, Tablet = 500 };
                grid.Padding = new Thickness(0, 5, 0, 5);
                grid.HorizontalOptions = LayoutOptions.FillAndExpand;
                // Star widths 15/70/15 share the row width by proportion: on a 400-wide phone row
                // that is 60, 280 and 60.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) });

                var deleteImage = new Image();
                deleteImage.Margin = new Thickness(5, 0, 0, 0);
                deleteImage.BackgroundColor = Color.Transparent;

                var deleteTap = new TapGestureRecognizer();
                // The row's binding context is the item, so the command is looked up on the
                // nearest ancestor binding context of that view model type.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandDeleteInventoryItems",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BranchSetupPageViewModel))));
                // "." binds the whole item, so the command receives the row that was tapped.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteImage.GestureRecognizers.Add(deleteTap);

                var deleteIcon = new FontImageSource();
                deleteIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
                deleteIcon.Size = (double)new OnIdiom<double> { Phone = 12, Tablet = 18, Desktop = 18 };
                deleteIcon.Glyph = "\uF128";
                deleteIcon.Color = Color.Red;
                deleteImage.Source = deleteIcon;
                grid.Children.Add(deleteImage);

                var descriptionLabel = new Label();
                Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.SetBinding(Label.TextProperty, nameof(InventoryCheckSelectitemViewModel.Description));
                // Black text under the light theme, white under the dark one.
                descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                descriptionLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                // Each lookup fails if its key is missing or its value is not a double; all three
                // run even though only one is used.
                var resources = Application.Current.Resources;
                descriptionLabel.FontSize = (double)new OnIdiom<double> {
                    Phone = (double)resources["FontSize11"],
                    Tablet = (double)resources["FontSize14"],
                    Desktop = (double)resources["FontSize14"]
                };
                grid.Children.Add(descriptionLabel);

                var switchLayout = new StackLayout();
                switchLayout.HorizontalOptions = LayoutOptions.End;
                Grid.SetColumn(switchLayout, 2);

                var commentSwitch = new Switch();
                // Switch.IsToggled binds two-way by default, so toggling writes back to the item.
                commentSwitch.SetBinding(Switch.IsToggledProperty, nameof(InventoryCheckSelectitemViewModel.IsCommentEnable));
                commentSwitch.HorizontalOptions = LayoutOptions.End;
                switchLayout.Children.Add(commentSwitch);
                grid.Children.Add(switchLayout);

                return grid;
            }
        }
    }
}
