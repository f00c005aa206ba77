/*
 * Builds the tablet row template for the customer list: each row is a ViewCell wrapping a frame
 * that hosts CustomerTabletTemplate, with a theme-dependent background and a width bound to
 * CustomersView's Width through a converter. Tapping a row sends that row's data to the page view
 * model's CommandCheckOut. FindResource finds the converter by searching this view's ancestors,
 * then the application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.TemplateSelectors;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Base;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    public partial class CustomersTemplate : ContentView
    {
        private DataTemplate CreateCustomerTabletItemTemplate()
        {
            // The factory runs for each realized row, so every cell gets its own frame, recognizer
            // and bindings.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    Margin = new Thickness(10, 5),
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0, 0, 0, 0),
                    CornerRadius = 4f,
                    HasShadow = false
                };

                frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));

                frame.SetBinding(VisualElement.WidthRequestProperty, new Binding(
                    "Width",
                    source: CustomersView,
                    converter: FindResource("MenuFitWidthConverter") as IValueConverter,
                    converterParameter: "20"));

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    "CommandCheckOut",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomersPageViewModel))));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tap);

                frame.Content = new CustomerTabletTemplate();

                return new ViewCell { View = frame };
            });
        }

        private object FindResource(string key)
        {
            Element element = this;
            while (element != null)
            {
                // Only VisualElements are checked for Resources, but the walk still follows Parent
                // through any other element.
                if (element is VisualElement visual
                    && visual.Resources != null
                    && visual.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }
                element = element.Parent;
            }

            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue;
            }

            return null;
        }
    }
}
