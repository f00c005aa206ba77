/*
 * Builds the per-row data template for the automobile check-in page's inventory list. Each row is
 * a tappable outer frame holding a grid with a rounded inner frame, which lays out a checkbox, the
 * item's description and an additional-info entry. Each row binds to its own item's IsChecked,
 * Description, AdditionalInfo and IsCommentEnable values. SetterValueTarget lets the theme markup
 * extension be resolved in code rather than in XAML.
 */
using System;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AutomobileCheckInPageTab : ContentPage
    {

        // template dinamici per le mappe inventariali
        public object InventoryTemplateDataItemToggle = new DataTemplate(() =>
        {
            // The lambda runs once per created row, so every row gets its own frame, gesture and
            // checkbox instances.
            var frame = new Frame();

            var tapGesture = new TapGestureRecognizer();
            // The row's binding context is the inventory item, so the relative source walks up to
            // the nearest AutomobileCheckInPageViewModel context to reach the toggle command.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandToggleCheckbox", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AutomobileCheckInPageViewModel))));
            frame.GestureRecognizers.Add(tapGesture);

            frame.Padding = 0;
            frame.BackgroundColor = Color.Transparent;
            frame.HasShadow = false;
            frame.Margin = 2;
            frame.HorizontalOptions = LayoutOptions.Start;
            frame.VerticalOptions = LayoutOptions.Start;


            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var headerColorSetter = new Setter { Property = Frame.BackgroundColorProperty };
            // Without a XAML parser, AppThemeBindingExtension needs a provider naming its target,
            // so SetterValueTarget supplies the setter and its Value property; the returned
            // binding swaps between the light and dark header resources as the app theme changes.
            headerColorSetter.Value = ((IMarkupExtension<BindingBase>)new AppThemeBindingExtension
            {
                Light = Application.Current.Resources["LiteGroupHeaderColor"],
                Dark = Application.Current.Resources["DarkGroupHeaderColor"]
            }).ProvideValue(new SetterValueTarget(headerColorSetter));

            var frameContent = new Frame
            {
                Padding = 0,
                Margin = 0,
                CornerRadius = 5,
                HasShadow = false,
                Triggers = {
                    new DataTrigger(typeof(Frame))
                    {
                        // When the item's comment flag is true, the inner frame takes the themed
                        // header color.
                        Binding = new Binding("IsCommentEnable"),
                        Value="true",

                        Setters = {
                                    headerColorSetter
                                }
                    }
                }
            };
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Padding = 0,
                BackgroundColor = Color.Transparent
            };
            var checkbox = new CheckBox();
            checkbox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsChecked"));
            // The checkbox control itself, not the item, is the command parameter, so a tap
            // anywhere on the row hands the command the checkbox of that same row.
            tapGesture.CommandParameter = checkbox;

            checkbox.Margin = 0;
            checkbox.VerticalOptions = LayoutOptions.Center;

            var label = new Label
            {
                Margin = 0,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Triggers = {
                    new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("IsCommentEnable"),
                        Value="true",
                        Setters = {
                                    new Setter {
                                        // The double literal matches the type of WidthRequest. The
                                        // label narrows only while the comment entry is shown
                                        // beside it.
                                        Property = Label.WidthRequestProperty,
                                        Value = 130d
                                    }
                                }
                    }
                }

            };
            label.SetBinding(Label.TextProperty, new Binding("Description"));



            var additionalInfo = new Controls.TextEntry
            {
                Padding = 0,
                Margin = 5,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 300,
                Title = (string)((IMarkupExtension)new TranslateExtension { Text = "StringAdditionalInfo" }).ProvideValue(null)
            };
            // The entry is shown only when comments are enabled for the item, and is editable only
            // once the item is checked.
            additionalInfo.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsChecked"));
            additionalInfo.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCommentEnable"));
            additionalInfo.SetBinding(Controls.TextEntry.TextProperty, new Binding("AdditionalInfo"));

            stack.Children.Add(checkbox);
            stack.Children.Add(label);
            stack.Children.Add(additionalInfo);

            frameContent.Content = stack;
            grid.Children.Add(frameContent);



            frame.Content = grid;

            return frame;
        });

        /// <summary>
        /// A minimal service provider that answers only the IProvideValueTarget request, returning
        /// itself with the setter as target.
        /// </summary>
        private sealed class SetterValueTarget : IServiceProvider, IProvideValueTarget
        {
            public SetterValueTarget(Setter setter)
            {
                TargetObject = setter;
            }

            public object TargetObject { get; }

            /// <summary>
            /// Reflection yields the PropertyInfo for Setter.Value, describing which property the
            /// provided binding fills.
            /// </summary>
            public object TargetProperty => typeof(Setter).GetProperty(nameof(Setter.Value));

            /// <summary>
            /// Any other service type requested gets null.
            /// </summary>
            public object GetService(Type serviceType) => serviceType == typeof(IProvideValueTarget) ? this : null;
        }
    }
}
