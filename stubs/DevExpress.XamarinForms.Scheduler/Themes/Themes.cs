// Stand-in for DevExpress.XamarinForms.Scheduler.Themes (package not served here): the styles 001's recurrence editor
// XAML names (CommonEditorStyles) and the color resources of its detail page's light and dark themes.
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Themes
{
    /// <summary>
    /// The styles of the recurrence editor's rows: RadioGroup, RepeatItemLabel, RepeatItemEntry, RepeatItemPicker,
    /// RepeatItemDatePicker and RepeatItemFlex.
    /// </summary>
    public class CommonEditorStyles : ResourceDictionary
    {
        public CommonEditorStyles()
        {
            Add("RadioGroup", CreateStyle<StackLayout>(
                new Setter { Property = StackLayout.SpacingProperty, Value = 0.0 },
                new Setter { Property = StackLayout.PaddingProperty, Value = new Thickness(0, 4) }));
            Add("RepeatItemLabel", CreateStyle<Label>(
                new Setter { Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center },
                new Setter { Property = Label.MarginProperty, Value = new Thickness(0, 0, 8, 0) }));
            Add("RepeatItemEntry", CreateStyle<Entry>(
                new Setter { Property = Entry.WidthRequestProperty, Value = 48.0 },
                new Setter { Property = Entry.VerticalOptionsProperty, Value = LayoutOptions.Center }));
            Add("RepeatItemPicker", CreateStyle<Picker>(
                new Setter { Property = Picker.VerticalOptionsProperty, Value = LayoutOptions.Center }));
            Add("RepeatItemDatePicker", CreateStyle<DatePicker>(
                new Setter { Property = DatePicker.VerticalOptionsProperty, Value = LayoutOptions.Center }));
            Add("RepeatItemFlex", CreateStyle<FlexLayout>(
                new Setter { Property = FlexLayout.DirectionProperty, Value = FlexDirection.Row },
                new Setter { Property = FlexLayout.AlignItemsProperty, Value = FlexAlignItems.Center }));
        }

        static Style CreateStyle<T>(params Setter[] setters)
        {
            var style = new Style(typeof(T));
            foreach (var setter in setters)
            {
                style.Setters.Add(setter);
            }
            return style;
        }
    }

    /// <summary>
    /// The detail page's colors in the light theme.
    /// </summary>
    public class EditorLightTheme : ResourceDictionary
    {
        public EditorLightTheme()
        {
            Add("SchedulerBackgroundColor", Color.White);
            Add("SchedulerEditPagePrimaryTextColor", Color.FromHex("#212121"));
            Add("SchedulerEditPageIconColor", Color.FromHex("#757575"));
            Add("SchedulerEditPageSeparatorColor", Color.FromHex("#E0E0E0"));
        }
    }

    /// <summary>
    /// The detail page's colors in the dark theme.
    /// </summary>
    public class EditorDarkTheme : ResourceDictionary
    {
        public EditorDarkTheme()
        {
            Add("SchedulerBackgroundColor", Color.FromHex("#121212"));
            Add("SchedulerEditPagePrimaryTextColor", Color.FromHex("#FFFFFF"));
            Add("SchedulerEditPageIconColor", Color.FromHex("#BDBDBD"));
            Add("SchedulerEditPageSeparatorColor", Color.FromHex("#424242"));
        }
    }
}
