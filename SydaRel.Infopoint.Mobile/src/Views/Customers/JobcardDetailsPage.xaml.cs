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

        // The details, the technicians' rows and the photos' cards are built in code.
        DetailsView.Content = BuildJobcardDetailsLayout();
        BindableLayout.SetItemTemplate(TechniciansView, CreateTechnicianTemplate());
        BindableLayout.SetItemTemplate(PicturesView, new DataTemplate(CreatePictureTemplate));
    }
}
