/*
 * Builds in code the list cell for one branch row. It lays out a two-column grid with the branch
 * name and address stacked on the left and an icon-font glyph on the right. Tapping anywhere on
 * the row sends the row's item to CommandSelectBranch on the nearest ancestor view model. All
 * other bindings resolve against the item itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class UserSetupPage : Xamarin.Forms.ContentPage {
        private sealed partial class BranchCheckMarkTemplate
        {
            /// <summary>
            /// Each call creates a new ViewCell and new controls, so rows share no control
            /// instances.
            /// </summary>
            internal object LoadDataTemplate() {
                var cell = new ViewCell();

                var grid = new Grid
                {
                    Padding = new Thickness(10d, 0d)
                };

                var tap = new TapGestureRecognizer();
                // The command is looked up on the ancestor UserSetupPageViewModel because the
                // row's own binding context is the branch item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandSelectBranch",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(UserSetupPageViewModel))));
                // The path "." passes the whole bound item as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                // The first column defaults to star width and takes the remaining space. The
                // second column sizes to the glyph.
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var textGrid = new Grid
                {
                    RowSpacing = 20d,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                textGrid.RowDefinitions.Add(new RowDefinition());

                var branchNameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = (double)Application.Current.Resources["FontSize14"],
                    LineBreakMode = LineBreakMode.WordWrap
                };
                branchNameLabel.SetBinding(Label.TextProperty, new Binding("BranchName"));
                // Text is black under the light theme and white under the dark theme.
                branchNameLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                textGrid.Children.Add(branchNameLabel);

                var addressLabel = new Label
                {
                    FontSize = (double)Application.Current.Resources["FontSize11"],
                    LineBreakMode = LineBreakMode.WordWrap
                };
                Grid.SetRow(addressLabel, 1);
                addressLabel.SetBinding(Label.TextProperty, new Binding("Address"));
                addressLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                textGrid.Children.Add(addressLabel);

                grid.Children.Add(textGrid);

                var selectedLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    Text = "\uF120",
                    TextColor = Color.LimeGreen,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(selectedLabel, 1);
                // A dynamic resource lets the font family follow later changes to that resource.
                selectedLabel.SetDynamicResource(Label.FontFamilyProperty, "IconizeShapesFontFamily");
                selectedLabel.FontSize = Device.GetNamedSize(NamedSize.Large, selectedLabel);
                // The glyph shows only while the item's Selected is true.
                selectedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected"));
                grid.Children.Add(selectedLabel);

                cell.View = grid;
                return cell;
            }
        }
    }
}
