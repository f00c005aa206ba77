/*
 * Builds in code the visual tree for a radio-button-style template: a transparent, padding-free
 * frame holding a two-column grid, with a gray-outlined white ring and an inner blue dot in the
 * first column and the content presenter in the second. The dot is registered by name in a name
 * scope set on the frame. This lets the frame's visual states find it and switch its opacity
 * between 1 and 0. The frame is returned as the tree's root.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class ReservationsPage : ContentPage
    {
        object LoadDataTemplate()
        {
            // The dot is created before the layout so it can be registered by name and then placed
            // in the grid. At 8 units it sits centered inside the 16-unit ring.
            var check = new Ellipse
            {
                StyleId = "check",
                Fill = (Brush)new BrushTypeConverter().ConvertFromInvariantString("RoyalBlue"),
                HeightRequest = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 8,
            };

            // Column 1 puts the content to the right of the indicator, which stays in column 0 by
            // default.
            var presenter = new ContentPresenter();
            Grid.SetColumn(presenter, 1);

            var frame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HasShadow = false,
                BackgroundColor = Color.Transparent,
            };

            // Setters with a TargetName look up "check" through this scope, so the scope must sit
            // on the frame that carries the visual states.
            var nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);
            ((INameScope)nameScope).RegisterName("check", check);

            VisualStateManager.SetVisualStateGroups(frame, new VisualStateGroupList
            {
                new VisualStateGroup
                {
                    // Checked shows the dot and Unchecked hides it with opacity 0, which keeps its
                    // layout space so the row does not shift.
                    Name = "CheckedStates",
                    States =
                    {
                        new VisualState
                        {
                            Name = "Checked",
                            Setters =
                            {
                                new Setter { TargetName = "check", Property = VisualElement.OpacityProperty, Value = 1d },
                            }
                        },
                        new VisualState
                        {
                            Name = "Unchecked",
                            Setters =
                            {
                                new Setter { TargetName = "check", Property = VisualElement.OpacityProperty, Value = 0d },
                            }
                        },
                    }
                }
            });

            frame.Content = new Grid
            {
                Margin = new Thickness(4),
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        // Auto widths size each column to its content.
                        Width = new GridLength(1, GridUnitType.Auto),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto),
                    },
                },
                Children =
                {
                    new Grid
                    {
                        // The 18-unit box leaves room around the 16-unit ring and its stroke,
                        // pinned to the top and end of its column.
                        HeightRequest = 18,
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Start,
                        WidthRequest = 18,
                        Children =
                        {
                            new Ellipse
                            {
                                Fill = (Brush)new BrushTypeConverter().ConvertFromInvariantString("White"),
                                HeightRequest = 16,
                                HorizontalOptions = LayoutOptions.Center,
                                Stroke = (Brush)new BrushTypeConverter().ConvertFromInvariantString("Gray"),
                                VerticalOptions = LayoutOptions.Center,
                                WidthRequest = 16,
                            },
                            check,
                        },
                    },
                    presenter,
                },
            };

            return frame;
        }
    }
}
