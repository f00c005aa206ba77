/*
 * Builds the view template for one message media item: a picture-or-video preview and a document
 * row, where bindings on the item's IsDocument and IsVideo flags decide which element shows. Both
 * parts carry a tap recognizer whose parameter is the bound item.
 */
using Acr.UserDialogs;
using Microsoft.AspNetCore.SignalR.Client;

using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels.Base;


using Xamarin.CommunityToolkit.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
  public partial class MessagingPage : ContentPage
  {
    private DataTemplate CreateMediaItemTemplate()
    {
      // The factory runs for each item the list displays, so every item gets its own views,
      // bindings and converters.
      return new DataTemplate(() =>
      {
        var root = new StackLayout();

        // Picture or video preview
        var mediaGrid = new Grid();
        // Inverting IsDocument makes the preview grid and the document row mutually exclusive, so
        // exactly one of them shows.
        mediaGrid.SetBinding(VisualElement.IsVisibleProperty,
          new Binding(nameof(MessageMediaViewModel.IsDocument), converter: new InvertedBoolConverter()));

        var image = new Image { Aspect = Aspect.AspectFit };
        // Image and thumbnail share the grid cell, and opposite IsVideo bindings show only one: a
        // video item displays Thumbnail, a picture displays Image.
        image.SetBinding(VisualElement.IsVisibleProperty,
          new Binding(nameof(MessageMediaViewModel.IsVideo), converter: new InvertedBoolConverter()));
        image.SetBinding(Image.SourceProperty, nameof(MessageMediaViewModel.Image));
        mediaGrid.Children.Add(image);

        var thumbnail = new Image { Aspect = Aspect.AspectFit };
        thumbnail.SetBinding(VisualElement.IsVisibleProperty, nameof(MessageMediaViewModel.IsVideo));
        thumbnail.SetBinding(Image.SourceProperty, nameof(MessageMediaViewModel.Thumbnail));
        mediaGrid.Children.Add(thumbnail);

        mediaGrid.SetBinding(VisualElement.WidthRequestProperty, nameof(MessageMediaViewModel.MediaWidthScaled));

        var mediaTap = new TapGestureRecognizer();
        // "." binds to the whole binding context, so the tap parameter is the
        // MessageMediaViewModel itself.
        mediaTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        mediaGrid.GestureRecognizers.Add(mediaTap);

        root.Children.Add(mediaGrid);

        // Document entry
        var documentLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
        documentLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(MessageMediaViewModel.IsDocument));

        var mediaInfoLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
        mediaInfoLabel.SetBinding(Label.TextProperty, nameof(MessageMediaViewModel.MediaInfo));
        documentLayout.Children.Add(mediaInfoLabel);

        var documentTap = new TapGestureRecognizer();
        documentTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        documentLayout.GestureRecognizers.Add(documentTap);

        root.Children.Add(documentLayout);

        return root;
      });
    }
  }
}
