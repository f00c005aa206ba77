/*
 * Builds, entirely in code, a view tree for a radio-style control template: a root grid holding a
 * circular indicator in an auto-width first column and a ContentPresenter in the remaining column.
 * The indicator is a 16-unit ring with an 8-unit dot centred on it. Visual states named Checked
 * and Unchecked on the root grid show or hide the dot by reaching it through a name scope.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllBusinessJobcardsReportPage : ContentPage {
        /// <summary>
        /// Each call builds a new, unshared tree and returns it typed as object.
        /// </summary>
        private static object LoadCheckTemplate() {
            Grid grid = new Grid {
                Margin = 4,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition()
                }
            };

            // The Checked and Unchecked setters find the dot by TargetName through the root's name
            // scope, so the dot must be registered in it or those setters have nothing to act on.
            NameScope nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);

            // Until a state is applied, the dot keeps the default opacity of 1 and so starts out
            // visible.
            Ellipse check = new Ellipse {
                StyleId = "check",
                Fill = Brush.RoyalBlue,
                HeightRequest = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 8
            };
            ((INameScope)nameScope).RegisterName("check", check);

            {
                VisualStateGroupList _visualStateGroupList = new VisualStateGroupList();
                {
                    // Checked sets the dot's opacity to 1 and Unchecked sets it to 0, so only the
                    // dot changes while the ring stays.
                    VisualStateGroup CheckedStates = new VisualStateGroup {
                        Name = "CheckedStates"
                    };

                    VisualState Checked = new VisualState {
                        Name = "Checked",
                        Setters = {
                            new Setter {
                                TargetName = "check",
                                Property = VisualElement.OpacityProperty,
                                Value = 1d
                            }
                        }
                    };
                    CheckedStates.States.Add(Checked);

                    VisualState Unchecked = new VisualState {
                        Name = "Unchecked",
                        Setters = {
                            new Setter {
                                TargetName = "check",
                                Property = VisualElement.OpacityProperty,
                                Value = 0d
                            }
                        }
                    };
                    CheckedStates.States.Add(Unchecked);

                    _visualStateGroupList.Add(CheckedStates);
                }

                VisualStateManager.SetVisualStateGroups(grid, _visualStateGroupList);
            }

            // Both ellipses go into this holder's single cell and overlap there, and 18 leaves a
            // unit of margin around the 16-unit ring.
            Grid checkGrid = new Grid {
                HeightRequest = 18,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 18,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
            };

            checkGrid.Children.Add(
                new Ellipse {
                    Fill = Brush.White,
                    HeightRequest = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    Stroke = Brush.Gray,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 16
                }
            );

            // The dot is added after the ring so it draws on top of it.
            checkGrid.Children.Add(check);

            grid.Children.Add(checkGrid);

            ContentPresenter contentPresenter = new ContentPresenter();
            // Column 1 has star width, so the presented content fills whatever space the indicator
            // column leaves.
            Grid.SetColumn(contentPresenter, 1);
            grid.Children.Add(contentPresenter);

            return grid;
        }
    }
}
