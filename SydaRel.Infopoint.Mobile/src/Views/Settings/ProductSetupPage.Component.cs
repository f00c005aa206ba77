using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class ProductSetupPage : ContentPage
    {
        /// <summary>
        /// The page has no XAML: its view is the form BuildProductSetupLayout builds, its entries
        /// and switches captioned, followed by the fields the view model checks that the form
        /// leaves out (category, retail price outside India and the UAE, tax, stock on hand) and
        /// the save and delete buttons.
        /// </summary>
        private void InitializeComponent()
        {
            var scroll = (ScrollView)BuildProductSetupLayout();
            var form = (StackLayout)scroll.Content;

            var captions = new[]
            {
                AppResources.StringShortDescription, AppResources.StringSKU, "Code", AppResources.StringColor, AppResources.StringSize,
                AppResources.StringDescription, AppResources.StringCost, AppResources.StringPrice
            };
            var captioned = 0;
            foreach (var child in form.Children)
            {
                if (child is Entry entry && captioned < captions.Length)
                {
                    entry.Placeholder = captions[captioned++];
                }
                else if (child is Editor editor)
                {
                    editor.Placeholder = captions[captioned++];
                }
            }

            var switchCaptions = new[] { AppResources.StringTrackInventory, AppResources.StringDefault, AppResources.StringActive };
            var switches = 0;
            for (var index = 0; index < form.Children.Count && switches < switchCaptions.Length; index++)
            {
                if (form.Children[index] is Switch)
                {
                    form.Children.Insert(index++, new Label { Text = switchCaptions[switches++] });
                }
            }

            var newCategory = new Entry { Placeholder = AppResources.StringCategory };
            newCategory.SetBinding(Entry.TextProperty, nameof(ProductSetupPageViewModel.NewProductCategory));
            newCategory.SetBinding(IsVisibleProperty, nameof(ProductSetupPageViewModel.EnterNewCategory));
            var category = new Picker { Title = AppResources.StringCategory };
            category.SetBinding(Picker.ItemsSourceProperty, nameof(ProductSetupPageViewModel.ProductCategories));
            category.SetBinding(Picker.SelectedItemProperty, nameof(ProductSetupPageViewModel.Class));
            category.SetBinding(IsVisibleProperty, nameof(ProductSetupPageViewModel.EnterNewCategory), converter: new NegateBoolConverter());

            var retailPrice = new Entry { Placeholder = AppResources.StringRetailPrice, Keyboard = Keyboard.Numeric };
            retailPrice.SetBinding(Entry.TextProperty, nameof(ProductSetupPageViewModel.RetailPrice));
            retailPrice.SetBinding(IsVisibleProperty, nameof(ProductSetupPageViewModel.IsIndiaSelected), converter: new NegateBoolConverter());

            var taxPercent = new Entry { Placeholder = AppResources.StringTaxPercent, Keyboard = Keyboard.Numeric };
            taxPercent.SetBinding(Entry.TextProperty, nameof(ProductSetupPageViewModel.TaxPercent));
            var taxSection = (StackLayout)form.Children[form.Children.Count - 1];
            taxSection.Children.Add(taxPercent);

            var onHand = new Entry { Placeholder = AppResources.StringOnHand, Keyboard = Keyboard.Numeric };
            onHand.SetBinding(Entry.TextProperty, nameof(ProductSetupPageViewModel.OnHand));

            var save = new Button { Text = AppResources.StringSave };
            save.SetBinding(Button.CommandProperty, nameof(ProductSetupPageViewModel.CommandSave));
            save.SetBinding(IsEnabledProperty, nameof(ProductSetupPageViewModel.IsDetailsFilled));
            var delete = new Button { Text = AppResources.StringDelete };
            delete.SetBinding(Button.CommandProperty, nameof(ProductSetupPageViewModel.CommandDelete));
            delete.SetBinding(IsVisibleProperty, nameof(ProductSetupPageViewModel.CanDelete));

            form.Children.Add(newCategory);
            form.Children.Add(category);
            form.Children.Add(retailPrice);
            form.Children.Add(onHand);
            form.Children.Add(save);
            form.Children.Add(delete);

            Content = scroll;
        }
    }
}
