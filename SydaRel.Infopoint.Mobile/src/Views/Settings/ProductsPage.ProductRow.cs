/*
 * Builds the row template for a products list: each row wraps a ProductTemplate in a grid that is
 * enabled by the page view model's CanUserEditProduct and, when tapped, runs CommandEditProduct
 * with the row's item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using SydaRel.Infopoint.Mobile.Views.Base;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsPage : ContentPage
    {
        private static DataTemplate CreateProductItemTemplate()
        {
            // The lambda runs once per created cell, so each row gets its own grid and gesture
            // recognizer.
            return new DataTemplate(() =>
            {
                // The row's BindingContext is the product, so page-level properties are found by
                // searching ancestors for a ProductsPageViewModel context.
                var pageViewModelSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ProductsPageViewModel));

                var grid = new Grid();
                grid.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanUserEditProduct", source: pageViewModelSource));

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandEditProduct", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ProductsPageViewModel))));
                // Binding "." passes the row's whole bound item to the edit command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                grid.GestureRecognizers.Add(tapGesture);
                grid.Children.Add(new ProductTemplate());

                return new ViewCell { View = grid };
            });
        }
    }
}
