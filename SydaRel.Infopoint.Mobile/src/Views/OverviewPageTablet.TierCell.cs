/*
 * Builds the list-cell template for branch statistics tiers. Each row shows a colored bar whose
 * width comes from the item, followed by a bold customer count with the level beneath it. The
 * values are bound by property name to each row's item.
 */
using Xamarin.Forms;

using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Mobile.Views
{
  public partial class OverviewPageTablet : ContentPage
  {
    static DataTemplate CreateBranchStatTierTemplate()
    {
      // The factory runs once for each cell the list creates, so every row gets its own views, and
      // its bindings resolve against that row's item.
      return new DataTemplate( () =>
      {
        BoxView boxView = new BoxView
        {
          HeightRequest = 20.0,
          HorizontalOptions = LayoutOptions.Start
        };
        boxView.SetBinding( VisualElement.BackgroundColorProperty, "CardColor" );
        // The bar's length follows the item's Width value, so the item controls the proportions of
        // the bar.
        boxView.SetBinding( VisualElement.WidthRequestProperty, "Width" );

        Label label1 = new Label
        {
          FontAttributes = FontAttributes.Bold,
          FontSize = Device.GetNamedSize( NamedSize.Small, typeof( Label ) ),
          HorizontalOptions = LayoutOptions.Start
        };
        label1.SetBinding( Label.TextProperty, "CustomerCount" );

        Label label2 = new Label
        {
          FontSize = Device.GetNamedSize( NamedSize.Micro, typeof( Label ) ),
          HorizontalOptions = LayoutOptions.Start
        };
        // The level goes in row 1, under the count, which stays in the default row 0.
        Grid.SetRow( label2, 1 );
        label2.SetBinding( Label.TextProperty, "Level" );

        Grid grid = new Grid
        {
          HorizontalOptions = LayoutOptions.StartAndExpand,
          RowSpacing = 0.0,
          RowDefinitions =
          {
            new RowDefinition { Height = GridLength.Auto },
            new RowDefinition { Height = GridLength.Auto }
          }
        };
        grid.Children.Add( label1 );
        grid.Children.Add( label2 );

        // The 5-unit bottom margin spaces consecutive tier rows apart.
        StackLayout stackLayout = new StackLayout
        {
          Margin = new Thickness( 0.0, 0.0, 0.0, 5.0 ),
          Orientation = StackOrientation.Horizontal
        };
        stackLayout.Children.Add( boxView );
        stackLayout.Children.Add( grid );

        return new ViewCell { View = stackLayout };
      } );
    }
  }
}
