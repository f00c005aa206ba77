/*
 * Builds the view for one picture item: a rounded, clipped frame around a grid holding a 100×100
 * image. Tapping the image sends the item to the page view model's enlarge command.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Customers;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    public partial class JobcardDetailsPage : ContentPage
    {
        /// <summary>
        /// Each call creates new controls, so no view is shared between items.
        /// </summary>
        private static object CreatePictureTemplate()
        {
            // Zero padding plus clipping makes the image corners follow the frame's 5-unit
            // rounding.
            var frame = new Frame
            {
                HasShadow = false,
                CornerRadius = 5f,
                Padding = new Thickness(0),
                IsClippedToBounds = true,
                Margin = new Thickness(5)
            };

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var image = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 100,
                WidthRequest = 100
            };
            // The path "." binds to the item itself rather than to one of its properties.
            image.SetBinding(Image.SourceProperty, ".");

            var tapGesture = new TapGestureRecognizer();
            // The item's own binding context is the picture, so the command is found on the
            // nearest ancestor whose binding context is a JobcardDetailsPageViewModel.
            tapGesture.SetBinding(
                TapGestureRecognizer.CommandProperty,
                new Binding(
                    "CommandEnlargePicture",
                    source: new RelativeBindingSource(
                        RelativeBindingSourceMode.FindAncestorBindingContext,
                        typeof(JobcardDetailsPageViewModel))));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            image.GestureRecognizers.Add(tapGesture);

            grid.Children.Add(image);
            frame.Content = grid;
            return frame;
        }
    }

}
