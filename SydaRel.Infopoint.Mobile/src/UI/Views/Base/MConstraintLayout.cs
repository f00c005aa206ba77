using System.Linq;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.UI.Views.Base
{
    /// <summary>
    /// A grid that lays out its own rows and columns from the children placed in it: a row that
    /// holds a child marked <see cref="ExpandedProperty"/> takes the remaining height, every other
    /// row only the height of its content; the columns share the width equally, as many as the
    /// children's columns and spans reach.
    /// </summary>
    public class MConstraintLayout : Grid
    {
        public static readonly BindableProperty ExpandedProperty =
            BindableProperty.CreateAttached("Expanded", typeof(bool), typeof(MConstraintLayout), false, propertyChanged: OnExpandedChanged);

        public static bool GetExpanded(BindableObject view)
        {
            return (bool)view.GetValue(ExpandedProperty);
        }

        public static void SetExpanded(BindableObject view, bool value)
        {
            view.SetValue(ExpandedProperty, value);
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            UpdateDefinitions();
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            UpdateDefinitions();
        }

        private static void OnExpandedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((bindable as Element)?.Parent as MConstraintLayout)?.UpdateDefinitions();
        }

        /// <summary>
        /// Rebuilds the row and column definitions from the children's Grid.Row, Grid.Column and
        /// spans. For example a child in row 1 marked expanded gives rows Auto, Star.
        /// </summary>
        private void UpdateDefinitions()
        {
            var rowCount = Children.Select(child => GetRow(child) + GetRowSpan(child)).DefaultIfEmpty(1).Max();
            var columnCount = Children.Select(child => GetColumn(child) + GetColumnSpan(child)).DefaultIfEmpty(1).Max();

            RowDefinitions.Clear();
            for (var row = 0; row < rowCount; row++)
            {
                var expanded = Children.Any(child => GetExpanded(child) && GetRow(child) <= row && row < GetRow(child) + GetRowSpan(child));
                RowDefinitions.Add(new RowDefinition { Height = expanded ? GridLength.Star : GridLength.Auto });
            }

            ColumnDefinitions.Clear();
            for (var column = 0; column < columnCount; column++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }
        }
    }
}
