using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views;

/// <summary>
/// The reservation page for tablet.
/// </summary>
public partial class ReservationPageTablet : ContentPage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ReservationPageTablet"/> class.
    /// </summary>
    public ReservationPageTablet()
    {
        // Builds the page's controls from its XAML markup; named elements are null until this
        // runs.
        this.InitializeComponent();
        TimesView.ItemTemplate = CreateReservationTimeTemplate();
        ProductsView.ItemTemplate = new DataTemplate(new ProductCellTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
    }
}
