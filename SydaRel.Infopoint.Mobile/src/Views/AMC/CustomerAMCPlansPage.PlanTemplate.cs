/*
 * Builds the card shown for each plan in a list. Each time the template is instantiated, it
 * creates a fresh set of labels bound by path to that item's binding context. Pairs of labels are
 * shown or hidden by a single boolean flag. The page constructor loads the page's markup.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CustomerAMCPlansPage : ContentPage
{
    public CustomerAMCPlansPage()
    {
        // Loads the markup-defined elements, so anything declared in markup is usable only after
        // this call.
        InitializeComponent();
    }

    internal static DataTemplate CreatePlanTemplate()
    {
        // The lambda runs once per created item, so each card gets its own labels instead of
        // sharing instances.
        return new DataTemplate(() =>
        {
            // One converter instance serves both inverted bindings in a card.
            var invertedBool = new InvertedBoolConverter();

            var planName = new Label { FontAttributes = FontAttributes.Bold };
            planName.SetBinding(Label.TextProperty, "CustomerAMCPlan.PlanName");

            var fourWheeler = new Label { Text = "4W" };
            fourWheeler.SetBinding(VisualElement.IsVisibleProperty, "IsFourWheeler");

            var twoWheeler = new Label { Text = "2W" };
            // Binds the same flag inverted, so a false IsFourWheeler shows only 2W and a true one
            // shows only 4W.
            twoWheeler.SetBinding(VisualElement.IsVisibleProperty, "IsFourWheeler", converter: invertedBool);

            var vehicleNumber = new Label();
            vehicleNumber.SetBinding(Label.TextProperty, "VehicleDetail.Number");

            var makeModel = new Label();
            makeModel.SetBinding(Label.TextProperty, "MakeModel");

            var benefitsCount = new Label();
            benefitsCount.SetBinding(Label.TextProperty, "BenefitsCount");

            var totalDiscount = new Label();
            totalDiscount.SetBinding(Label.TextProperty, "TotalDiscount");

            var dateDescription = new Label();
            dateDescription.SetBinding(Label.TextProperty, "DateDescription");

            var startDate = new Label();
            startDate.SetBinding(Label.TextProperty, "StartDate");
            // A true IsQueue shows StartDate and hides EndDate, and a false one does the reverse.
            startDate.SetBinding(VisualElement.IsVisibleProperty, "IsQueue");

            var endDate = new Label();
            endDate.SetBinding(Label.TextProperty, "EndDate");
            endDate.SetBinding(VisualElement.IsVisibleProperty, "IsQueue", converter: invertedBool);

            var status = new Label { TextColor = Color.White, Padding = new Thickness(8, 2) };
            status.SetBinding(Label.TextProperty, "CustomerAMCPlan.Status");
            // Gives the white status text a per-item background taken from StatusColor.
            status.SetBinding(VisualElement.BackgroundColorProperty, "StatusColor");

            // Child order sets the vertical order in the card, and the type badges and vehicle
            // number share one horizontal row.
            return new Frame
            {
                Margin = new Thickness(10, 5),
                Content = new StackLayout
                {
                    Children =
                    {
                        planName,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { fourWheeler, twoWheeler, vehicleNumber }
                        },
                        makeModel,
                        benefitsCount,
                        totalDiscount,
                        dateDescription,
                        startDate,
                        endDate,
                        status
                    }
                }
            };
        });
    }
}
