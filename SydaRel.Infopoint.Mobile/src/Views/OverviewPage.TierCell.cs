/*
 * Builds in code the view for one list row: a colored bar followed by a two-line text block. Every
 * visible value comes from a binding resolved by property name against the row's binding context.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views {
    
    
    public partial class OverviewPage {
        private sealed partial class TierCellTemplate {
            /// <summary>
            /// Returns a new cell on each call, so every row gets its own controls.
            /// </summary>
            internal object LoadDataTemplate() {
                ViewCell cell = new ViewCell();

                StackLayout row = new StackLayout {
                    Margin = new Thickness(0, 0, 0, 5),
                    Orientation = StackOrientation.Horizontal
                };

                BoxView bar = new BoxView {
                    HeightRequest = 20,
                    HorizontalOptions = LayoutOptions.Start
                };
                bar.SetBinding(VisualElement.BackgroundColorProperty, "CardColor");
                // Start alignment keeps the bar at its bound width instead of stretching, and the
                // text grid begins right after it.
                bar.SetBinding(VisualElement.WidthRequestProperty, "Width");
                row.Children.Add(bar);

                Grid grid = new Grid {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    RowSpacing = 0
                };
                // Both rows size to their labels, and zero spacing keeps the count directly above
                // the level.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                Label countLabel = new Label {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Start
                };
                countLabel.FontSize = Device.GetNamedSize(NamedSize.Small, countLabel);
                countLabel.SetBinding(Label.TextProperty, "CustomerCount");
                grid.Children.Add(countLabel);

                Label levelLabel = new Label {
                    HorizontalOptions = LayoutOptions.Start
                };
                // Without this the level label stays in row 0 and overlaps the count.
                Grid.SetRow(levelLabel, 1);
                levelLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, levelLabel);
                levelLabel.SetBinding(Label.TextProperty, "Level");
                grid.Children.Add(levelLabel);

                row.Children.Add(grid);
                cell.View = row;
                return cell;
            }
        }
    }
}
