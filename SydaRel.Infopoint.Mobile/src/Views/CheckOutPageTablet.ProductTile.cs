/*
 * Builds in code the tile that shows one product: a bordered Frame holding a grid with the item's
 * short description above its price. Tapping the tile runs CommandServiceSelected, taken from the
 * nearest ancestor whose binding context is a CheckOutPageViewModel, and passes the tile's own
 * item as the parameter. Data triggers on the item's Selected value change the background, border
 * and label styling, and their light and dark colors come from an AppThemeBindingExtension. Font
 * sizes are looked up in parentValues first and then in the application resources.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPageTablet : ContentPage
    {
        private sealed partial class ProductTileTemplate
        {
            /// <summary>
            /// Returns a new Frame on each call; the item becomes its binding context, so every
            /// binding below that names a path reads from that item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(3, 2),
                    CornerRadius = 5f,
                    HasShadow = false,
                    WidthRequest = 75
                };
                // This is the themed base border; while either trigger below is active, its setter
                // takes over the border color.
                frame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.FromHex("#1B1F2A"));

                var tapGesture = new TapGestureRecognizer();
                // The command comes from the page's view model through the ancestor search, while
                // the parameter binding "." sends the tapped item itself.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandServiceSelected",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CheckOutPageViewModel))));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                // Value is the string "True", and the trigger takes effect when the item's
                // Selected value matches it; the second trigger covers "False".
                var selectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("Selected"),
                    Value = "True"
                };
                // The Setter is created before its value because ThemeBinding needs this setter as
                // the target object of the extension.
                var selectedBackground = new Setter { Property = VisualElement.BackgroundColorProperty };
                selectedBackground.Value = ThemeBinding(selectedBackground, Color.DeepSkyBlue, Color.RoyalBlue);
                selectedTrigger.Setters.Add(selectedBackground);
                var selectedBorder = new Setter { Property = Frame.BorderColorProperty };
                selectedBorder.Value = ThemeBinding(selectedBorder, Color.DeepSkyBlue, Color.RoyalBlue);
                selectedTrigger.Setters.Add(selectedBorder);
                frame.Triggers.Add(selectedTrigger);

                var unselectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("Selected"),
                    Value = "False"
                };
                // The unselected background is plain Transparent, with no separate light and dark
                // values.
                unselectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
                var unselectedBorder = new Setter { Property = Frame.BorderColorProperty };
                unselectedBorder.Value = ThemeBinding(unselectedBorder, Color.Gainsboro, Color.FromHex("#1B1F2A"));
                unselectedTrigger.Setters.Add(unselectedBorder);
                frame.Triggers.Add(unselectedTrigger);

                var grid = new Grid { RowSpacing = 0 };
                // The first row has the default star height and fills the space left over, and the
                // second row sizes itself to the price label.
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // FontSize casts the resource to double, so the "FontSize9" entry must hold a
                // double.
                var descriptionLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = (double)ResolveStaticResource("FontSize9"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Goldenrod
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("ShortDesc"));
                descriptionLabel.Triggers.Add(CreateSelectedLabelTrigger());
                grid.Children.Add(descriptionLabel);

                var priceLabel = new Label
                {
                    FontSize = (double)ResolveStaticResource("FontSize9"),
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(priceLabel, 1);
                // The "{0:C2}" format shows the price as currency with two decimals in the current
                // culture, for example 3.5 as "$3.50" under en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C2}"));
                priceLabel.SetAppThemeColor(Label.TextColorProperty, Color.DimGray, Color.White);
                priceLabel.Triggers.Add(CreateSelectedLabelTrigger());
                grid.Children.Add(priceLabel);

                frame.Content = grid;
                return frame;
            }

            /// <summary>
            /// Both labels use this method, and each call returns a new trigger that sets bold
            /// white text while Selected matches "True".
            /// </summary>
            private static DataTrigger CreateSelectedLabelTrigger()
            {
                var trigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Selected"),
                    Value = "True"
                };
                trigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
                trigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
                return trigger;
            }

            private object ResolveStaticResource(string key)
            {
                // Elements are checked in the order of parentValues, and the first one whose
                // Resources holds the key supplies the value.
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                // This fallback to application-level resources runs only when no parent holds the
                // key.
                return Application.Current.Resources[key];
            }

            private static BindingBase ThemeBinding(Setter setter, Color light, Color dark)
            {
                var extension = new AppThemeBindingExtension { Light = light, Dark = dark };
                // The extension is run through IMarkupExtension<BindingBase>, and SetterTarget
                // acts as the service provider that names the setter as its target.
                return ((IMarkupExtension<BindingBase>)extension).ProvideValue(new SetterTarget(setter));
            }

            /// <summary>
            /// This answers only requests for IProvideValueTarget and returns null for any other
            /// service; TargetProperty is the reflected PropertyInfo of Setter.Value.
            /// </summary>
            private sealed class SetterTarget : IServiceProvider, IProvideValueTarget
            {
                public SetterTarget(Setter setter)
                {
                    TargetObject = setter;
                }

                public object TargetObject { get; }

                public object TargetProperty => typeof(Setter).GetProperty("Value");

                public object GetService(Type serviceType)
                {
                    return serviceType == typeof(IProvideValueTarget) ? this : null;
                }
            }
        }
    }
}
