/*
 * Builds the product detail page's content in code: a vertical stack of a home button, two images,
 * read-only check boxes and text labels, wrapped in a scroll view. Each control is bound by a path
 * string with no source of its own, so the bindings resolve against the binding context the
 * returned view inherits once it is placed in the page. A separate method loads the page's XAML
 * markup at run time.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class ProductDetailPage : ContentPage
    {
        void __InitComponentRuntime()
        {
            // LoadFromXaml fills this instance from the XAML associated with the ProductDetailPage
            // type.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(SydaRel.Infopoint.Mobile.Views.ProductDetailPage));
        }

        private View CreateProductDetailsLayout()
        {
            var homeButton = new Button();
            // nameof yields the plain string "CommandGoHome", so the lookup still happens on
            // whatever the binding context is, but renaming the view model property keeps this
            // path in step at compile time.
            homeButton.SetBinding(Button.CommandProperty, nameof(ProductDetailPageViewModel.CommandGoHome));

            var thumbnailImage = new Image();
            // Both images bind the same ImageUrl path.
            thumbnailImage.SetBinding(Image.SourceProperty, "Product.ImageUrl");

            var productImage = new Image();
            productImage.SetBinding(Image.SourceProperty, "Product.ImageUrl");

            // Disabled, so the box only shows the bound value and the user can't toggle it.
            var serviceCheckBox = new CheckBox { IsEnabled = false };
            serviceCheckBox.SetBinding(CheckBox.IsCheckedProperty, "Product.Service");

            var trackInventoryCheckBox = new CheckBox { IsEnabled = false };
            trackInventoryCheckBox.SetBinding(CheckBox.IsCheckedProperty, "Product.TrackInventory");

            // Children stack top to bottom in the order they are added below, so this order is the
            // on-screen order.
            var layout = new StackLayout();
            layout.Children.Add(homeButton);
            layout.Children.Add(thumbnailImage);
            layout.Children.Add(productImage);
            layout.Children.Add(CreateBoundLabel("Product.ShortDesc"));
            layout.Children.Add(CreateBoundLabel("Product.Code"));
            layout.Children.Add(CreateBoundLabel("Product.Color"));
            layout.Children.Add(CreateBoundLabel("Product.Size"));
            layout.Children.Add(CreateBoundLabel("Product.Description"));
            layout.Children.Add(CreateBoundLabel("Product.Price"));
            layout.Children.Add(CreateBoundLabel("Product.RetailPrice"));
            layout.Children.Add(serviceCheckBox);
            layout.Children.Add(CreateBoundLabel("Product.ServiceTime"));
            layout.Children.Add(CreateBoundLabel("Product.OnHandQuantity"));
            layout.Children.Add(CreateBoundLabel("Product.OnOrderQuantity"));
            layout.Children.Add(CreateBoundLabel("Product.ReservedQuantity"));
            layout.Children.Add(CreateBoundLabel("Product.Class"));
            layout.Children.Add(CreateBoundLabel("Product.ClassDescription"));
            layout.Children.Add(trackInventoryCheckBox);
            layout.Children.Add(CreateBoundLabel("Product.Fineline"));
            layout.Children.Add(CreateBoundLabel("Product.FinelineDescription"));
            layout.Children.Add(CreateBoundLabel("Product.Department"));

            // The ScrollView lets the stack scroll when it is taller than the screen.
            return new ScrollView { Content = layout };
        }

        private static Label CreateBoundLabel(string path)
        {
            // Each call makes a new label whose Text follows the given path; a path that doesn't
            // resolve leaves the label empty instead of throwing.
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
