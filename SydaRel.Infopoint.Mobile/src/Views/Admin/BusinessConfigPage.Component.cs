using System.Linq;
using SydaRel.Infopoint.Mobile.Resx;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Admin
{
    public partial class BusinessConfigPage : ContentPage
    {
        /// <summary>
        /// The page has no XAML: its view is the settings section built in code, with each module
        /// drawn by the module card template and each fee type by the ring-and-dot option
        /// template.
        /// </summary>
        private void InitializeComponent()
        {
            var section = (StackLayout)CreateBusinessSettingsSection();
            foreach (var modules in section.Children.OfType<CollectionView>())
            {
                modules.ItemTemplate = CreateAppModuleTemplate();
            }

            foreach (var option in section.Children.OfType<RadioButton>())
            {
                option.ControlTemplate = new ControlTemplate(() => new CheckTemplate().LoadDataTemplate());
            }

            Title = AppResources.StringBusinessConfig;
            section.Padding = new Thickness(10);
            Content = new ScrollView { Content = section };
        }
    }
}
