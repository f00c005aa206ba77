/*
 * Builds the item template for a technician row on the job card details page: a word-wrapping
 * label bound to the technician's name sits in a horizontal stack inside a fixed-height,
 * transparent, shadowless frame.
 */
namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    using SydaRel.Infopoint.Mobile.ViewModels.Base;
    using Xamarin.Forms;

    /// <summary>
    /// Work Order Details
    /// </summary>
    public partial class JobcardDetailsPage : ContentPage
    {
        /// <summary>
        /// Item template for a technician assigned to the work order.
        /// </summary>
        private static DataTemplate CreateTechnicianTemplate()
        {
            // The factory lambda runs for each rendered item, so every row gets its own controls
            // rather than sharing one instance.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    Margin = new Thickness(0),
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // The path resolves against each item's binding context, and nameof keeps it
                // matched to the view model property if it is renamed.
                nameLabel.SetBinding(Label.TextProperty, nameof(TechnicianViewModel.TechnitianName));

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                layout.Children.Add(nameLabel);

                // Rows request a height of 50, so long wrapped names share that height, and a
                // 10-unit left margin indents each row.
                return new Frame
                {
                    Padding = new Thickness(0),
                    HeightRequest = 50d,
                    BackgroundColor = Color.Transparent,
                    HasShadow = false,
                    Margin = new Thickness(10d, 0d, 0d, 0d),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = layout
                };
            });
        }
    }
}
