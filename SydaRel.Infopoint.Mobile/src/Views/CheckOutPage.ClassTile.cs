/*
 * Builds, in code, the tile shown for one class item on the check-out page: a rounded Frame
 * holding a single truncated Label bound to the item's Description. Theme colors and resources
 * come from markup extensions, each resolved through ProvideValue with the shared name scope and
 * the chain of objects from the innermost target outward. A tap runs the page view model's
 * CommandSelectClass with the tapped item. DataTriggers on the item's Selected value switch the
 * frame background and the label's weight and color.
 */
using System.Reflection;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPage : ContentPage
    {
        private sealed partial class ClassTileTemplate
        {
            /// <summary>
            /// Each call builds a fresh frame and name scope, so no two items share visual
            /// elements.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new Frame();
                var nameScope = new Xamarin.Forms.Internals.NameScope();
                // The scope is attached to the root frame and passed to every ProvideValue call
                // below.
                Xamarin.Forms.Internals.NameScope.SetNameScope(frame, nameScope);
                frame.Margin = new Thickness(0.0, 2.0);
                frame.Padding = new Thickness(0.0);
                frame.SetBinding(Frame.BorderColorProperty, (BindingBase)ProvideValue(new AppThemeBindingExtension { Light = "#f4f4f4", Dark = "#161b28" }, Frame.BorderColorProperty, nameScope, frame));
                frame.SetBinding(VisualElement.BackgroundColorProperty, (BindingBase)ProvideValue(new AppThemeBindingExtension { Light = "#FFFFFF", Dark = "#161b28" }, VisualElement.BackgroundColorProperty, nameScope, frame));
                frame.CornerRadius = 6F;
                frame.HasShadow = false;
                frame.HorizontalOptions = LayoutOptions.Start;
                frame.VerticalOptions = LayoutOptions.Center;
                frame.WidthRequest = 75.0;

                var tapGesture = new TapGestureRecognizer();
                // The tile's binding context is the item, so the command is looked up on the
                // nearest ancestor context of type CheckOutPageViewModel.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandSelectClass", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CheckOutPageViewModel))));
                // The "." path passes the bound item itself as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                // The selected and unselected triggers both set BackgroundColor, overriding the
                // themed binding while Selected matches; the selected color comes from the
                // ThemeColor resource.
                var selectedTrigger = new DataTrigger(typeof(Frame)) { Binding = new Binding("Selected"), Value = "True" };
                var selectedSetter = new Setter { Property = VisualElement.BackgroundColorProperty };
                // The chain setter, trigger, frame lets the resource lookup walk outward from the
                // setter to the frame and then through parentValues.
                selectedSetter.Value = ProvideValue(new StaticResourceExtension { Key = "ThemeColor" }, typeof(Setter).GetRuntimeProperty("Value"), nameScope, selectedSetter, selectedTrigger, frame);
                selectedTrigger.Setters.Add(selectedSetter);
                frame.Triggers.Add(selectedTrigger);

                var unselectedTrigger = new DataTrigger(typeof(Frame)) { Binding = new Binding("Selected"), Value = "False" };
                var unselectedSetter = new Setter { Property = VisualElement.BackgroundColorProperty };
                unselectedSetter.Value = ProvideValue(new AppThemeBindingExtension { Light = "#FFFFFF", Dark = "#000000" }, typeof(Setter).GetRuntimeProperty("Value"), nameScope, unselectedSetter, unselectedTrigger, frame);
                unselectedTrigger.Setters.Add(unselectedSetter);
                frame.Triggers.Add(unselectedTrigger);

                var label = new Label();
                label.Padding = new Thickness(5.0);
                label.FontAttributes = FontAttributes.None;
                // The unboxing cast means the FontSize9 resource must resolve to a double, or an
                // InvalidCastException is thrown.
                label.FontSize = (double)ProvideValue(new StaticResourceExtension { Key = "FontSize9" }, Label.FontSizeProperty, nameScope, label, frame);
                label.HorizontalOptions = LayoutOptions.Center;
                // Long descriptions are cut with an ellipsis so the text fits the 75-unit frame
                // width.
                label.LineBreakMode = LineBreakMode.TailTruncation;
                label.SetBinding(Label.TextProperty, new Binding("Description"));
                label.SetBinding(Label.TextColorProperty, (BindingBase)ProvideValue(new AppThemeBindingExtension { Light = "#000000", Dark = "#FFFFFF" }, Label.TextColorProperty, nameScope, label, frame));
                label.VerticalTextAlignment = TextAlignment.Center;

                // When selected, the text turns bold and white in either theme.
                var labelTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("Selected"), Value = "True" };
                labelTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
                labelTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
                label.Triggers.Add(labelTrigger);

                frame.Content = label;
                return frame;
            }

            private object ProvideValue(IMarkupExtension extension, object targetProperty, Xamarin.Forms.Internals.INameScope nameScope, params object[] targets)
            {
                // The targets come first, then parentValues; for example, targets {label, frame}
                // with two parent values give the array label, frame, parent 1, parent 2.
                var objectAndParents = new object[targets.Length + parentValues.Length];
                targets.CopyTo(objectAndParents, 0);
                parentValues.CopyTo(objectAndParents, targets.Length);
                var serviceProvider = new Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                // The extension reads its target object, target property and name scope from this
                // provider.
                serviceProvider.Add(typeof(IProvideValueTarget), new Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(objectAndParents, targetProperty, nameScope));
                return extension.ProvideValue(serviceProvider);
            }
        }
    }
}
