using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Customers;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class JobcardDetailsPage : ContentPage
{
    /// <summary>
    /// Builds the page from its XAML, compiled ahead via XamlCompilation.
    /// </summary>
    public JobcardDetailsPage()
    {
        // Must run first; named XAML elements stay null until it does.
        InitializeComponent();
    }
}
