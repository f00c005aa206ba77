/*
 * Builds, in code, a radio-style indicator layout: a grid whose left column holds a 16-unit outer
 * ring with an 8-unit blue dot centred on it, and whose right column holds a ContentPresenter. A
 * visual state group named "CheckedStates" switches the dot between fully visible and invisible by
 * setting its opacity. The dot is registered by name in a name scope on the root grid, which the
 * state setters use to find it. Each call builds a fresh visual tree and returns its root grid.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{        
        [XamlFilePath("Views\\CheckOut\\CheckOutPageTablet.xaml")]
        public partial class CheckOutPageTablet : ContentPage
        {
                private static object LoadCheckTemplate()
                {
                        var root = new global::Xamarin.Forms.Grid
                        {
                                Margin = new Thickness(4)
                        };
                        // One auto-height row; column 0 is auto-sized to the 18-unit circle host,
                        // and the default star column 1 takes the remaining width for the
                        // presenter.
                        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                        root.ColumnDefinitions.Add(new ColumnDefinition());

                        var bigCircle = new Ellipse
                        {
                                Fill = new SolidColorBrush(Color.White),
                                HeightRequest = 16,
                                HorizontalOptions = LayoutOptions.Center,
                                Stroke = new SolidColorBrush(Color.Gray),
                                VerticalOptions = LayoutOptions.Center,
                                WidthRequest = 16
                        };

                        // Centred inside the 16-unit ring, this 8-unit dot leaves a 4-unit band of
                        // ring visible on each side, since (16 - 8) / 2 = 4.
                        var check = new Ellipse
                        {
                                Fill = new SolidColorBrush(Color.RoyalBlue),
                                HeightRequest = 8,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                WidthRequest = 8,
                                StyleId = "check"
                        };

                        // The setters below find their target by name, so "check" must be
                        // registered in the name scope set on the root grid, where the state
                        // groups are also attached.
                        var nameScope = new NameScope();
                        NameScope.SetNameScope(root, nameScope);
                        ((INameScope)nameScope).RegisterName("check", check);

                        var checkedState = new VisualState { Name = "Checked" };
                        checkedState.Setters.Add(new Setter
                        {
                                TargetName = "check",
                                Property = VisualElement.OpacityProperty,
                                Value = 1d
                        });

                        var uncheckedState = new VisualState { Name = "Unchecked" };
                        uncheckedState.Setters.Add(new Setter
                        {
                                TargetName = "check",
                                Property = VisualElement.OpacityProperty,
                                Value = 0d
                        });

                        // States are matched by name, so renaming "Checked", "Unchecked" or the
                        // group stops the dot from switching.
                        var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
                        checkedStates.States.Add(checkedState);
                        checkedStates.States.Add(uncheckedState);

                        var groups = new VisualStateGroupList();
                        groups.Add(checkedStates);
                        VisualStateManager.SetVisualStateGroups(root, groups);

                        var circles = new global::Xamarin.Forms.Grid
                        {
                                HeightRequest = 18,
                                VerticalOptions = LayoutOptions.Start,
                                WidthRequest = 18
                        };
                        circles.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        // Both ellipses share one cell, and the dot is added second so it draws on
                        // top of the ring.
                        circles.Children.Add(bigCircle);
                        circles.Children.Add(check);
                        root.Children.Add(circles);

                        // Column 1 shows the content of the control that uses this layout, to the
                        // right of the circles.
                        var presenter = new ContentPresenter();
                        global::Xamarin.Forms.Grid.SetColumn(presenter, 1);
                        root.Children.Add(presenter);

                        return root;
                }
        }
}
