/*
 * A Grid-based input that wraps a picker, a title label and a clear element, all declared in its
 * XAML. Each bindable property has a changed callback that copies the new value into the matching
 * inner control. The clear element's visibility follows focus changes and whether the picker's
 * selected item has non-blank text, and ClearText, run through CommandClearText, blanks the
 * selection and hides the clear element again.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Controls
{
    public partial class PickerEntry : Grid
    {
        /// <summary>
        /// A new Command is built each time this property is read, and each one runs ClearText when
        /// executed.
        /// </summary>
        public ICommand CommandClearText => new Command(ClearText);

        public PickerEntry()
        {
            InitializeComponent();

            // Title still holds its null default here, so the label gets its text later from the
            // TitleProperty callback when a value is set.
            title.Text = Title;
            // The clear element starts hidden and is only shown by a focus change with a non-blank
            // selection.
            clear.IsVisible = false;
            picker.Focused += Picker_Focused;
            picker.Unfocused += Picker_Unfocused;
        }

        private void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            // A null selection gives a null string, which counts as blank and keeps the clear
            // element hidden.
            clear.IsVisible = !string.IsNullOrWhiteSpace(picker.SelectedItem?.ToString());
        }

        private void Picker_Focused(object sender, FocusEventArgs e)
        {
            clear.IsVisible = false;
            // The element is hidden first, so it stays hidden unless the event reports real focus
            // and the selection text is non-blank.
            if (e.IsFocused)
            {
                clear.IsVisible = !string.IsNullOrWhiteSpace(picker.SelectedItem?.ToString());
            }
        }

        private void ClearText()
        {
            // An empty-string selection is blank text, so both focus handlers leave the clear
            // element hidden afterwards.
            picker.SelectedItem = string.Empty;
            clear.IsVisible = false;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly BindableProperty TitleProperty =
            BindableProperty.CreateAttached(nameof(Title), typeof(string), typeof(PickerEntry), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
            {
                PickerEntry param = (PickerEntry)bindable;
                param.title.Text = (string)newValue;
            });

        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.CreateAttached(nameof(TitleFontSize), typeof(double), typeof(PickerEntry), 10.0, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
            {
                PickerEntry param = (PickerEntry)bindable;
                // The default of 10.0 applies until a value is set.
                param.title.FontSize = (double)newValue;
            });

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.CreateAttached(nameof(SelectedIndex), typeof(int), typeof(PickerEntry), 0, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                PickerEntry param = (PickerEntry)bindable;
                param.picker.SelectedIndex = (int)newValue;
            });

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.CreateAttached(nameof(SelectedItem), typeof(object), typeof(PickerEntry), null, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                PickerEntry param = (PickerEntry)bindable;
                param.picker.SelectedItem = newValue;
            });

        public IList<string> ItemsSource
        {
            get => (IList<string>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.CreateAttached(nameof(ItemsSource), typeof(IList<string>), typeof(PickerEntry), new List<string>(), BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                PickerEntry param = (PickerEntry)bindable;
                // A List<string> also implements the non-generic IList, so the cast passes it
                // through, while a source without that interface becomes null.
                param.picker.ItemsSource = newValue as System.Collections.IList;
                // Each new source is reset to index 0, so it opens with its first entry selected.
                param.picker.SelectedIndex = 0;
            });
    }
}
