/*
 * Builds the row template for the page's vehicle list and looks up converters by resource key.
 * Each row is a rounded frame that holds a VehicleTemplate and follows the light or dark theme.
 * Its width comes from an ancestor StackLayout. Tapping a row runs the view model's
 * vehicle-selection command with that row's item.
 */
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCPlanCheckoutPage : ContentPage
    {
        private DataTemplate CreateVehicleItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    HasShadow = false,
                    Padding = new Thickness(5),
                    CornerRadius = 10f,
                    Margin = new Thickness(10, 5)
                };
                frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#000000"));
                // Width follows the nearest ancestor StackLayout's Width, run through the
                // converter with parameter "20". If the key isn't found, the converter is null and
                // the width binds unconverted.
                frame.SetBinding(VisualElement.WidthRequestProperty,
                    new Binding("Width", BindingMode.Default, FindConverter("MenuFitWidthConverter"), "20", null,
                        new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(StackLayout))));

                var tap = new TapGestureRecognizer();
                // The row's own binding context is its item, so the command is looked up on the
                // nearest ancestor context of this view model type.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandOnSelectVehicle", source:
                        new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AMCPlanCheckoutPageViewModel))));
                // "." passes the whole bound item as the parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tap);

                frame.Content = new VehicleTemplate();

                return new ViewCell { View = frame };
            });
        }

        private IValueConverter FindConverter(string key)
        {
            // Page resources win over application resources. A page entry under this key that
            // isn't an IValueConverter returns null without checking the application.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
