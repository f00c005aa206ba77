/*
 * Builds in code the row template for the page's service-item list, instead of declaring it in
 * markup. The constructor loads the page's components, then assigns a DataTemplate whose factory
 * creates a new ServiceItemCellTemplate for every row. Each template gets the page, so converters
 * are looked up in the page's resources before the application's. Each row is a four-column grid:
 * quantity, a description with an optional detail, a unit price, and a total with an optional tax
 * note. Two data triggers on the bound Discount value switch the total's color.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class VisitDetailsPage : ContentPage
    {
        public VisitDetailsPage()
        {
            InitializeComponent();
            // InitializeComponent must run first because it assigns ServiceItemsView. The factory
            // runs once per created cell, so no two rows share view instances.
            ServiceItemsView.ItemTemplate = new DataTemplate(() => new ServiceItemCellTemplate(this).LoadDataTemplate());
        }

        /// <summary>
        /// Keeps the page only so that GetConverter can search its resources.
        /// </summary>
        private sealed class ServiceItemCellTemplate
        {
            private readonly VisitDetailsPage page;

            public ServiceItemCellTemplate(VisitDetailsPage page)
            {
                this.page = page;
            }

            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                // The columns are a fixed 50 for quantity, a star column for the description, Auto
                // for the price and a fixed 100 for the total. For example, on a 360-wide row with
                // a 60-wide price, the description gets 360 - 50 - 60 - 100 = 150.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });

                var quantityLabel = new Label
                {
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Binding paths resolve against each row's BindingContext.
                quantityLabel.SetBinding(Label.TextProperty, "Quantity");
                quantityLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                // No column is set here, so the label falls into column 0.
                grid.Children.Add(quantityLabel);

                var descriptionStack = new StackLayout
                {
                    Padding = new Thickness(10, 0, 0, 0),
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(descriptionStack, 1);

                var descriptionLabel = new Label
                {
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                descriptionStack.Children.Add(descriptionLabel);

                var descriptionDetailLabel = new Label
                {
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Visibility is DescriptionDetail passed through the converter stored under
                // TextLengthConverter, with "True" as its parameter. If that key is found in
                // neither resource set, the converter is null and the binding runs without one.
                descriptionDetailLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DescriptionDetail", converter: GetConverter("TextLengthConverter"), converterParameter: "True"));
                descriptionDetailLabel.SetBinding(Label.TextProperty, "DescriptionDetail");
                descriptionDetailLabel.SetAppThemeColor(Label.TextColorProperty, Color.Gray, Color.DimGray);
                descriptionStack.Children.Add(descriptionDetailLabel);

                grid.Children.Add(descriptionStack);

                var priceLabel = new Label
                {
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(priceLabel, 2);
                // The price's visibility is Discount passed through the converter stored under
                // InvertBoolConverter.
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount", converter: GetConverter("InvertBoolConverter")));
                // C2 formats the value as currency with two decimals in the current culture, so
                // 12.5 shows as $12.50 under en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C2}"));
                priceLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                grid.Children.Add(priceLabel);

                var totalStack = new StackLayout
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(totalStack, 3);

                var totalLabel = new Label
                {
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.End
                };
                totalLabel.SetBinding(Label.TextProperty, new Binding("TotalProductAmount", stringFormat: "{0:C2}"));
                totalLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);

                // The two triggers override the theme color set above while their Discount
                // condition matches. This one turns the total red.
                var discountTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Discount"),
                    Value = "True"
                };
                discountTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
                totalLabel.Triggers.Add(discountTrigger);

                var noDiscountTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Discount"),
                    Value = "False"
                };
                var noDiscountSetter = new Setter { Property = Label.TextColorProperty };
                // The Value becomes a theme binding, so in the non-discount case the color still
                // follows light and dark mode.
                noDiscountSetter.Value = CreateThemeColorBinding(noDiscountSetter, "Black", "White");
                noDiscountTrigger.Setters.Add(noDiscountSetter);
                totalLabel.Triggers.Add(noDiscountTrigger);

                totalStack.Children.Add(totalLabel);

                var taxLabel = new Label
                {
                    FontSize = 9,
                    HorizontalTextAlignment = TextAlignment.End
                };
                // The smaller tax note appears only as the converter decides from TaxPercentDesc.
                taxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxPercentDesc", converter: GetConverter("TextLengthConverter"), converterParameter: "True"));
                taxLabel.SetBinding(Label.TextProperty, "TaxPercentDesc");
                taxLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                totalStack.Children.Add(taxLabel);

                grid.Children.Add(totalStack);

                // Every call returns a new ViewCell wrapping the grid, and the object return type
                // matches the DataTemplate factory.
                return new ViewCell { View = grid };
            }

            private IValueConverter GetConverter(string key)
            {
                // If the page holds the key but the value is not an IValueConverter, the as cast
                // yields null and the application resources are not tried.
                if (page?.Resources != null && page.Resources.TryGetValue(key, out var value))
                    return value as IValueConverter;
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value as IValueConverter;
                return null;
            }

            /// <summary>
            /// Runs the AppThemeBinding markup extension outside XAML. ProvideValue needs an
            /// IProvideValueTarget, so the provider reports this setter as the target object and
            /// Setter.Value as the target property, together with an empty NameScope.
            /// </summary>
            private static BindingBase CreateThemeColorBinding(Setter setter, string light, string dark)
            {
                var themeBinding = new AppThemeBindingExtension { Light = light, Dark = dark };
                var serviceProvider = new XamlServiceProvider();
                serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { setter }, typeof(Setter).GetProperty("Value"), new NameScope()));
                return ((IMarkupExtension<BindingBase>)themeBinding).ProvideValue(serviceProvider);
            }
        }
    }
}
