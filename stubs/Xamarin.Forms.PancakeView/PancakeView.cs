// Stand-in for Xamarin.Forms.PancakeView's PancakeView: a ContentView that keeps its corner radii;
// its content, background, padding and gestures are Xamarin.Forms' own.
namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// A content view with rounded corners.
    /// </summary>
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        /// <summary>
        /// The radius of each corner (top left, top right, bottom left, bottom right).
        /// </summary>
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
