// Stand-in for the editor controls of DevExpress.XamarinForms.Scheduler.Internal (package not served here) that 001's
// detail page and recurrence editor XAML use: plain Xamarin.Forms views (labels with tap gestures) that a text screen
// can show and tap.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
    public class EntryEx : Entry
    {
    }

    /// <summary>
    /// An image whose icon is drawn in <see cref="TintColor"/>.
    /// </summary>
    public class IconImage : Image
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconImage), Color.Default);

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }
    }

    /// <summary>
    /// One choice of a radio group: a mark ("(o)" when <see cref="IsSelected"/>, else "( )") followed by
    /// <see cref="Controls"/> in a row. Tapping the row raises <see cref="Tapped"/>.
    /// </summary>
    [ContentProperty(nameof(Controls))]
    public class RepeatItemContainer : StackLayout
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(RepeatItemContainer), false, propertyChanged: OnIsSelectedChanged);

        readonly Label mark = new Label { Text = "( )", VerticalOptions = LayoutOptions.Center };

        public RepeatItemContainer()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(mark);
            var controls = new ObservableCollection<View>();
            controls.CollectionChanged += OnControlsChanged;
            Controls = controls;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Tapped?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public ObservableCollection<View> Controls { get; }

        public event EventHandler Tapped;

        void OnControlsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            while (Children.Count > 1)
            {
                Children.RemoveAt(1);
            }
            foreach (var control in Controls)
            {
                Children.Add(control);
            }
        }

        static void OnIsSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RepeatItemContainer)bindable).mark.Text = (newValue is bool selected && selected) ? "(o)" : "( )";
        }
    }

    /// <summary>
    /// A toggle showing "[x] TEXT" when <see cref="IsSelected"/>, else "[ ] TEXT"; tapping it toggles.
    /// </summary>
    public class CheckableItem : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckableItem), null, propertyChanged: OnDisplayChanged);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(CheckableItem), false, BindingMode.TwoWay, propertyChanged: OnDisplayChanged);

        readonly Label label = new Label { Text = "[ ] " };

        public CheckableItem()
        {
            Content = label;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => IsSelected = !IsSelected;
            GestureRecognizers.Add(tap);
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        static void OnDisplayChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (CheckableItem)bindable;
            item.label.Text = (item.IsSelected ? "[x] " : "[ ] ") + item.Text;
        }
    }

    /// <summary>
    /// A stack of views made from <see cref="ItemTemplate"/>, one per item of <see cref="ItemsSource"/> with the item
    /// as binding context; rebuilt when the source or its contents change.
    /// </summary>
    public class InlineItemsView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(InlineItemsView), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(InlineItemsView), null, propertyChanged: (bindable, oldValue, newValue) => ((InlineItemsView)bindable).Rebuild());

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (InlineItemsView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= view.OnItemsChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += view.OnItemsChanged;
            }
            view.Rebuild();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        void Rebuild()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }
            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }

    public class BoolToThicknessConverter : IValueConverter
    {
        public Thickness TrueThickness { get; set; }
        public Thickness FalseThickness { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool flag && flag ? TrueThickness : FalseThickness;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// True when the bound value equals the converter parameter: marks the selected choice of a radio group.
    /// </summary>
    public abstract class EqualsParameterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class RecurrenceRangeToBooleanConverter : EqualsParameterConverter
    {
    }

    public class DayRepeatToBooleanConverter : EqualsParameterConverter
    {
    }

    public class YearRepeatToBooleanConverter : EqualsParameterConverter
    {
    }

    public static class EditPageConstants
    {
        /// <summary>
        /// The height of one row of the detail and edit pages.
        /// </summary>
        public static readonly double LineHeight = 48;
    }
}
