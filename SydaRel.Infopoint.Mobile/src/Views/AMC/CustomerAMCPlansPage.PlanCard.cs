/*
 * Builds in code the view for one row of a list of AMC plans: a rounded card. Its left side shows
 * the plan name, a vehicle glyph, the vehicle number and the make/model. Its right side shows four
 * caption/value pairs for benefits, total discount, a date and status. Every value binding leaves
 * its Source unset, so it resolves against the cell's BindingContext, the list item. Only the tap
 * command looks further up, to the page's CustomerAMCPlansPageViewModel, and it sends the item
 * back as its parameter. Three captions are translated once when the cell is built, and colours
 * come in light/dark pairs, except the status text, whose colour the item supplies.
 */
using Xamarin.Forms;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class CustomerAMCPlansPage : ContentPage
    {
        private sealed partial class PlanCellTemplate
        {
            /// <summary>
            /// Each call creates a new ViewCell with its own frame, grids and labels, so no view
            /// object is shared between rows. The cell is returned as object and shows no item data
            /// until a BindingContext is assigned to it.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell viewCell = new ViewCell();
                Frame frame4 = new Frame();
                // Thickness(5, 5) gives 5 units on the left and right and 5 on the top and bottom,
                // so two stacked cards end up 10 units apart.
                frame4.SetValue(Frame.MarginProperty, new Thickness(5d, 5d));
                frame4.SetValue(Frame.VerticalOptionsProperty, LayoutOptions.Start);
                // Zero padding lets the inner grid reach the frame's edge; spacing inside the card
                // comes from the margins set on the child views instead.
                frame4.SetValue(Frame.PaddingProperty, new Thickness(0d, 0d, 0d, 0d));
                frame4.SetValue(Frame.CornerRadiusProperty, 10f );
                // The card requests a fixed 80 units of height whatever its text, and the auto
                // rows on both sides are laid out inside that request.
                frame4.SetValue(Frame.HeightRequestProperty, 80d );
                frame4.SetValue(Frame.HasShadowProperty, false);
                // The light theme gives a white card and the dark theme a black one; the main text
                // colours below use the opposite pair so the text keeps its contrast.
                frame4.SetAppThemeColor(Frame.BackgroundColorProperty, Color.White, Color.Black);
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // FindAncestorBindingContext walks up from the frame to the first ancestor whose
                // BindingContext is a CustomerAMCPlansPageViewModel and reads
                // CommandViewPlanDetails there. This is needed because the cell's own
                // BindingContext is the item, not the page's view model.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding
                {
                    Path = "CommandViewPlanDetails",
                    Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomerAMCPlansPageViewModel))
                });
                // Path "." binds to the BindingContext itself, so the command receives the whole
                // item for the tapped card rather than one of its properties.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding
                {
                    Path = "."
                });
                // The recognizer is attached to the frame, so a tap anywhere on the card,
                // including over its labels, raises the command.
                frame4.GestureRecognizers.Add(tapGestureRecognizer);
                // The outer grid has three auto-height rows and two star columns. The plan name
                // takes row 0 of column 0, the vehicle block takes rows 1 and 2 of column 0, and
                // the summary block spans all three rows of column 1.
                Grid grid = new Grid();
                RowDefinition rowDefinition = new RowDefinition();
                // An Auto row sizes to its tallest child, so the row heights follow the text they
                // hold.
                rowDefinition.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid.RowDefinitions.Add(rowDefinition);
                RowDefinition rowDefinition2 = new RowDefinition();
                rowDefinition2.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid.RowDefinitions.Add(rowDefinition2);
                RowDefinition rowDefinition3 = new RowDefinition();
                rowDefinition3.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid.RowDefinitions.Add(rowDefinition3);
                ColumnDefinition columnDefinition = new ColumnDefinition();
                // Star widths split the width left after column spacing in a 55 to 45 ratio; for
                // example, 200 units left gives 110 to the left column and 90 to the right.
                columnDefinition.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("55*"));
                grid.ColumnDefinitions.Add(columnDefinition);
                ColumnDefinition columnDefinition2 = new ColumnDefinition();
                columnDefinition2.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("45*"));
                grid.ColumnDefinitions.Add(columnDefinition2);
                Label label2 = new Label();
                // No Grid.Row or Grid.Column is set on this label, so it falls into row 0, column
                // 0. Its path reads PlanName from the item's nested CustomerAMCPlan.
                label2.SetBinding(Label.TextProperty, new Binding { Path = "CustomerAMCPlan.PlanName" });
                label2.SetValue(Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
                label2.SetValue(View.MarginProperty, new Thickness(5d, 5d, 0d, 0d));
                label2.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("16"));
                // TailTruncation keeps a long plan name on one line, cut off at its end, instead
                // of wrapping it onto more lines.
                label2.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
                label2.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                label2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                grid.Children.Add(label2);
                // grid2 spans rows 1 and 2 of the outer grid. Inside it, an Auto column holds the
                // vehicle glyph and the second column holds the number above the make/model.
                Grid grid2 = new Grid();
                grid2.SetValue(Grid.RowProperty, 1);
                grid2.SetValue(Grid.RowSpanProperty, 2);
                grid2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                grid2.SetValue(View.MarginProperty, new Thickness(5d, 0d, 0d, 0d));
                RowDefinition rowDefinition4 = new RowDefinition();
                rowDefinition4.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid2.RowDefinitions.Add(rowDefinition4);
                RowDefinition rowDefinition5 = new RowDefinition();
                rowDefinition5.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid2.RowDefinitions.Add(rowDefinition5);
                ColumnDefinition columnDefinition3 = new ColumnDefinition();
                columnDefinition3.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid2.ColumnDefinitions.Add(columnDefinition3);
                ColumnDefinition columnDefinition4 = new ColumnDefinition();
                // A ColumnDefinition with no width set defaults to one star, so this column takes
                // whatever width the Auto glyph column leaves.
                grid2.ColumnDefinitions.Add(columnDefinition4);
                Label label3 = new Label();
                label3.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                // The glyph spans both inner rows and is centred vertically, so it sits beside
                // both the number line and the make/model line.
                label3.SetValue(Grid.RowSpanProperty, 2);
                label3.SetValue(Label.TextProperty, "\uF1B9");
                label3.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("20"));
                label3.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                label3.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                label3.SetValue(Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
                // SetDynamicResource looks up the font family by the FAShapesFontFamily key and
                // follows that resource if it changes. The code point in Text is drawn in
                // whichever font the resource names.
                label3.SetDynamicResource(Label.FontFamilyProperty, "FAShapesFontFamily");
                // This glyph is visible when the item's IsFourWheeler is true.
                label3.SetBinding(View.IsVisibleProperty, new Binding
                {
                    Path = "IsFourWheeler"
                });
                grid2.Children.Add(label3);
                Label label4 = new Label();
                label4.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                label4.SetValue(Label.TextProperty, "\uF21C");
                label4.SetValue(Grid.RowSpanProperty, 2);
                label4.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("20"));
                label4.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                label4.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                label4.SetValue(Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
                label4.SetDynamicResource(Label.FontFamilyProperty, "FAShapesFontFamily");
                // This second glyph occupies the same cell as the first. Its visibility is
                // IsFourWheeler passed through the NegateBoolConverter resource, so that
                // converter's output decides whether it shows alongside or instead of the first
                // glyph. The converter is fetched from Application.Current.Resources each time a
                // cell is built, so it must be registered before the list creates its first row.
                label4.SetBinding(View.IsVisibleProperty, new Binding
                {
                    Path = "IsFourWheeler",
                    Converter = (IValueConverter)Application.Current.Resources["NegateBoolConverter"]
                });
                grid2.Children.Add(label4);
                Label label6 = new Label();
                label6.SetValue(Grid.ColumnProperty, 1);
                // TextTransform upper-cases VehicleDetail.Number on screen only; the bound value
                // on the item is not changed.
                label6.SetBinding(Label.TextProperty, new Binding { Path = "VehicleDetail.Number" });
                label6.SetValue(Label.TextTransformProperty, TextTransform.Uppercase);
                label6.SetValue(View.MarginProperty, new Thickness(5d, 0d, 0d, 0d));
                label6.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
                label6.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                label6.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                label6.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                grid2.Children.Add(label6);
                Label label7 = new Label();
                label7.SetValue(Grid.RowProperty, 1);
                label7.SetValue(Grid.ColumnProperty, 1);
                label7.SetValue(View.MarginProperty, new Thickness(5d, 0d, 0d, 0d));
                // MakeModel sits under the number, in row 1 and column 1 of grid2, and is
                // truncated at the tail rather than wrapped.
                label7.SetBinding(Label.TextProperty, new Binding { Path = "MakeModel" });
                label7.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
                label7.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                label7.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
                label7.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                grid2.Children.Add(label7);
                grid.Children.Add(grid2);
                // grid7 fills column 1 across all three outer rows and stacks four caption/value
                // rows. RowSpacing 0 removes the default gap between those rows so the four lines
                // take less of the card's fixed height.
                Grid grid7 = new Grid();
                grid7.SetValue(Grid.ColumnProperty, 1);
                grid7.SetValue(Grid.RowProperty, 0);
                grid7.SetValue(Grid.RowSpanProperty, 3);
                grid7.SetValue(View.MarginProperty, new Thickness(0d, 5d, 5d, 5d));
                grid7.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                grid7.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                grid7.SetValue(Grid.RowSpacingProperty, 0d);
                RowDefinition rowDefinition10 = new RowDefinition();
                rowDefinition10.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid7.RowDefinitions.Add(rowDefinition10);
                RowDefinition rowDefinition11 = new RowDefinition();
                rowDefinition11.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid7.RowDefinitions.Add(rowDefinition11);
                RowDefinition rowDefinition12 = new RowDefinition();
                rowDefinition12.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid7.RowDefinitions.Add(rowDefinition12);
                RowDefinition rowDefinition13 = new RowDefinition();
                rowDefinition13.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid7.RowDefinitions.Add(rowDefinition13);
                // Each of the four summary rows has the same shape: one auto row and two equal
                // star columns. A grey 11-size caption sits on the left and a 12-size value is
                // pushed to the end of the right column.
                Grid grid3 = new Grid();
                RowDefinition rowDefinition6 = new RowDefinition();
                rowDefinition6.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid3.RowDefinitions.Add(rowDefinition6);
                ColumnDefinition columnDefinition5 = new ColumnDefinition();
                columnDefinition5.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("50*"));
                grid3.ColumnDefinitions.Add(columnDefinition5);
                ColumnDefinition columnDefinition6 = new ColumnDefinition();
                columnDefinition6.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("50*"));
                grid3.ColumnDefinitions.Add(columnDefinition6);
                Label label = new Label();
                label.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                label.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                // ProvideValue is called with a null service provider and its result is cast to
                // string. Because Text gets a plain assignment rather than a binding, the caption
                // is fixed when the cell is built and does not change with the item.
                label.Text = (string)new Extensions.TranslateExtension
                {
                    Text = "StringBenefits"
                }.ProvideValue(null);
                label.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("11"));
                // Captions use the dark-gray/light-gray pair so they read as secondary to the
                // black/white values beside them.
                label.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
                grid3.Children.Add(label);
                Label label8 = new Label();
                label8.SetValue(Grid.ColumnProperty, 1);
                // BenefitsCount is bound straight from the item into the right column of the first
                // summary row.
                label8.SetBinding(Label.TextProperty, new Binding { Path = "BenefitsCount" });
                label8.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
                label8.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                // EndAndExpand pushes the value to the right edge of its half, aligning it with
                // the values in the other three summary rows.
                label8.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                grid3.Children.Add(label8);
                grid7.Children.Add(grid3);
                Grid grid4 = new Grid();
                grid4.SetValue(Grid.RowProperty, 1);
                RowDefinition rowDefinition7 = new RowDefinition();
                rowDefinition7.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid4.RowDefinitions.Add(rowDefinition7);
                ColumnDefinition columnDefinition7 = new ColumnDefinition();
                columnDefinition7.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("50*"));
                grid4.ColumnDefinitions.Add(columnDefinition7);
                ColumnDefinition columnDefinition8 = new ColumnDefinition();
                columnDefinition8.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("50*"));
                grid4.ColumnDefinitions.Add(columnDefinition8);
                Label label10 = new Label();
                label10.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                label10.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                label10.Text = (string)new Extensions.TranslateExtension
                {
                    Text = "StringTotalDiscount"
                }.ProvideValue(null);
                label10.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("11"));
                label10.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
                grid4.Children.Add(label10);
                Label label11 = new Label();
                label11.SetValue(Grid.ColumnProperty, 1);
                label11.SetBinding(Label.TextProperty, new Binding { Path = "TotalDiscount" });
                label11.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
                label11.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                label11.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                grid4.Children.Add(label11);
                grid7.Children.Add(grid4);
                Grid grid5 = new Grid();
                grid5.SetValue(Grid.RowProperty, 2);
                RowDefinition rowDefinition8 = new RowDefinition();
                rowDefinition8.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid5.RowDefinitions.Add(rowDefinition8);
                ColumnDefinition columnDefinition9 = new ColumnDefinition();
                columnDefinition9.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("50*"));
                grid5.ColumnDefinitions.Add(columnDefinition9);
                ColumnDefinition columnDefinition10 = new ColumnDefinition();
                columnDefinition10.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("50*"));
                grid5.ColumnDefinitions.Add(columnDefinition10);
                Label label12 = new Label();
                label12.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                label12.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                // This caption is bound rather than translated, so the item supplies the wording
                // that goes with whichever date is shown beside it.
                label12.SetBinding(Label.TextProperty, new Binding { Path = "DateDescription" });
                label12.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("11"));
                label12.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
                grid5.Children.Add(label12);
                Label label13 = new Label();
                label13.SetValue(Grid.ColumnProperty, 1);
                label13.SetBinding(Label.TextProperty, new Binding { Path = "EndDate" });
                label13.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
                label13.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                label13.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                // EndDate and StartDate share column 1 of this row. EndDate's visibility is
                // IsQueue through NegateBoolConverter, while StartDate below is visible when
                // IsQueue is true. Which date appears therefore depends on IsQueue and on that
                // converter.
                label13.SetBinding(View.IsVisibleProperty, new Binding
                {
                    Path = "IsQueue",
                    Converter = (IValueConverter)Application.Current.Resources["NegateBoolConverter"]
                });
                grid5.Children.Add(label13);
                Label label14 = new Label();
                label14.SetValue(Grid.ColumnProperty, 1);
                label14.SetBinding(Label.TextProperty, new Binding { Path = "StartDate" });
                label14.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
                label14.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                label14.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                // This is a direct binding: StartDate is shown whenever IsQueue is true.
                label14.SetBinding(View.IsVisibleProperty, new Binding
                {
                    Path = "IsQueue"
                });
                grid5.Children.Add(label14);
                grid7.Children.Add(grid5);
                Grid grid6 = new Grid();
                grid6.SetValue(Grid.RowProperty, 3);
                RowDefinition rowDefinition9 = new RowDefinition();
                rowDefinition9.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                grid6.RowDefinitions.Add(rowDefinition9);
                ColumnDefinition columnDefinition11 = new ColumnDefinition();
                columnDefinition11.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("50*"));
                grid6.ColumnDefinitions.Add(columnDefinition11);
                ColumnDefinition columnDefinition12 = new ColumnDefinition();
                columnDefinition12.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("50*"));
                grid6.ColumnDefinitions.Add(columnDefinition12);
                Label label15 = new Label();
                label15.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                label15.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                label15.Text = (string)new Extensions.TranslateExtension
                {
                    Text = "StringStatus"
                }.ProvideValue(null);
                label15.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("11"));
                label15.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
                grid6.Children.Add(label15);
                Label label16 = new Label();
                label16.SetValue(Grid.ColumnProperty, 1);
                // Status, like the plan name, is read from the nested CustomerAMCPlan of the item.
                label16.SetBinding(Label.TextProperty, new Binding { Path = "CustomerAMCPlan.Status" });
                label16.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
                // TextColor is bound to StatusColor instead of a theme pair, so the item chooses
                // the status colour in both light and dark themes. The bound value must be usable
                // as a Color.
                label16.SetBinding(Label.TextColorProperty, new Binding { Path = "StatusColor" });
                label16.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                grid6.Children.Add(label16);
                grid7.Children.Add(grid6);
                grid.Children.Add(grid7);
                // The grid becomes the frame's content and the frame becomes the cell's view, so
                // the frame's tap recognizer covers the whole grid.
                frame4.Content = grid;
                viewCell.View = frame4;
                return viewCell;
            }
        }
    }
}
