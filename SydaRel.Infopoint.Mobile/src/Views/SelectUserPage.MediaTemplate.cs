/*
 * Builds the visual tree for one message attachment in code instead of XAML, and resolves every
 * binding against a MessageMediaViewModel context. Image, video and document layers share a single
 * Grid cell. Each layer's IsVisible is bound to its own flag on the view model, so which layer
 * shows depends on that flag. The video layer puts a play badge over a thumbnail. The document
 * layer shows an icon above a text line.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Base;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class SelectUserPage : PopupPage
    {
        // Item layout for a message attachment (image, video or document), bound to a MessageMediaViewModel.
        private static View LoadMediaTemplate()
        {
            // No rows or columns are defined, so all three layers overlap in one cell. If more
            // than one flag were true, the later-added layer would draw on top.
            var layout = new Grid();

            // Image attachment
            var image = new Image
            {
                Aspect = Aspect.AspectFill
            };
            // These bindings name a path but no source, so they resolve against the BindingContext
            // the returned view inherits.
            image.SetBinding(VisualElement.IsVisibleProperty, nameof(MessageMediaViewModel.IsImage));
            image.SetBinding(Image.SourceProperty, nameof(MessageMediaViewModel.Image));
            // Only width is bound. Height is left to the grid's layout.
            image.SetBinding(VisualElement.WidthRequestProperty, nameof(MessageMediaViewModel.MediaWidthScaled));
            layout.Children.Add(image);

            // Video attachment
            var videoGrid = new Grid();
            // The thumbnail and the play badge are children of this grid, so they show and hide
            // together.
            videoGrid.SetBinding(VisualElement.IsVisibleProperty, nameof(MessageMediaViewModel.IsVideo));
            videoGrid.SetBinding(VisualElement.WidthRequestProperty, nameof(MessageMediaViewModel.MediaWidthScaled));

            var thumbnail = new Image
            {
                Aspect = Aspect.AspectFill
            };
            // The thumbnail has no visibility binding of its own. It depends on videoGrid's
            // IsVisible.
            thumbnail.SetBinding(Image.SourceProperty, nameof(MessageMediaViewModel.Thumbnail));
            videoGrid.Children.Add(thumbnail);

            var playIconSource = new FontImageSource
            {
                Glyph = "\uF215",
                Size = 10d,
                Color = Color.DimGray
            };
            // The font family comes from a dynamic resource key, so the glyph depends on a
            // resource with that key being reachable. It also updates if that resource changes.
            playIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");

            var playIcon = new Image
            {
                Margin = new Thickness(2d, 0d, 0d, 0d),
                Aspect = Aspect.AspectFit,
                Source = playIconSource
            };

            // The frame is centered in the video grid and sits over the thumbnail because it is
            // added after it. The 2-unit left margin on the icon nudges the glyph right within the
            // frame.
            var playFrame = new Frame
            {
                Margin = new Thickness(0d),
                Padding = new Thickness(5d),
                BackgroundColor = Color.LightGray,
                CornerRadius = 10f,
                HasShadow = false,
                HeightRequest = 10d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 10d,
                Content = playIcon
            };
            videoGrid.Children.Add(playFrame);
            layout.Children.Add(videoGrid);

            // Document attachment
            var documentGrid = new Grid();
            // Unlike the other layers, this one has no width binding. Its size comes from the
            // 100-wide frame.
            documentGrid.SetBinding(VisualElement.IsVisibleProperty, nameof(MessageMediaViewModel.IsDocument));

            var documentFrame = new Frame
            {
                Margin = new Thickness(2d),
                Padding = new Thickness(0d),
                BackgroundColor = Color.White,
                BorderColor = Color.Silver,
                CornerRadius = 2f,
                HasShadow = false,
                WidthRequest = 100d
            };

            var documentContent = new Grid
            {
                RowSpacing = 0d
            };
            // Row 0 sizes to the icon. Row 1 takes the remaining height, and the label's End
            // alignment keeps its text at the bottom of the frame.
            documentContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            documentContent.RowDefinitions.Add(new RowDefinition());

            var documentIconSource = new FontImageSource
            {
                Glyph = "\uF12E",
                Size = 50d,
                Color = Color.Goldenrod
            };
            documentIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");

            var documentIcon = new Image
            {
                Margin = new Thickness(0d, 10d, 0d, 0d),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = documentIconSource
            };
            documentContent.Children.Add(documentIcon);

            var documentInfo = new Label
            {
                Margin = new Thickness(2d, 0d),
                FontSize = 9d,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.End
            };
            // Only the label is moved to row 1. The icon stays in the default row 0.
            Grid.SetRow(documentInfo, 1);
            documentInfo.SetBinding(Label.TextProperty, nameof(MessageMediaViewModel.MediaInfo));
            documentContent.Children.Add(documentInfo);

            documentFrame.Content = documentContent;
            documentGrid.Children.Add(documentFrame);
            layout.Children.Add(documentGrid);

            // The method is static and creates new controls on each call, so returned views share
            // no state.
            return layout;
        }
    }
}
