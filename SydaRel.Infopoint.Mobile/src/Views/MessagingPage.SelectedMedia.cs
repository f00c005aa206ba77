/*
 * Builds the item template for the messaging page's selected-media list. Each item becomes a grid
 * with two overlapping panels: one for pictures and videos, one for documents. The item's
 * IsDocument and IsVideo flags decide which controls show. Most bindings resolve against the item
 * itself. The remove icons instead reach up to the enclosing MessagingPageViewModel and pass the
 * item as the command parameter.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Behaviors;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using Prism.Common;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class MessagingPage : ContentPage
    {
        /// <summary>
        /// The factory delegate runs each time the template creates an item view, so every control,
        /// binding and gesture recognizer below is new for each item and none are shared.
        /// </summary>
        internal DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // The cast throws when the template is created if the resource exists but is not
                // an IValueConverter. The converter is applied to IsVideo and IsDocument, where
                // each sibling control binds the unconverted flag.
                IValueConverter negateBoolConverter = (IValueConverter)FindStaticResource("NegateBoolConverter");

                Grid mainGrid = new Grid();

                // The single auto-width column sizes the grid to its content. No row or column is
                // set for either panel, so both fill the same cell and overlap.
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                Image picImage = new Image
                {
                    Margin = new Thickness(0, 2),
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };

                // The still picture has a fixed height of 100 and uses AspectFit, so the whole
                // image is scaled to fit inside that height without cropping.
                picImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVideo", converter: negateBoolConverter));
                picImage.SetBinding(Image.SourceProperty, new Binding("Image"));

                Image thumbnailImage = new Image
                {
                    Margin = new Thickness(0, 2),
                    Aspect = Aspect.AspectFill
                };

                // The video thumbnail uses AspectFill with its width taken from MediaWidthScaled,
                // so it covers that width and any overflow is cropped.
                thumbnailImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVideo"));
                thumbnailImage.SetBinding(Image.SourceProperty, new Binding("Thumbnail"));
                thumbnailImage.SetBinding(VisualElement.WidthRequestProperty, new Binding("MediaWidthScaled"));

                FontImageSource picRemoveIcon = new FontImageSource { Glyph = "\uF405", Size = 16, Color = Color.White };
                picRemoveIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");

                TapGestureRecognizer picRemoveTap = new TapGestureRecognizer();
                // The item's own binding context has no CommandRemoveMedia, so the binding walks
                // up the visual tree to the nearest ancestor whose BindingContext is a
                // MessagingPageViewModel.
                picRemoveTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandRemoveMedia", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MessagingPageViewModel))));
                // The binding path "." passes the whole media item, so the command knows which
                // entry to remove.
                picRemoveTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                Image picRemoveImage = new Image
                {
                    Margin = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    Source = picRemoveIcon
                };

                // Only the small icon image carries the recognizer, so tapping elsewhere on the
                // picture does not remove it.
                picRemoveImage.GestureRecognizers.Add(picRemoveTap);

                // Later children draw on top of earlier ones, so the remove icon lies over the
                // picture at the top-right corner (End, Start).
                Grid picPanel = new Grid
                {
                    Children =
                    {
                        picImage,
                        thumbnailImage,
                        picRemoveImage
                    }
                };

                // The picture panel is visible only when IsDocument converts to true, the inverse
                // of the document panel below.
                picPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDocument", converter: negateBoolConverter));

                FontImageSource documentIcon = new FontImageSource { Glyph = "\uF12E", Size = 40, Color = Color.Goldenrod };
                documentIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");

                Label documentInfo = new Label
                {
                    FontSize = 9,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.End
                };

                // The file-info label goes in row 1, the star row under the auto-height icon row,
                // so the text fills the space below the icon.
                Grid.SetRow(documentInfo, 1);
                documentInfo.SetBinding(Label.TextProperty, new Binding("MediaInfo"));

                // The document tile is fixed at 67 by 100, so it matches the 100-unit height of
                // the picture image.
                Frame documentFrame = new Frame
                {
                    Margin = new Thickness(2),
                    Padding = 0,
                    BackgroundColor = Color.White,
                    BorderColor = Color.Silver,
                    CornerRadius = (float)2,
                    HasShadow = false,
                    HeightRequest = 100,
                    WidthRequest = 67,
                    Content = new Grid
                    {
                        RowSpacing = 0,
                        RowDefinitions =
                        {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition()
                        },
                        Children =
                        {
                            new Image
                            {
                                Margin = new Thickness(0, 10, 0, 0),
                                BackgroundColor = Color.Transparent,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                Source = documentIcon
                            },
                            documentInfo
                        }
                    }
                };

                // The frame is white, so a white icon would not show. This second remove icon
                // therefore uses DimGray instead.
                FontImageSource documentRemoveIcon = new FontImageSource { Glyph = "\uF405", Size = 16, Color = Color.DimGray };
                documentRemoveIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");

                TapGestureRecognizer documentRemoveTap = new TapGestureRecognizer();
                // Pictures and documents bind the same command, so the view model must tell the
                // media type apart from the item it receives.
                documentRemoveTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandRemoveMedia", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MessagingPageViewModel))));
                documentRemoveTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                Image documentRemoveImage = new Image
                {
                    Margin = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    Source = documentRemoveIcon
                };

                documentRemoveImage.GestureRecognizers.Add(documentRemoveTap);

                Grid documentPanel = new Grid
                {
                    Children =
                    {
                        documentFrame,
                        documentRemoveImage
                    }
                };

                documentPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDocument"));

                // Both panels are added to the same cell, and their bound visibility decides which
                // one the user sees for each item.
                mainGrid.Children.Add(picPanel);
                mainGrid.Children.Add(documentPanel);
                return mainGrid;
            });
        }
    }
}
