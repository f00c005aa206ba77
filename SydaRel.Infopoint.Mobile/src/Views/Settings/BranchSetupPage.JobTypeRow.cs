/*
 * Builds the view for one job-type row: a two-column grid with a red delete icon on the left and
 * the item's description on the right. Tapping the icon runs a command on the page's
 * BranchSetupPageViewModel and passes it the row's own item. Width, icon size and font size vary
 * by device idiom.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class BranchSetupPage : ContentPage
    {
        private sealed partial class JobTypeItemTemplate
        {
            /// <summary>
            /// Creates a new grid on each call, so no view instance is shared between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    WidthRequest = new OnIdiom<double> { Phone = 300, Tablet = 500, Desktop = 500 },
                    Padding = new Thickness(0, 5, 0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Star widths split the row 15:85. For example, on a phone at 300 units wide the
                // icon column gets 45 and the label column gets 255, because the padding is
                // vertical only.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(85, GridUnitType.Star) });

                var deleteIcon = new FontImageSource
                {
                    Size = new OnIdiom<double> { Phone = 12, Tablet = 18, Desktop = 18 },
                    Glyph = "\uF128",
                    Color = Color.Red
                };
                deleteIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");

                var deleteImage = new Image
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Source = deleteIcon
                };
                Grid.SetColumn(deleteImage, 0);

                var deleteTap = new TapGestureRecognizer();
                // FindAncestorBindingContext walks up to the first ancestor whose BindingContext
                // is a BranchSetupPageViewModel, so the row reaches the page's command even though
                // its own context is the item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandDeleteJobTypes",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BranchSetupPageViewModel))));
                // The path "." passes the row's whole binding context as the command parameter.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteImage.GestureRecognizers.Add(deleteTap);
                grid.Children.Add(deleteImage);

                var descriptionLabel = new Label
                {
                    Margin = new Thickness(0),
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = new OnIdiom<double>
                    {
                        Phone = (double)Application.Current.Resources["FontSize11"],
                        Tablet = (double)Application.Current.Resources["FontSize14"],
                        Desktop = (double)Application.Current.Resources["FontSize14"]
                    }
                };
                descriptionLabel.SetBinding(Label.TextProperty, nameof(CheckSelectItemViewModel.Description));
                // Text is black in the light theme and white in the dark theme.
                descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                Grid.SetColumn(descriptionLabel, 1);
                grid.Children.Add(descriptionLabel);

                return grid;
            }
        }
    }
}
