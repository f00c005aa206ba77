/*
 * A Xamarin.Forms page whose layout is declared in XAML markup.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views;

public partial class InsuranceReminderPage : ContentPage
{
    public InsuranceReminderPage()
    {
        // Builds the XAML-declared controls, which are null until this runs.
        InitializeComponent();
    }
}
