/*
 * Builds the visual tree for one vehicle photo item: a rounded, clipped frame holding a two-row
 * grid with the photo above a delete label. Both tap gestures pass the item itself as the command
 * parameter, while the commands and the completion flag come from the nearest ancestor whose
 * binding context is the check-in page view model. Font and converter resources are resolved
 * through `LookupResource`, which checks `parentValues` before the application-wide dictionary.
 */
namespace SydaRel.Infopoint.Mobile.Views {
    using Prism.Mvvm;
    using SignaturePad.Forms;
    using System.Runtime.CompilerServices;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class AutomobileCheckInPage : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class VehiclePhotoTemplate {
            /// <summary>
            /// Each call builds a fresh tree, so every item gets its own controls and bindings
            /// instead of sharing instances.
            /// </summary>
            internal object LoadDataTemplate() {
                var frame = new global::Xamarin.Forms.Frame {
                    HasShadow = false,
                    CornerRadius = 5,
                    Padding = new global::Xamarin.Forms.Thickness(0),
                    IsClippedToBounds = true,
                    Margin = new global::Xamarin.Forms.Thickness(5),
                };
                // A separate name scope keeps names declared inside one item from colliding with
                // other items or the page.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(frame, new global::Xamarin.Forms.Internals.NameScope());

                var grid = new global::Xamarin.Forms.Grid();
                // Row 0 holds the photo, as the default row; row 1 holds the delete label, through
                // `SetRow` below.
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });

                var picture = new global::Xamarin.Forms.Image();
                // The "." path binds the item object itself as the image source, so each item must
                // convert to an `ImageSource`.
                picture.SetBinding(global::Xamarin.Forms.Image.SourceProperty, new global::Xamarin.Forms.Binding("."));
                picture.Aspect = global::Xamarin.Forms.Aspect.AspectFit;
                picture.HeightRequest = 100;
                picture.WidthRequest = 100;

                var enlargeTap = new global::Xamarin.Forms.TapGestureRecognizer();
                enlargeTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty,
                    new global::Xamarin.Forms.Binding("CommandEnlargePicture", source: CreatePageViewModelSource()));
                enlargeTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
                picture.GestureRecognizers.Add(enlargeTap);
                grid.Children.Add(picture);

                var deleteIcon = new global::Xamarin.Forms.Label();
                deleteIcon.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
                global::Xamarin.Forms.Grid.SetRow(deleteIcon, 1);
                // The cast requires the resource to be a string; any other value type makes the
                // cast throw.
                deleteIcon.FontFamily = (string)LookupResource("FAShapesFontFamily");
                deleteIcon.FontSize = 30;
                deleteIcon.TextColor = global::Xamarin.Forms.Color.OrangeRed;
                deleteIcon.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                // The negating converter shows the label only while `IsJobCompleted` is false, so
                // photos cannot be deleted once the job is completed.
                deleteIcon.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty,
                    new global::Xamarin.Forms.Binding("IsJobCompleted",
                        converter: (global::Xamarin.Forms.IValueConverter)LookupResource("NegateBoolConverter"),
                        source: CreatePageViewModelSource()));
                deleteIcon.Text = "\uF014";
                deleteIcon.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;

                var deleteTap = new global::Xamarin.Forms.TapGestureRecognizer();
                deleteTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty,
                    new global::Xamarin.Forms.Binding("CommandDeletePicture", source: CreatePageViewModelSource()));
                deleteTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
                deleteIcon.GestureRecognizers.Add(deleteTap);
                grid.Children.Add(deleteIcon);

                frame.Content = grid;
                return frame;
            }

            /// <summary>
            /// The binding finds its source only after the element is attached beneath an ancestor
            /// whose binding context is of this view-model type.
            /// </summary>
            private static global::Xamarin.Forms.RelativeBindingSource CreatePageViewModelSource() {
                return new global::Xamarin.Forms.RelativeBindingSource(
                    global::Xamarin.Forms.RelativeBindingSourceMode.FindAncestorBindingContext,
                    typeof(global::SydaRel.Infopoint.Mobile.ViewModels.AutomobileCheckInPageViewModel));
            }

            private object LookupResource(string key) {
                // The first element in `parentValues` order that holds the key wins, so earlier
                // entries override later ones and the application resources.
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is global::Xamarin.Forms.VisualElement element
                            && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value)) {
                            return value;
                        }
                    }
                }
                // The fallback relies on `Application.Current` being set, and an absent key is not
                // handled here.
                return global::Xamarin.Forms.Application.Current.Resources[key];
            }
        }
    }
}
