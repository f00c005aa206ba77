/*
 * Builds, in code, the visual row for one benefit on the AMC plan setup page. The row is a grid
 * with a bold description, three caption/value pairs for redemptions, days in between and benefit
 * value, a delete icon and a thin separator. Value labels bind by path to the row's own binding
 * context. The view and delete commands, and the icon's visibility, bind through ancestor lookups
 * to the page view model, and the row's benefit view model is passed as the command parameter.
 * Device.Idiom picks between a three-column phone arrangement and a four-column arrangement used
 * for every other idiom.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views.AMC {

    /// <summary>
    /// Page with AMC Plan settings
    /// </summary>
    public partial class AMCPlanSetupPage : ContentPage {

        private sealed partial class BenefitRowTemplate {

            /// <summary>
            /// Builds a fresh Grid and all its children on every call, so no element is shared
            /// between rows. The method returns object rather than Grid, so a caller that needs the
            /// grid must cast it.
            /// </summary>
            internal object LoadDataTemplate () {
                var grid = new Grid ();

                // A tap anywhere on the row runs CommandViewBenefit. The command is taken from the
                // nearest ancestor whose BindingContext is an AMCPlanSetupPageViewModel, not from
                // the row's own context.
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer ();
                tapGestureRecognizer.SetBinding (TapGestureRecognizer.CommandProperty,
                    new Binding ("CommandViewBenefit", source: FindAncestorContext (typeof (AMCPlanSetupPageViewModel))));
                // Path "." binds to the matched context itself, so the command parameter is the
                // AMCBenefitViewModel that the row displays.
                tapGestureRecognizer.SetBinding (TapGestureRecognizer.CommandParameterProperty,
                    new Binding (".", source: FindAncestorContext (typeof (AMCBenefitViewModel))));
                grid.GestureRecognizers.Add (tapGestureRecognizer);

                // Four auto-sized rows: row 0 holds the description, rows 1 and 2 the value blocks
                // and the delete icon, and row 3 the separator. Each row takes the height of its
                // tallest child.
                grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

                // Column definitions come from the application resources keyed "MobileColumns" for
                // phones and "TabletColumns" otherwise. The column indexes and spans below assume
                // three columns on phones and four elsewhere.
                grid.ColumnDefinitions = Device.Idiom switch
                {
                    TargetIdiom.Phone => (ColumnDefinitionCollection)Application.Current.Resources["MobileColumns"],
                    _ => (ColumnDefinitionCollection)Application.Current.Resources["TabletColumns"]
                };

                var descriptionLabel = new Label {
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness (5, 0, 0, 5)
                };
                // Bound without a source, so Description is read from the row's own
                // BindingContext, as are the three value labels below.
                descriptionLabel.SetBinding (Label.TextProperty, "Description");
                // Black under the light theme and white under the dark theme.
                descriptionLabel.SetAppThemeColor (Label.TextColorProperty, Color.Black, Color.White);
                Grid.SetRow (descriptionLabel, 0);
                // Spans the full width, 3 columns on phones and 4 elsewhere, matching the
                // separator span.
                Grid.SetColumnSpan (descriptionLabel, Device.Idiom switch
                {
                    TargetIdiom.Phone => 3,
                    _ => 4
                });
                grid.Children.Add (descriptionLabel);

                var redemptionsLayout = new StackLayout {
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness (5, 0, 0, 0)
                };
                Grid.SetColumn (redemptionsLayout, 0);
                Grid.SetRow (redemptionsLayout, 1);
                // On non-phone idioms the block spans rows 1 and 2, level with the benefit value
                // and the icon. On phones it fills only row 1, leaving row 2 for the benefit
                // value.
                Grid.SetRowSpan (redemptionsLayout, Device.Idiom switch
                {
                    TargetIdiom.Phone => 1,
                    _ => 2
                });
                // The caption text is resolved once, when the row is built, and is set as a plain
                // string rather than a binding.
                var redemptionsCaption = new Label {
                    Text = Translate ("StringRedemptions"),
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                redemptionsCaption.SetAppThemeColor (Label.TextColorProperty, Color.Gray, Color.LightGray);
                redemptionsLayout.Children.Add (redemptionsCaption);
                var redemptionsValue = new Label {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                redemptionsValue.SetBinding (Label.TextProperty, "RedemptionsText");
                redemptionsValue.SetAppThemeColor (Label.TextColorProperty, Color.Black, Color.White);
                redemptionsLayout.Children.Add (redemptionsValue);
                grid.Children.Add (redemptionsLayout);

                var daysLayout = new StackLayout {
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical
                };
                Grid.SetRow (daysLayout, 1);
                Grid.SetColumn (daysLayout, 1);
                // Same idiom rule as the redemptions block, one column to the right: column 1,
                // spanning rows 1–2 except on phones.
                Grid.SetRowSpan (daysLayout, Device.Idiom switch
                {
                    TargetIdiom.Phone => 1,
                    _ => 2
                });
                var daysCaption = new Label {
                    Text = Translate ("StringDaysInBetween"),
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                daysCaption.SetAppThemeColor (Label.TextColorProperty, Color.Gray, Color.LightGray);
                daysLayout.Children.Add (daysCaption);
                var daysValue = new Label {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                daysValue.SetBinding (Label.TextProperty, "DaysInBetweenText");
                daysValue.SetAppThemeColor (Label.TextColorProperty, Color.Black, Color.White);
                daysLayout.Children.Add (daysValue);
                grid.Children.Add (daysLayout);

                var benefitValueLayout = new StackLayout {
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness (5, 0, 0, 0)
                };
                // This block's placement differs most between idioms. On phones it drops to row 2,
                // column 0 and spans two columns under redemptions and days. Elsewhere it sits in
                // column 2 beside them. Example: a phone gives row 2, column 0, 2 columns by 1
                // row; a tablet gives row 1, column 2, 1 column by 2 rows.
                Grid.SetColumn (benefitValueLayout, Device.Idiom switch
                {
                    TargetIdiom.Phone => 0,
                    _ => 2
                });
                Grid.SetRow (benefitValueLayout, Device.Idiom switch
                {
                    TargetIdiom.Phone => 2,
                    _ => 1
                });
                Grid.SetColumnSpan (benefitValueLayout, Device.Idiom switch
                {
                    TargetIdiom.Phone => 2,
                    _ => 1
                });
                Grid.SetRowSpan (benefitValueLayout, Device.Idiom switch
                {
                    TargetIdiom.Phone => 1,
                    _ => 2
                });
                var benefitValueCaption = new Label {
                    Text = Translate ("StringBenefitValue"),
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                benefitValueCaption.SetAppThemeColor (Label.TextColorProperty, Color.Gray, Color.LightGray);
                benefitValueLayout.Children.Add (benefitValueCaption);
                // The value is green in both themes and, unlike the other values, has no
                // theme-dependent color.
                var benefitValue = new Label {
                    TextColor = Color.Green,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                benefitValue.SetBinding (Label.TextProperty, "BenefitValueText");
                benefitValueLayout.Children.Add (benefitValue);
                grid.Children.Add (benefitValueLayout);

                // The icon is a single glyph drawn with the font resource keyed
                // "FAShapesFontFamily". Its black color is fixed and does not follow the theme.
                var deleteIcon = new Label {
                    Text = "\uF1F8",
                    FontFamily = (string)Application.Current.Resources["FAShapesFontFamily"],
                    TextColor = Color.Black,
                    FontSize = 24,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                // The icon shares the benefit value's row. On phones it sits in row 2, column 2,
                // the last phone column. Elsewhere it spans rows 1–2 in column 3.
                Grid.SetRow (deleteIcon, Device.Idiom switch
                {
                    TargetIdiom.Phone => 2,
                    _ => 1
                });
                Grid.SetRowSpan (deleteIcon, Device.Idiom switch
                {
                    TargetIdiom.Phone => 1,
                    _ => 2
                });
                Grid.SetColumn (deleteIcon, Device.Idiom switch
                {
                    TargetIdiom.Phone => 2,
                    _ => 3
                });
                deleteIcon.Margin = new Thickness (5, 0, 5, 0);
                // The icon is visible only while the page view model's CanEdit is true. That value
                // is read from the ancestor context, not from the benefit.
                deleteIcon.SetBinding (VisualElement.IsVisibleProperty,
                    new Binding ("CanEdit", source: FindAncestorContext (typeof (AMCPlanSetupPageViewModel))));
                // The margin that takes effect depends on idiom: 5 units on the right on phones,
                // 10 elsewhere, which keeps the icon off the row's edge.
                deleteIcon.Margin = Device.Idiom switch
                {
                    TargetIdiom.Phone => new Thickness (5, 0, 5, 0),
                    _ => new Thickness (5, 0, 10, 0)
                };
                // A separate recognizer on the icon sends the same benefit view model to
                // CommandDeleteAMCPlanBenefit on the page view model.
                var deleteTapGesture = new TapGestureRecognizer ();
                deleteTapGesture.SetBinding (TapGestureRecognizer.CommandProperty,
                    new Binding ("CommandDeleteAMCPlanBenefit", source: FindAncestorContext (typeof (AMCPlanSetupPageViewModel))));
                deleteTapGesture.SetBinding (TapGestureRecognizer.CommandParameterProperty,
                    new Binding (".", source: FindAncestorContext (typeof (AMCBenefitViewModel))));
                deleteIcon.GestureRecognizers.Add (deleteTapGesture);
                grid.Children.Add (deleteIcon);

                // A 1-unit-high box stretched across the bottom row acts as the divider between
                // consecutive rows.
                var separator = new BoxView {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Gray under the light theme and light gray under the dark theme, the same pair
                // used for the captions.
                separator.SetAppThemeColor (VisualElement.BackgroundColorProperty, Color.Gray, Color.LightGray);
                Grid.SetRow (separator, 3);
                Grid.SetColumnSpan (separator, Device.Idiom switch
                {
                    TargetIdiom.Phone => 3,
                    _ => 4
                });
                grid.Children.Add (separator);

                return grid;
            }

            /// <summary>
            /// Builds a relative source that resolves to the BindingContext of the nearest ancestor
            /// element whose BindingContext is of the given type.
            /// </summary>
            private static RelativeBindingSource FindAncestorContext (Type ancestorType) =>
                new RelativeBindingSource (RelativeBindingSourceMode.FindAncestorBindingContext, ancestorType);

            /// <summary>
            /// Creates a TranslateExtension for the key and calls ProvideValue with no service
            /// provider. The result is cast to string, so an extension that returns another type
            /// makes the cast throw.
            /// </summary>
            private static string Translate (string key) =>
                (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue (null);
        }
    }
}
