/*
 * Builds, in code, the list cell that shows one customer benefit: a themed, rounded frame around a
 * three-row grid with the description, the redemption counts and the total saved.
 * CreateCustomerBenefitTemplate wraps the cell factory in a DataTemplate, so a new cell is built
 * whenever the list asks for one. Tapping the frame runs CommandViewVisits on the nearest ancestor
 * whose binding context is a CustomerBenefitsPageViewModel, and passes it the tapped item.
 * Captions are translated once, when the cell is built, while the values come from bindings on the
 * item.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerBenefitsPage : ContentPage
    {
        public CustomerBenefitsPage()
        {
            InitializeComponent();
        }

        internal static DataTemplate CreateCustomerBenefitTemplate()
        {
            // The template keeps the factory method, not a built view, so each call produces
            // separate controls for each item.
            return new DataTemplate(CreateCustomerBenefitCell);
        }

        private static object CreateCustomerBenefitCell()
        {
            var frame = new Frame
            {
                Margin = new Thickness(5, 5),
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 0, 0, 0),
                CornerRadius = 10f,
                HasShadow = false
            };
            // The first colour is used in the light theme and the second in the dark theme, so the
            // card is white in light mode and black in dark mode.
            frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);

            var tapGesture = new TapGestureRecognizer();
            // The cell's binding context is the list item, so the command is found by walking up
            // to the first ancestor whose BindingContext is of the page view model type.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("CommandViewVisits",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomerBenefitsPageViewModel))));
            // The "." path binds the parameter to the item itself, so the command receives the
            // benefit that was tapped.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            frame.GestureRecognizers.Add(tapGesture);

            var mainGrid = new Grid { Margin = new Thickness(5) };
            // The three auto-height rows hold the description, the redemptions block and the
            // savings block. A child with no row set goes into row 0.
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var descriptionLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // This path is resolved against the item, so the item must have a CustomerBenefit with
            // a Description. Text that is too long is cut off at the end.
            descriptionLabel.SetBinding(Label.TextProperty, "CustomerBenefit.Description");
            descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            mainGrid.Children.Add(descriptionLabel);

            var redemptionsGrid = new Grid();
            Grid.SetRow(redemptionsGrid, 1);
            redemptionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            redemptionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The two 50-star columns split the width in half. Only their ratio matters, so 1 and
            // 1 would give the same layout.
            redemptionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            redemptionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

            var redemptionsDoneCaption = new Label
            {
                Text = Translate("StringRedemptionsDone"),
                FontSize = 12
            };
            redemptionsDoneCaption.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
            redemptionsGrid.Children.Add(redemptionsDoneCaption);

            var redemptionsCountLabel = new Label { FontSize = 14 };
            Grid.SetRow(redemptionsCountLabel, 1);
            redemptionsCountLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            redemptionsCountLabel.SetBinding(Label.TextProperty, "RedemptionsCount");
            redemptionsGrid.Children.Add(redemptionsCountLabel);

            var remainingCaption = new Label
            {
                Text = Translate("StringRemainingRedemptions"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            remainingCaption.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
            Grid.SetColumn(remainingCaption, 1);
            redemptionsGrid.Children.Add(remainingCaption);

            var remainingLabel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(remainingLabel, 1);
            Grid.SetColumn(remainingLabel, 1);
            remainingLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            remainingLabel.SetBinding(Label.TextProperty, "RemainingRedemptions");
            redemptionsGrid.Children.Add(remainingLabel);

            mainGrid.Children.Add(redemptionsGrid);

            var savingsGrid = new Grid();
            Grid.SetRow(savingsGrid, 2);
            savingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The auto column is sized to fit the caption. The second column has no width set, so
            // it defaults to one star and takes the rest of the space.
            savingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            savingsGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var totalSavedCaption = new Label
            {
                Text = Translate("StringTotalAmountSaved"),
                FontSize = 12
            };
            totalSavedCaption.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
            savingsGrid.Children.Add(totalSavedCaption);

            var totalSavedLabel = new Label
            {
                TextColor = Color.Green,
                FontSize = 14
            };
            Grid.SetColumn(totalSavedLabel, 1);
            totalSavedLabel.SetBinding(Label.TextProperty, "TotalAmountSaved");
            savingsGrid.Children.Add(totalSavedLabel);

            mainGrid.Children.Add(savingsGrid);

            frame.Content = mainGrid;

            // A ListView item template must produce a Cell, so the frame is wrapped in a ViewCell.
            return new ViewCell { View = frame };
        }

        private static string Translate(string key)
        {
            // Calls ProvideValue through the IMarkupExtension interface, passes null as the
            // service provider, and casts the result to a string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
