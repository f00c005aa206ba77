/*
 * Builds the view for one benefit item as a four-row grid holding a bold name, a code, a
 * description and a thin separator. The labels take their text from the row's AMCServiceItem,
 * while the code and description visibility follows the page view model's ByItemSelected flag, so
 * changing that flag shows or hides them in every row. Colours follow the app's light or dark
 * theme.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCBenefitSetupPage : ContentPage
    {
        private sealed partial class BenefitItemTemplate
        {
            /// <summary>
            /// Creates a fresh Grid on every call, so no views are shared between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = new Grid
                {
                    RowDefinitions = Rows.Define(Auto, Auto, Auto, Auto)
                };

                // Without a Row call, the name stays in row 0.
                var nameLabel = new Label
                {
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold
                }
                .Bind(Label.TextProperty, nameof(AMCServiceItem.Name));
                nameLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                root.Children.Add(nameLabel);

                var codeLabel = new Label
                {
                    FontSize = 14
                }
                .Row(1)
                .Bind(Label.TextProperty, nameof(AMCServiceItem.Code))
                .Bind(VisualElement.IsVisibleProperty, "ByItemSelected",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AMCBenefitSetupPageViewModel)));
                codeLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                root.Children.Add(codeLabel);

                var descriptionLabel = new Label
                {
                    FontSize = 12
                }
                .Row(2)
                .Bind(Label.TextProperty, nameof(AMCServiceItem.Description))
                .Bind(VisualElement.IsVisibleProperty, "ByItemSelected",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AMCBenefitSetupPageViewModel)));
                descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.Gray, Color.LightGray);
                root.Children.Add(descriptionLabel);

                // One unit high with a 5-unit bottom margin, leaving a gap before the next item.
                var separator = new BoxView
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 0, 5),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                }
                .Row(3);
                separator.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.Gray, Color.LightGray);
                root.Children.Add(separator);

                return root;
            }
        }
    }
}
