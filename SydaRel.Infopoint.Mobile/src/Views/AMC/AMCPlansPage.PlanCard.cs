/*
 * Builds, in code, the list cell that shows one plan as a rounded card with a status dot, the plan
 * name, four labelled figures, a status text and a row of action icons. LoadDataTemplate assembles
 * the whole tree and hands repeated pieces to static helpers for detail stacks, value labels, icon
 * frames and tap gestures. Bindings without an explicit source read from the cell's binding
 * context. The tap commands and the options visibility instead climb the visual tree to the
 * enclosing page view model, and each command receives the plan's view model as its parameter.
 * Converter lookups go through FindResource, which checks the elements in parentValues before the
 * application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCPlansPage : ContentPage
    {
        private sealed partial class AMCPlanCellTemplate
        {
            /// <summary>
            /// Builds a fresh view tree on every call, so no two cells share controls, and returns
            /// the ViewCell typed as object. It is an instance method rather than static because
            /// FindResource reads parentValues.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var cardFrame = new Frame
                {
                    CornerRadius = 10f,
                    HasShadow = true,
                    Padding = new Thickness(0),
                    Margin = new Thickness(10, 5, 10, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                cardFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);
                // Tapping anywhere on the card runs the page view model's view command with this
                // plan as the parameter. The icon frames inside carry their own recognizers for
                // approve and edit.
                cardFrame.GestureRecognizers.Add(CreateTapGesture("CommandViewAMCPlan"));

                var cardGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Column 0 sizes itself to the status dot, and the two star columns split the
                // remaining width 35:65. For example, 300 units left over gives 105 to the name
                // and 195 to the details.
                cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
                cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Neither dot sets a column, so both sit in column 0 on top of each other. Their
                // visibility comes from Active, directly for the green dot and through the
                // converter for this one.
                var inactiveDot = new Ellipse
                {
                    Fill = new SolidColorBrush(Color.DarkGray),
                    WidthRequest = 15,
                    HeightRequest = 15,
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The converter is resolved through FindResource, so a NegateBoolConverter found
                // in parentValues takes precedence over the application one.
                inactiveDot.SetBinding(VisualElement.IsVisibleProperty, new Binding("Active", converter: (IValueConverter)FindResource("NegateBoolConverter")));
                cardGrid.Children.Add(inactiveDot);

                var activeDot = new Ellipse
                {
                    Fill = new SolidColorBrush(Color.FromHex("#539B00")),
                    WidthRequest = 15,
                    HeightRequest = 15,
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                activeDot.SetBinding(VisualElement.IsVisibleProperty, new Binding("Active"));
                cardGrid.Children.Add(activeDot);

                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(5, 0, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // Tail truncation cuts a long name with an ellipsis so it stays on one line inside
                // the 35-star column.
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                nameLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                cardGrid.Children.Add(nameLabel);

                var detailsGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnSpacing = 10,
                    Margin = new Thickness(0, 0, 5, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(detailsGrid, 2);
                // The five default columns are equal star columns that share whatever the
                // auto-sized sixth column leaves. For example, 160 units left over gives 32 to
                // each. Four of them hold detail stacks and the fifth holds the status text.
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                detailsGrid.Children.Add(CreateDetailStack("StringBenefits", CreateValueLabel(new Binding("BenefitsCount"), 16, Color.Black, Color.White), LayoutOptions.CenterAndExpand, 0));
                detailsGrid.Children.Add(CreateDetailStack("StringDuration", CreateValueLabel(new Binding("Duration"), 16, Color.Black, Color.White), LayoutOptions.StartAndExpand, 1));
                detailsGrid.Children.Add(CreateDetailStack("StringAvailableIn", CreateValueLabel(new Binding("BranchesCountText"), 16, Color.Black, Color.White), LayoutOptions.StartAndExpand, 2));
                // The C2 format renders Price as currency with two decimals in the current
                // culture, so 1234.5 shows as $1,234.50 under en-US. Price also gets a larger font
                // than the other values.
                detailsGrid.Children.Add(CreateDetailStack("StringPrice", CreateValueLabel(new Binding("Price", BindingMode.OneWay, stringFormat: "{0:C2}"), 18, Color.FromHex("#000000"), Color.FromHex("#FFFFFF")), LayoutOptions.StartAndExpand, 3));

                var statusLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 15,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                statusLabel.SetBinding(Label.TextProperty, new Binding("Status"));
                // Both the text and its color come from the item, so each plan supplies its own
                // status wording and color.
                statusLabel.SetBinding(Label.TextColorProperty, new Binding("StatusColor"));
                Grid.SetColumn(statusLabel, 4);
                detailsGrid.Children.Add(statusLabel);

                var optionsGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    ColumnSpacing = 5
                };
                Grid.SetColumn(optionsGrid, 5);
                // ShowOptions is read from the nearest ancestor whose binding context is the page
                // view model. One page-level flag therefore shows or hides the icons on every card
                // at once.
                optionsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowOptions", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AMCPlansPageViewModel))));
                optionsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                optionsGrid.ColumnDefinitions.Add(new ColumnDefinition());

                // The approve frame and the approved frame both sit in column 0, and their
                // visibility is bound to Approved, directly for one and through the converter for
                // the other. Enabling of the approve frame follows CanApprove separately from that
                // visibility.
                var approveFrame = CreateOptionFrame("\uF164");
                approveFrame.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanApprove"));
                approveFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("Approved", converter: (IValueConverter)FindResource("NegateBoolConverter")));
                approveFrame.GestureRecognizers.Add(CreateTapGesture("CommandApproveAMCPlan"));
                optionsGrid.Children.Add(approveFrame);

                // This frame has no tap recognizer, so it only shows that the plan is approved.
                var approvedFrame = CreateOptionFrame("\uF00C");
                approvedFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("Approved"));
                optionsGrid.Children.Add(approvedFrame);

                var editFrame = CreateOptionFrame("\uF040");
                Grid.SetColumn(editFrame, 1);
                editFrame.GestureRecognizers.Add(CreateTapGesture("CommandEditAMCPlan"));
                optionsGrid.Children.Add(editFrame);

                detailsGrid.Children.Add(optionsGrid);
                cardGrid.Children.Add(detailsGrid);
                cardFrame.Content = cardGrid;
                cell.View = cardFrame;
                return cell;
            }

            /// <summary>
            /// Stacks a small localized title above the value label it is given, with zero spacing
            /// between them. It sets the column on the stack so the caller's grid places it.
            /// </summary>
            private static StackLayout CreateDetailStack(string titleKey, Label valueLabel, LayoutOptions horizontalOptions, int column)
            {
                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 0,
                    HorizontalOptions = horizontalOptions,
                    Orientation = StackOrientation.Vertical
                };
                Grid.SetColumn(stack, column);

                var titleLabel = new Label
                {
                    Text = Translate(titleKey),
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // Titles use gray shades and a smaller font so they read as captions next to the
                // values below them.
                titleLabel.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);

                stack.Children.Add(titleLabel);
                stack.Children.Add(valueLabel);
                return stack;
            }

            /// <summary>
            /// Takes any BindingBase rather than a path, so a caller can pass a binding with a
            /// StringFormat, as the price does. The lightColor and darkColor arguments go to the
            /// theme color setter in that order.
            /// </summary>
            private static Label CreateValueLabel(BindingBase textBinding, double fontSize, Color lightColor, Color darkColor)
            {
                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    FontSize = fontSize
                };
                label.SetBinding(Label.TextProperty, textBinding);
                label.SetAppThemeColor(Label.TextColorProperty, lightColor, darkColor);
                return label;
            }

            private static Frame CreateOptionFrame(string glyph)
            {
                var iconSource = new FontImageSource
                {
                    Size = 24,
                    Glyph = glyph
                };
                // As a dynamic resource, the icon font follows later changes to the
                // FAShapesFontFamily resource instead of being read once.
                iconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "FAShapesFontFamily");
                iconSource.SetAppThemeColor(FontImageSource.ColorProperty, Color.Black, Color.White);

                return new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(15),
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 10f,
                    HasShadow = false,
                    WidthRequest = 24,
                    HeightRequest = 24,
                    Content = new Image { Source = iconSource }
                };
            }

            /// <summary>
            /// Command binds to the named property on the nearest ancestor whose binding context is
            /// an AMCPlansPageViewModel. The parameter binds with the path "." to the whole nearest
            /// AMCPlanViewModel context, which is the card's plan. Command names are passed as
            /// strings, so a misspelled name fails only at binding time.
            /// </summary>
            private static TapGestureRecognizer CreateTapGesture(string commandPath)
            {
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AMCPlansPageViewModel))));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AMCPlanViewModel))));
                return tap;
            }

            /// <summary>
            /// Creates a TranslateExtension for the key and calls ProvideValue directly with a null
            /// service provider. The text is computed once when the cell is built, not bound, and
            /// the cast expects the result to be a string.
            /// </summary>
            private static string Translate(string key)
            {
                return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
            }

            /// <summary>
            /// Returns the value from the first element in parentValues, taken in order, whose
            /// resources contain the key, so earlier entries win over later ones. Entries that are
            /// not VisualElements, or that have no Resources, are skipped. When nothing matches, or
            /// parentValues is null, the key is looked up in the application resources.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                return Application.Current.Resources[key];
            }
        }
    }
}
