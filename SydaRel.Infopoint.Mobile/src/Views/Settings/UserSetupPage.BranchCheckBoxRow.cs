/*
 * Builds the row template for a branch list, where each cell stacks a branch's name and address on
 * the left with a check box on the right, bound by the property names of SelectBranchViewModel.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserSetupPage : ContentPage
    {
        private DataTemplate CreateBranchItemTemplate()
        {
            // The factory runs once for each cell created, so every row gets its own controls,
            // which bind to that cell's item.
            return new DataTemplate(() =>
            {
                var branchNameLabel = new Label();
                branchNameLabel.SetBinding(Label.TextProperty, nameof(SelectBranchViewModel.BranchName));

                var addressLabel = new Label();
                addressLabel.SetBinding(Label.TextProperty, nameof(SelectBranchViewModel.Address));

                var selectedCheckBox = new CheckBox();
                // TwoWay, so ticking the box writes back to Selected on the item.
                selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(SelectBranchViewModel.Selected), BindingMode.TwoWay);

                // FillAndExpand lets the text take the spare width, pushing the check box to the
                // right edge.
                var textLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { branchNameLabel, addressLabel }
                };

                var rowLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { textLayout, selectedCheckBox }
                };

                return new ViewCell { View = rowLayout };
            });
        }
    }
}
