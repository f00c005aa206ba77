// Stand-in for Xamarin.CommunityToolkit.Markup: Rows.Define, Auto, .Row(n) and .Bind(property, path, …).
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    /// <summary>Grid row definitions in code (<c>Rows.Define(Auto, Auto)</c> under <c>using static GridRowsColumns</c>).</summary>
    public static class GridRowsColumns
    {
        public static GridLength Auto => GridLength.Auto;

        public static GridLength Star => GridLength.Star;

        public static class Rows
        {
            public static RowDefinitionCollection Define(params GridLength[] heights)
            {
                var rows = new RowDefinitionCollection();
                foreach (var height in heights)
                {
                    rows.Add(new RowDefinition { Height = height });
                }
                return rows;
            }
        }

        public static class Columns
        {
            public static ColumnDefinitionCollection Define(params GridLength[] widths)
            {
                var columns = new ColumnDefinitionCollection();
                foreach (var width in widths)
                {
                    columns.Add(new ColumnDefinition { Width = width });
                }
                return columns;
            }
        }
    }

    public static class ViewInGridExtensions
    {
        /// <summary>Places the view in grid row <paramref name="row"/>.</summary>
        public static TView Row<TView>(this TView view, int row)
            where TView : BindableObject
        {
            Grid.SetRow(view, row);
            return view;
        }
    }

    public static class BindableObjectExtensions
    {
        /// <summary>Binds <paramref name="targetProperty"/> to <paramref name="path"/> and returns the element.</summary>
        public static TBindable Bind<TBindable>(this TBindable bindable, BindableProperty targetProperty, string path = ".", BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null,
            object targetNullValue = null, object fallbackValue = null)
            where TBindable : BindableObject
        {
            bindable.SetBinding(targetProperty, new Binding(path, mode, converter, converterParameter, stringFormat, source)
            {
                TargetNullValue = targetNullValue,
                FallbackValue = fallbackValue,
            });
            return bindable;
        }
    }
}
