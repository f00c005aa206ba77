/*
 * Builds in code the list cell for one product row of the reservation list. The cell is a
 * four-column grid holding a selection checkbox, a description with service time below it, a price
 * and a tappable details icon. The controls bind to the row's ProductViewModel, and paired data
 * triggers on its Selected property switch colours and font weight, so a selected row shows white
 * bold text on dark blue. Font sizes and the converter are looked up through FindResource, and
 * theme-dependent colours come from AppThemeBindingExtension, evaluated against a small
 * value-target provider.
 */
using System;
using System.Reflection;

using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class ReservationPage : ContentPage
    {
        private sealed partial class ProductTemplate
        {
            // Elements whose resources are searched before the application's; none here.
            internal object[] parentValues;

            /// <summary>
            /// Builds a new ViewCell and control tree on every call, so no control is shared
            /// between rows. The declared return type is object, so callers must cast the result.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var grid = new Grid
                {
                    Margin = new Thickness(0d, 2d),
                    ColumnSpacing = 0d
                };
                // The columns hold, in order, the checkbox, the text block, the price and the
                // icon. Only the text column is star-sized, so it takes whatever width the three
                // auto-sized columns leave.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // Selected and unselected rows each get a trigger, so every row has a defined
                // background in both states.
                grid.Triggers.Add(SelectedTrigger(typeof(Grid), "True",
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.DarkBlue }));
                // When a row is not selected, its background follows the app theme: white in light
                // mode and black in dark mode.
                grid.Triggers.Add(SelectedTrigger(typeof(Grid), "False",
                    ThemeSetter(VisualElement.BackgroundColorProperty, Color.White, Color.Black)));

                var selectedCheckBox = new CheckBox();
                // The path is resolved against the cell's BindingContext, which is the row item.
                selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(ProductViewModel.Selected));
                grid.Children.Add(selectedCheckBox);

                var textGrid = new Grid
                {
                    RowSpacing = 0d,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The nested grid sits in column 1. Its first row is star-sized for the
                // description, and its second row is auto-sized for the service time.
                Grid.SetColumn(textGrid, 1);
                textGrid.RowDefinitions.Add(new RowDefinition());
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var descriptionLabel = new Label
                {
                    Padding = new Thickness(5d, 0d),
                    FontSize = (double)FindResource("FontSize12"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                descriptionLabel.SetBinding(Label.TextProperty, nameof(ProductViewModel.ShortDesc));
                // This themed binding sets the base text colour. The Selected triggers below
                // override it while they are active.
                descriptionLabel.SetBinding(Label.TextColorProperty,
                    ThemeBinding(descriptionLabel, Label.TextColorProperty, Color.Black, Color.White));
                descriptionLabel.Triggers.Add(SelectedTrigger(typeof(Label), "True",
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }));
                descriptionLabel.Triggers.Add(SelectedTrigger(typeof(Label), "False",
                    ThemeSetter(Label.TextColorProperty, Color.Black, Color.White),
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None }));
                textGrid.Children.Add(descriptionLabel);

                var serviceTimeLabel = new Label
                {
                    Padding = new Thickness(5d, 0d),
                    FontSize = (double)FindResource("FontSize10"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(serviceTimeLabel, 1);
                // Visibility comes from ServiceTime passed through the resource converter. The
                // label's text is formatted from the same value.
                serviceTimeLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(nameof(ProductViewModel.ServiceTime), converter: (IValueConverter)FindResource("DoubleToBoolConverter")));
                // N0 rounds to a whole number with group separators in the current culture. For
                // example, 45.6 gives "46 minutes", and 1234 gives "1,234 minutes" under en-US.
                serviceTimeLabel.SetBinding(Label.TextProperty,
                    new Binding(nameof(ProductViewModel.ServiceTime), stringFormat: "{0:N0} minutes"));
                serviceTimeLabel.Triggers.Add(SelectedTrigger(typeof(Label), "True",
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }));
                serviceTimeLabel.Triggers.Add(SelectedTrigger(typeof(Label), "False",
                    new Setter { Property = Label.TextColorProperty, Value = Color.Gray },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None }));
                textGrid.Children.Add(serviceTimeLabel);

                grid.Children.Add(textGrid);

                var priceLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = (double)FindResource("FontSize12"),
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(priceLabel, 2);
                // C2 formats the price in the current culture's currency with two decimals. For
                // example, 12.5 gives "$12.50" under en-US.
                priceLabel.SetBinding(Label.TextProperty,
                    new Binding(nameof(ProductViewModel.Price), stringFormat: "{0:C2}"));
                priceLabel.Triggers.Add(SelectedTrigger(typeof(Label), "True",
                    new Setter { Property = Label.TextColorProperty, Value = Color.White }));
                priceLabel.Triggers.Add(SelectedTrigger(typeof(Label), "False",
                    ThemeSetter(Label.TextColorProperty, Color.Red, Color.OrangeRed)));
                grid.Children.Add(priceLabel);

                var detailsLabel = new Label
                {
                    Padding = new Thickness(10d, 0d, 5d, 0d),
                    HorizontalOptions = LayoutOptions.End,
                    Text = "\uF125",
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(detailsLabel, 3);
                // The glyph above is drawn in this icon font. Because the font is a dynamic
                // resource, the label picks up later changes to that resource.
                detailsLabel.SetDynamicResource(Label.FontFamilyProperty, "IconizeShapesFontFamily");
                var detailsTap = new TapGestureRecognizer();
                detailsTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ProductViewModel.CommandDetails));
                // The path "." passes the whole row item to CommandDetails as its parameter.
                detailsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                detailsLabel.GestureRecognizers.Add(detailsTap);
                detailsLabel.Triggers.Add(SelectedTrigger(typeof(Label), "True",
                    new Setter { Property = Label.TextColorProperty, Value = Color.White }));
                detailsLabel.Triggers.Add(SelectedTrigger(typeof(Label), "False",
                    new Setter { Property = Label.TextColorProperty, Value = Color.Gray }));
                grid.Children.Add(detailsLabel);

                cell.View = grid;
                return cell;
            }

            private object FindResource(string key)
            {
                // Elements in parentValues are searched in order, and the first one whose
                // Resources contains the key wins. Entries that are not VisualElements are
                // skipped.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                // Application resources are the fallback. When neither source has the key, the
                // method returns null instead of throwing.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                return null;
            }

            /// <summary>
            /// Builds a DataTrigger bound to Selected on the target's BindingContext. The trigger
            /// applies the given setters only while the bound value matches the value passed in.
            /// </summary>
            private static DataTrigger SelectedTrigger(Type targetType, string value, params Setter[] setters)
            {
                var trigger = new DataTrigger(targetType)
                {
                    Binding = new Binding(nameof(ProductViewModel.Selected)),
                    Value = value
                };
                foreach (var setter in setters)
                    trigger.Setters.Add(setter);
                return trigger;
            }

            private static Setter ThemeSetter(BindableProperty property, Color light, Color dark)
            {
                var setter = new Setter { Property = property };
                // AppThemeBindingExtension needs a target object and property. Setter.Value is a
                // plain CLR property, so its PropertyInfo is obtained by reflection and passed in.
                // The Setter's value becomes a theme binding, which is applied to the real
                // property when the trigger activates.
                setter.Value = ThemeBinding(setter, typeof(Setter).GetRuntimeProperty(nameof(Setter.Value)), light, dark);
                return setter;
            }

            private static BindingBase ThemeBinding(object target, object property, Color light, Color dark)
            {
                // ProvideValue is called through the generic IMarkupExtension interface, so the
                // result comes back already typed as BindingBase.
                IMarkupExtension<BindingBase> extension = new AppThemeBindingExtension { Light = light, Dark = dark };
                return extension.ProvideValue(new ValueTargetProvider(target, property));
            }

            /// <summary>
            /// A minimal service provider for markup extensions. It only reports the target object
            /// and property given at construction.
            /// </summary>
            private sealed class ValueTargetProvider : IServiceProvider, IProvideValueTarget
            {
                public ValueTargetProvider(object targetObject, object targetProperty)
                {
                    TargetObject = targetObject;
                    TargetProperty = targetProperty;
                }

                public object TargetObject { get; }

                public object TargetProperty { get; }

                public object GetService(Type serviceType)
                {
                    // Only IProvideValueTarget is answered, with this instance. Any other
                    // requested service gets null.
                    return serviceType == typeof(IProvideValueTarget) ? this : null;
                }
            }
        }
    }
}
