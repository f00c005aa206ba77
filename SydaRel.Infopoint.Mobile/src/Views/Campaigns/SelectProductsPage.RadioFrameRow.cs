/*
 * Builds the list view's row template in code: each row is a borderless, transparent frame holding
 * a radio-style indicator and a content presenter side by side. The indicator's inner dot is shown
 * or hidden by the frame's "Checked" and "Unchecked" visual states, which reach the dot through a
 * name scope set up on the frame.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace SydaRel.Infopoint.Mobile.Views.Campaigns
{
    public partial class SelectProductsPage : ContentPage
    {
        public SelectProductsPage()
        {
            InitializeComponent();
            // The factory delegate runs each time the template is instantiated, so every row gets
            // its own frame, name scope and ellipses instead of sharing one set.
            this.listView.ItemTemplate = new DataTemplate(
                () =>
                {
                    var view = new Frame();
                    var nameScope = new NameScope();
                    // The setters below find their target by name, and that lookup goes through
                    // this per-row scope, so each row's states affect only that row's dot.
                    NameScope.SetNameScope(view, nameScope);
                    view.Margin = 0;
                    view.Padding = 0;
                    view.BackgroundColor = Color.Transparent;
                    view.HasShadow = false;

                    // The states change only the dot's opacity (1 for Checked, 0 for Unchecked),
                    // so the outline circle stays visible either way; they take effect only when
                    // the frame is moved into them by name.
                    VisualStateManager.SetVisualStateGroups(view, new VisualStateGroupList
                    {
                        new VisualStateGroup
                        {
                            Name = "CheckedStates",
                            States =
                            {
                                new VisualState
                                {
                                    Name = "Checked",
                                    Setters = { new Setter { TargetName = "check", Property = Ellipse.OpacityProperty, Value = 1d } }
                                },
                                new VisualState
                                {
                                    Name = "Unchecked",
                                    Setters = { new Setter { TargetName = "check", Property = Ellipse.OpacityProperty, Value = 0d } }
                                }
                            }
                        }
                    });

                    var grid = new Grid();
                    grid.Margin = 4;

                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                    var checkgrid = new Grid { WidthRequest = 18, HeightRequest = 18, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };

                    var selectedCheck = new Ellipse { WidthRequest = 8, HeightRequest = 8, Fill = Brush.Blue, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, StyleId = "check" };
                    ((INameScope)nameScope).RegisterName("check", selectedCheck);
                    var checkOutline = new Ellipse { WidthRequest = 16, HeightRequest = 16, Fill = Brush.White, Stroke = Brush.Gray, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

                    // The outline is added first so that the dot, added after it in the same cell,
                    // draws on top.
                    checkgrid.Children.Add(checkOutline);
                    checkgrid.Children.Add(selectedCheck);

                    grid.Children.Add(checkgrid);
                    // Column 0, row 0 holds the indicator; the presenter goes in column 1, row 0
                    // beside it.
                    grid.Children.Add(new ContentPresenter(), 1, 0);

                    view.Content = grid;
                    return view;
                });
        }
    }
}
