using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class MaterialSetupPage : ContentPage
    {
        /// <summary>
        /// The page has no XAML: its view is the form CreateMaterialLayout builds, in a scroll view
        /// since it is taller than most screens once the editor grows, its entries captioned,
        /// followed by the save and delete buttons.
        /// </summary>
        private void InitializeComponent()
        {
            var form = (StackLayout)CreateMaterialLayout();

            var captions = new[] { AppResources.StringShortDescription, AppResources.StringDescription, "Code", AppResources.StringCategory };
            var captioned = 0;
            foreach (var child in form.Children)
            {
                if (child is InputView input && captioned < captions.Length)
                {
                    input.Placeholder = captions[captioned++];
                }
            }

            var prices = (StackLayout)form.Children[form.Children.Count - 1];
            ((Entry)prices.Children[0]).Placeholder = AppResources.StringCost;
            ((Entry)prices.Children[1]).Placeholder = AppResources.StringPrice;

            var save = new Button { Text = AppResources.StringSave };
            save.SetBinding(Button.CommandProperty, nameof(MaterialSetupPageViewModel.CommandSave));
            var delete = new Button { Text = AppResources.StringDelete };
            delete.SetBinding(Button.CommandProperty, nameof(MaterialSetupPageViewModel.CommandDelete));
            delete.SetBinding(IsVisibleProperty, nameof(MaterialSetupPageViewModel.CanDelete));
            form.Children.Add(save);
            form.Children.Add(delete);

            Content = new ScrollView { Content = form };
        }
    }
}
