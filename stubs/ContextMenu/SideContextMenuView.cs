// Stand-in for ContextMenu's BaseContextMenuView and SideContextMenuView: a row's view with the menu
// built from ContextTemplate beside it. There is no swipe here, so the menu is always shown; it
// takes the row's binding context, so its commands bind as in the real menu.
using Xamarin.Forms;

namespace ContextMenu.Views
{
    /// <summary>
    /// A view with a context menu.
    /// </summary>
    public abstract class BaseContextMenuView : ContentView
    {
        public static readonly BindableProperty ViewProperty =
            BindableProperty.Create(nameof(View), typeof(View), typeof(BaseContextMenuView), null, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty ContextTemplateProperty =
            BindableProperty.Create(nameof(ContextTemplate), typeof(DataTemplate), typeof(BaseContextMenuView), null, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty IsAutoCloseEnabledProperty =
            BindableProperty.Create(nameof(IsAutoCloseEnabled), typeof(bool), typeof(BaseContextMenuView), false);

        /// <summary>
        /// The row's own view.
        /// </summary>
        public View View
        {
            get => (View)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }

        /// <summary>
        /// Builds the menu.
        /// </summary>
        public DataTemplate ContextTemplate
        {
            get => (DataTemplate)GetValue(ContextTemplateProperty);
            set => SetValue(ContextTemplateProperty, value);
        }

        /// <summary>
        /// Whether an opened menu closes again by itself.
        /// </summary>
        public bool IsAutoCloseEnabled
        {
            get => (bool)GetValue(IsAutoCloseEnabledProperty);
            set => SetValue(IsAutoCloseEnabledProperty, value);
        }

        private static void OnLayoutChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((BaseContextMenuView)bindable).Arrange();
        }

        private void Arrange()
        {
            if (Content is StackLayout previousRow)
            {
                previousRow.Children.Clear();
            }

            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            if (View != null)
            {
                row.Children.Add(View);
            }

            if (ContextTemplate?.CreateContent() is View menu)
            {
                row.Children.Add(menu);
            }

            Content = row;
        }
    }

    /// <summary>
    /// A context menu that slides in from the side of its row.
    /// </summary>
    public class SideContextMenuView : BaseContextMenuView
    {
    }
}

namespace ContextMenu
{
    internal static class ContextMenuNamespace
    {
    }
}

namespace ContextMenu.Controls
{
    internal static class ContextMenuControlsNamespace
    {
    }
}
