/*
 * Builds, in code, the visual tree for one row of the customer's plan list, for the
 * CustomerAMCPlansPage partial class. LoadDataTemplate creates a rounded Frame holding a two-row
 * Grid: captions sit in the top row, bound values sit in the bottom row, and the plan name and
 * vehicle block each span both rows. A tap on the Frame runs the page view model's
 * CommandViewPlanDetails with the row's own item as its parameter. FindResource supplies the icon
 * font and the NegateBoolConverter, and Translate supplies the caption texts.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class CustomerAMCPlansPage : ContentPage
    {
        /// <summary>
        /// Each call builds a fresh ViewCell with its own controls, so rows never share views. The
        /// return type is object, which fits the Func&lt;object&gt; shape that a DataTemplate
        /// constructor accepts.
        /// </summary>
        object LoadDataTemplate()
        {
            // The fixed HeightRequest of 55 with zero padding must leave room for the two
            // auto-height grid rows of 14–18 pt text.
            var Frame = new Frame {
                Margin = new Thickness(5,5),
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0,0),
                HeightRequest = 55,
                CornerRadius = 10,
                HasShadow = false
            };
            Frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);

            var PlanTapRecognizer = new TapGestureRecognizer();
            // The row's BindingContext is the list item, not the page view model, so the command
            // is found by walking up to the nearest ancestor whose BindingContext is a
            // CustomerAMCPlansPageViewModel.
            PlanTapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandViewPlanDetails", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomerAMCPlansPageViewModel))));
            // The path "." binds the parameter to the whole row item, so the command receives the
            // tapped plan object itself.
            PlanTapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            Frame.GestureRecognizers.Add(PlanTapRecognizer);

            #region Frame Grid
            var FrameGrid = new Grid{ VerticalOptions = LayoutOptions.CenterAndExpand };
            FrameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            FrameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The star weights add up to 100, so the six columns take 30%, 20%, 10%, 15%, 15% and
            // 10% of the width. On a 400-unit-wide row, for example, the name column is 120 units
            // and the status column is 40.
            FrameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
            FrameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            FrameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            FrameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) });
            FrameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) });
            FrameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

            var PlanNameLabel = new Label {FontAttributes = FontAttributes.Bold,Margin = new Thickness(5,5,0,0),FontSize = 18,VerticalOptions = LayoutOptions.CenterAndExpand,LineBreakMode = LineBreakMode.TailTruncation,HorizontalOptions = LayoutOptions.StartAndExpand};
            PlanNameLabel.SetBinding(Label.TextProperty, "CustomerAMCPlan.PlanName");
            // The label stays in column 0 by default and spans both rows, so the name is centred
            // vertically rather than sitting on the caption row.
            Grid.SetRowSpan(PlanNameLabel, 2);
            PlanNameLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            FrameGrid.Children.Add(PlanNameLabel);

            // The vehicle block is a nested 2×2 grid in column 1 that spans both outer rows. Its
            // first column is auto width for the icon, and the second column holds the number over
            // the make and model.
            var VehicleGrid = new Grid {HorizontalOptions = LayoutOptions.FillAndExpand,Margin = new Thickness(5,0,0,0)};
            Grid.SetColumn(VehicleGrid, 1);
            Grid.SetRowSpan(VehicleGrid, 2);
            VehicleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            VehicleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            VehicleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            VehicleGrid.ColumnDefinitions.Add(new ColumnDefinition());

            // The car and bike icon labels occupy the same cell. IsFourWheeler drives their
            // visibility, applied directly to one and through NegateBoolConverter to the other.
            var CarIconLabel = new Label {HorizontalOptions = LayoutOptions.Start,Text = "\uf1b9",FontSize = 24,VerticalOptions = LayoutOptions.Center,FontAttributes = FontAttributes.Bold};
            Grid.SetRowSpan(CarIconLabel, 2);
            CarIconLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            // The font family is looked up through FindResource, so a page-level resource with
            // this key overrides the application-level one.
            CarIconLabel.FontFamily = (string)FindResource("FAShapesFontFamily");
            CarIconLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFourWheeler");
            VehicleGrid.Children.Add(CarIconLabel);

            var BikeIconLabel = new Label {HorizontalOptions = LayoutOptions.Start,Text = "\uf21c",FontSize = 24,VerticalOptions = LayoutOptions.Center,FontAttributes = FontAttributes.Bold};
            Grid.SetRowSpan(BikeIconLabel, 2);
            BikeIconLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            BikeIconLabel.FontFamily = (string)FindResource("FAShapesFontFamily");
            BikeIconLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFourWheeler", converter: (IValueConverter)FindResource("NegateBoolConverter")));
            VehicleGrid.Children.Add(BikeIconLabel);

            var VehicleNumberLabel = new Label {TextTransform = TextTransform.Uppercase,FontSize = 14,Margin = new Thickness(5,0,0,0),VerticalOptions = LayoutOptions.CenterAndExpand,HorizontalOptions = LayoutOptions.StartAndExpand};
            VehicleNumberLabel.SetBinding(Label.TextProperty, "VehicleDetail.Number");
            Grid.SetColumn(VehicleNumberLabel, 1);
            VehicleNumberLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            VehicleGrid.Children.Add(VehicleNumberLabel);

            var MakeModelLabel = new Label {Margin = new Thickness(5,0,0,0),FontSize = 14,LineBreakMode = LineBreakMode.TailTruncation,HorizontalOptions = LayoutOptions.StartAndExpand};
            Grid.SetRow(MakeModelLabel, 1);
            Grid.SetColumn(MakeModelLabel, 1);
            MakeModelLabel.SetBinding(Label.TextProperty, "MakeModel");
            MakeModelLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            VehicleGrid.Children.Add(MakeModelLabel);
            FrameGrid.Children.Add(VehicleGrid);

            // The caption text is resolved once, when the row is built, and is a plain string
            // rather than a binding.
            var BenefitsCaptionLabel = new Label {Text = Translate("StringBenefits"),HorizontalOptions = LayoutOptions.CenterAndExpand,FontSize = 12};
            Grid.SetColumn(BenefitsCaptionLabel, 2);
            BenefitsCaptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
            FrameGrid.Children.Add(BenefitsCaptionLabel);

            // Benefit, discount and status values go in row 1 under their captions in row 0, in
            // columns 2, 3 and 5.
            var BenefitsCountLabel = new Label {FontSize = 14,HorizontalOptions = LayoutOptions.CenterAndExpand};
            Grid.SetColumn(BenefitsCountLabel, 2);
            Grid.SetRow(BenefitsCountLabel, 1);
            BenefitsCountLabel.SetBinding(Label.TextProperty, "BenefitsCount");
            BenefitsCountLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            FrameGrid.Children.Add(BenefitsCountLabel);

            var TotalDiscountCaptionLabel = new Label {Text = Translate("StringTotalDiscount"),HorizontalOptions = LayoutOptions.CenterAndExpand,FontSize = 12};
            Grid.SetColumn(TotalDiscountCaptionLabel, 3);
            TotalDiscountCaptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
            FrameGrid.Children.Add(TotalDiscountCaptionLabel);

            var TotalDiscountLabel = new Label {FontSize = 14,HorizontalOptions = LayoutOptions.CenterAndExpand};
            Grid.SetRow(TotalDiscountLabel, 1);
            Grid.SetColumn(TotalDiscountLabel, 3);
            TotalDiscountLabel.SetBinding(Label.TextProperty, "TotalDiscount");
            TotalDiscountLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            FrameGrid.Children.Add(TotalDiscountLabel);

            // Unlike the other captions, the column-4 caption is bound per item through
            // DateDescription, so its wording can change with the date shown below it.
            var DateDescriptionLabel = new Label {HorizontalOptions = LayoutOptions.CenterAndExpand,FontSize = 12};
            DateDescriptionLabel.SetBinding(Label.TextProperty, "DateDescription");
            Grid.SetColumn(DateDescriptionLabel, 4);
            DateDescriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
            FrameGrid.Children.Add(DateDescriptionLabel);

            var StartDateLabel = new Label {FontSize = 14,HorizontalOptions = LayoutOptions.CenterAndExpand};
            Grid.SetRow(StartDateLabel, 1);
            Grid.SetColumn(StartDateLabel, 4);
            StartDateLabel.SetBinding(Label.TextProperty, "StartDate");
            // StartDateLabel and EndDateLabel share row 1, column 4. IsQueue drives their
            // visibility, applied directly here and through NegateBoolConverter for EndDateLabel.
            StartDateLabel.SetBinding(VisualElement.IsVisibleProperty, "IsQueue");
            StartDateLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            FrameGrid.Children.Add(StartDateLabel);

            var EndDateLabel = new Label {FontSize = 14,HorizontalOptions = LayoutOptions.CenterAndExpand};
            Grid.SetRow(EndDateLabel, 1);
            Grid.SetColumn(EndDateLabel, 4);
            EndDateLabel.SetBinding(Label.TextProperty, "EndDate");
            EndDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsQueue", converter: (IValueConverter)FindResource("NegateBoolConverter")));
            EndDateLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            FrameGrid.Children.Add(EndDateLabel);

            var StatusCaptionLabel = new Label {Text = Translate("StringStatus"),HorizontalOptions = LayoutOptions.CenterAndExpand,FontSize = 12};
            Grid.SetColumn(StatusCaptionLabel, 5);
            StatusCaptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
            FrameGrid.Children.Add(StatusCaptionLabel);

            var StatusLabel = new Label {FontSize = 14,HorizontalOptions = LayoutOptions.CenterAndExpand};
            Grid.SetRow(StatusLabel, 1);
            Grid.SetColumn(StatusLabel, 5);
            StatusLabel.SetBinding(Label.TextProperty, "CustomerAMCPlan.Status");
            // StatusLabel gets its text colour from the item's StatusColor rather than from the
            // app theme, unlike the other value labels.
            StatusLabel.SetBinding(Label.TextColorProperty, "StatusColor");
            FrameGrid.Children.Add(StatusLabel);
            #endregion

            Frame.Content = FrameGrid;
            // The Frame is wrapped in a ViewCell, the cell type that carries an arbitrary view.
            var PlanCell = new ViewCell { View = Frame };
            return PlanCell;
        }

        /// <summary>
        /// FindResource checks the page's own ResourceDictionary first and falls back to the
        /// application dictionary. A key found in neither place is not handled here.
        /// </summary>
        object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // This indexer is reached whenever the page has no Resources or lacks the key.
            // Application.Current must be set by this point.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Translate runs a TranslateExtension directly from code by calling ProvideValue with no
        /// service provider, then casts the result to string. The extension must therefore not
        /// depend on a service provider to resolve the key.
        /// </summary>
        static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
