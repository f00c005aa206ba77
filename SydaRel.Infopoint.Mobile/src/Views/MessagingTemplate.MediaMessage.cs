/*
 * Builds in code the visual tree for one media chat message: a root grid holding separate branches
 * for image, video and document messages, each shown or hidden by a boolean on the bound message
 * item. Plain bindings such as IsImage, Loading, MediaWidthScaled and MessageId resolve against
 * that item. The long-press and click commands come instead from the nearest ancestor whose
 * BindingContext is a MessagingPageViewModel. The image and video branches share one loading
 * pattern: a gray overlay with a progress ring bound to ProgressValue, shown while Loading is
 * true.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Effects;
using SydaRel.Infopoint.Mobile.ViewModels;
using ProgressRingControl.Forms.Plugin;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class MessagingTemplate : ContentView
	{
		private sealed partial class MediaMessageTemplate
		{
			/// <summary>
			/// Each call creates a fresh tree with no state shared between calls, so every message
			/// gets its own controls.
			/// </summary>
			internal object LoadDataTemplate()
			{
				// The root has no row or column definitions, so all three branch grids sit in the
				// same cell and only the visibility bindings decide which one is seen; if more
				// than one flag were true they would overlap.
				var root = new Grid();

				// Image message
				var imageGrid = new Grid();
				// Hiding this grid hides the image and its loading overlay together for non-image
				// messages.
				imageGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsImage"));

				var image = new Image();
				// FindAncestorBindingContext walks up the visual tree to an ancestor whose
				// BindingContext is a MessagingPageViewModel. The command is therefore taken from
				// the page view model rather than the message item: long press maps to
				// CommandMessageMenu and click to CommandMessageSelect.
				image.SetBinding(LongPressedEffect.CommandProperty, new Binding("CommandMessageMenu",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MessagingPageViewModel))));
				image.SetBinding(LongPressedEffect.CommandClickProperty, new Binding("CommandMessageSelect",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MessagingPageViewModel))));
				// Both the click and the long-press command receive the message's MessageId, so
				// the page view model can tell which message was touched.
				image.SetBinding(LongPressedEffect.CommandClickParameterProperty, new Binding("MessageId"));
				image.SetBinding(LongPressedEffect.CommandParameterProperty, new Binding("MessageId"));
				image.SetValue(Image.AspectProperty, Aspect.AspectFill);
				// The negated Loading makes the image and the overlay bound at the overlay's
				// visibility mutually exclusive. With Loading true, the image is hidden and the
				// gray overlay shows; with Loading false, the reverse.
				image.SetBinding(VisualElement.IsVisibleProperty, new Binding("Loading", converter: new NegateBoolConverter()));
				image.SetBinding(Image.SourceProperty, new Binding("Image", BindingMode.OneWay));
				// The overlay binds the same MediaWidthScaled, so the placeholder takes the width
				// the finished image will use.
				image.SetBinding(VisualElement.WidthRequestProperty, new Binding("MediaWidthScaled"));
				// The command bindings above are attached properties on this image; adding the
				// effect to Effects is what hooks LongPressedEffect to the element.
				image.Effects.Add(new LongPressedEffect());
				imageGrid.Children.Add(image);

				var imageLoadingGrid = new Grid();
				imageLoadingGrid.SetValue(VisualElement.BackgroundColorProperty, Color.Gray);
				imageLoadingGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Loading"));
				imageLoadingGrid.SetBinding(VisualElement.WidthRequestProperty, new Binding("MediaWidthScaled"));

				var imageProgress = new ProgressRing();
				imageProgress.SetValue(VisualElement.HeightRequestProperty, 50d);
				imageProgress.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
				// ProgressBar's Progress is a fraction clamped to 0 to 1, so a ProgressValue of
				// 0.5 shows half progress.
				imageProgress.SetBinding(ProgressBar.ProgressProperty, new Binding("ProgressValue"));
				imageProgress.SetValue(ProgressRing.RingBaseColorProperty, Color.DimGray);
				imageProgress.SetValue(ProgressRing.RingProgressColorProperty, Color.DarkGray);
				imageProgress.SetValue(ProgressRing.RingThicknessProperty, 10d);
				imageProgress.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
				imageProgress.SetValue(VisualElement.WidthRequestProperty, 50d);
				imageLoadingGrid.Children.Add(imageProgress);
				// The overlay is added after the image, so when both share the cell it is drawn on
				// top.
				imageGrid.Children.Add(imageLoadingGrid);
				root.Children.Add(imageGrid);

				// Video message
				var videoGrid = new Grid();
				// The commands and effect sit on the whole video grid rather than on the
				// thumbnail, unlike the image branch.
				videoGrid.SetBinding(LongPressedEffect.CommandProperty, new Binding("CommandMessageMenu",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MessagingPageViewModel))));
				videoGrid.SetBinding(LongPressedEffect.CommandClickProperty, new Binding("CommandMessageSelect",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MessagingPageViewModel))));
				videoGrid.SetBinding(LongPressedEffect.CommandClickParameterProperty, new Binding("MessageId"));
				videoGrid.SetBinding(LongPressedEffect.CommandParameterProperty, new Binding("MessageId"));
				videoGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVideo"));
				videoGrid.Effects.Add(new LongPressedEffect());

				var thumbnailGrid = new Grid();
				// Unlike the image, the thumbnail is not hidden while Loading; the overlay added
				// later simply covers it.
				thumbnailGrid.SetBinding(VisualElement.WidthRequestProperty, new Binding("MediaWidthScaled"));

				var thumbnail = new Image();
				thumbnail.SetValue(Image.AspectProperty, Aspect.AspectFill);
				thumbnail.SetBinding(Image.SourceProperty, new Binding("Thumbnail"));
				thumbnailGrid.Children.Add(thumbnail);

				var playFrame = new Frame();
				playFrame.SetValue(View.MarginProperty, new Thickness(0));
				playFrame.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(5));
				playFrame.SetValue(VisualElement.BackgroundColorProperty, Color.LightGray);
				playFrame.SetValue(Frame.CornerRadiusProperty, 10f);
				playFrame.SetValue(Frame.HasShadowProperty, false);
				// A 10 by 10 frame with padding 5 leaves little room for the icon; the frame stays
				// centered over the thumbnail.
				playFrame.SetValue(VisualElement.HeightRequestProperty, 10d);
				playFrame.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
				playFrame.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
				playFrame.SetValue(VisualElement.WidthRequestProperty, 10d);

				var playIcon = new Image();
				// The 2-unit left margin nudges the glyph off the frame's center.
				playIcon.SetValue(View.MarginProperty, new Thickness(2, 0, 0, 0));
				playIcon.SetValue(Image.AspectProperty, Aspect.AspectFit);
				var playIconSource = new FontImageSource();
				// SetDynamicResource looks the font family up by resource key and follows later
				// changes to that resource.
				playIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
				// The glyph is a code point in the icon font named above.
				playIconSource.SetValue(FontImageSource.GlyphProperty, "\uf215");
				playIconSource.SetValue(FontImageSource.SizeProperty, 10d);
				playIconSource.SetValue(FontImageSource.ColorProperty, Color.DimGray);
				playIcon.SetValue(Image.SourceProperty, playIconSource);
				playFrame.SetValue(ContentView.ContentProperty, playIcon);
				thumbnailGrid.Children.Add(playFrame);
				videoGrid.Children.Add(thumbnailGrid);

				var videoLoadingGrid = new Grid();
				videoLoadingGrid.SetValue(VisualElement.BackgroundColorProperty, Color.Gray);
				// This overlay mirrors the image branch: visible only while Loading, with the same
				// width as the thumbnail.
				videoLoadingGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Loading"));
				videoLoadingGrid.SetBinding(VisualElement.WidthRequestProperty, new Binding("MediaWidthScaled"));

				var videoProgress = new ProgressRing();
				videoProgress.SetValue(VisualElement.HeightRequestProperty, 50d);
				videoProgress.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
				videoProgress.SetBinding(ProgressBar.ProgressProperty, new Binding("ProgressValue"));
				videoProgress.SetValue(ProgressRing.RingBaseColorProperty, Color.DimGray);
				videoProgress.SetValue(ProgressRing.RingProgressColorProperty, Color.DarkGray);
				videoProgress.SetValue(ProgressRing.RingThicknessProperty, 10d);
				videoProgress.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
				videoProgress.SetValue(VisualElement.WidthRequestProperty, 50d);
				videoLoadingGrid.Children.Add(videoProgress);
				videoGrid.Children.Add(videoLoadingGrid);
				root.Children.Add(videoGrid);

				// Document message
				var documentGrid = new Grid();
				// Document messages show no loading state; only IsDocument controls this branch.
				documentGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDocument"));

				var documentFrame = new Frame();
				documentFrame.SetValue(View.MarginProperty, new Thickness(0));
				documentFrame.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));
				// Here the commands are attached to the frame, which wraps both the icon and the
				// info label.
				documentFrame.SetBinding(LongPressedEffect.CommandProperty, new Binding("CommandMessageMenu",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MessagingPageViewModel))));
				documentFrame.SetBinding(LongPressedEffect.CommandClickProperty, new Binding("CommandMessageSelect",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MessagingPageViewModel))));
				documentFrame.SetBinding(LongPressedEffect.CommandClickParameterProperty, new Binding("MessageId"));
				documentFrame.SetBinding(LongPressedEffect.CommandParameterProperty, new Binding("MessageId"));
				documentFrame.SetValue(VisualElement.BackgroundColorProperty, Color.White);
				documentFrame.SetValue(Frame.CornerRadiusProperty, 0f);
				documentFrame.SetValue(Frame.HasShadowProperty, false);
				// The document tile uses a fixed width of 100 instead of MediaWidthScaled.
				documentFrame.SetValue(VisualElement.WidthRequestProperty, 100d);
				documentFrame.Effects.Add(new LongPressedEffect());

				var documentContent = new Grid();
				documentContent.SetValue(Grid.RowSpacingProperty, 0d);
				// Row 0 sizes to the icon; the second row takes the remaining height for the
				// label.
				documentContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				documentContent.RowDefinitions.Add(new RowDefinition());

				var documentIcon = new Image();
				documentIcon.SetValue(View.MarginProperty, new Thickness(0, 10, 0, 0));
				documentIcon.SetValue(VisualElement.BackgroundColorProperty, Color.Transparent);
				documentIcon.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
				documentIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
				var documentIconSource = new FontImageSource();
				documentIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
				documentIconSource.SetValue(FontImageSource.GlyphProperty, "\uf12e");
				documentIconSource.SetValue(FontImageSource.SizeProperty, 50d);
				documentIconSource.SetValue(FontImageSource.ColorProperty, Color.Goldenrod);
				documentIcon.SetValue(Image.SourceProperty, documentIconSource);
				documentContent.Children.Add(documentIcon);

				var documentInfo = new Label();
				// The icon is left in the default row 0, and the label goes in row 1.
				documentInfo.SetValue(Grid.RowProperty, 1);
				documentInfo.SetValue(View.MarginProperty, new Thickness(2));
				documentInfo.SetValue(Label.FontSizeProperty, 9d);
				documentInfo.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
				documentInfo.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
				// MediaInfo is wrapped by word in small text and aligned to the bottom of its row.
				documentInfo.SetBinding(Label.TextProperty, new Binding("MediaInfo"));
				documentInfo.SetValue(Label.TextColorProperty, Color.Black);
				documentInfo.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.End);
				documentContent.Children.Add(documentInfo);

				documentFrame.SetValue(ContentView.ContentProperty, documentContent);
				documentGrid.Children.Add(documentFrame);
				root.Children.Add(documentGrid);

				// The root grid is returned as object.
				return root;
			}
		}
	}
}
