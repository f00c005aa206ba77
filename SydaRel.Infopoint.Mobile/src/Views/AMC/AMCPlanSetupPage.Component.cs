using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCPlanSetupPage : ContentPage
    {
        /// <summary>
        /// The page has no XAML: its view is the form BuildLayout builds, its switches captioned,
        /// the branches drawn by the branch card and the benefits by the benefit row, followed by
        /// the terms the view model checks and the save (or approve) button.
        /// </summary>
        private void InitializeComponent()
        {
            BuildLayout();
            var form = (StackLayout)((ScrollView)Content).Content;

            var switchCaptions = new[] { AppResources.StringActive, AppResources.StringSignature };
            var switches = 0;
            for (var index = 0; index < form.Children.Count && switches < switchCaptions.Length; index++)
            {
                if (form.Children[index] is Switch)
                {
                    form.Children.Insert(index++, new Label { Text = switchCaptions[switches++] });
                }
            }

            var lists = 0;
            foreach (var child in form.Children)
            {
                if (child is CollectionView list)
                {
                    list.ItemTemplate = lists++ == 0 ? CreateBranchSelectionTemplate() : new DataTemplate(new BenefitRowTemplate().LoadDataTemplate);
                }
            }

            var termsAndConditions = new Editor { Placeholder = AppResources.StringTermsAndConditions };
            termsAndConditions.SetBinding(Editor.TextProperty, nameof(AMCPlanSetupPageViewModel.TandC));
            termsAndConditions.SetBinding(IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEdit));

            var save = new Button();
            save.SetBinding(Button.TextProperty, nameof(AMCPlanSetupPageViewModel.ButtonDescription));
            save.SetBinding(Button.CommandProperty, nameof(AMCPlanSetupPageViewModel.CommandSave));
            save.SetBinding(IsVisibleProperty, nameof(AMCPlanSetupPageViewModel.ReadOnly), converter: new Converters.NegateBoolConverter());

            form.Children.Add(termsAndConditions);
            form.Children.Add(save);
        }
    }
}
