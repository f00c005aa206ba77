/*
 * Wraps a title label and a switch from the XAML layout in a Grid, exposing bindable properties
 * whose change callbacks copy each new value straight onto the matching child control (`title` or
 * `switcher`). Properties are mirrored one way, from this control onto its children.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SydaRel.Infopoint.Mobile.Views.Controls
{
    public partial class SwitchEntry : Grid
    {
        /// <summary>
        /// Change callback sets the label text. It runs only when the value changes, so the initial
        /// null is never pushed by it.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
#pragma warning disable CS0618 // Type or member is obsolete
            BindableProperty.CreateAttached(nameof(Title), typeof(string), typeof(SwitchEntry)
                , null, BindingMode.OneWay, null, (bindable,oldValue,newValue) => ((SwitchEntry)bindable).title.Text = (string)newValue);

#pragma warning restore CS0618 // Type or member is obsolete
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Defaults to 10, but the callback fires only on change, so the label keeps its XAML size
        /// until this is set.
        /// </summary>
        public static readonly BindableProperty TitleFontSizeProperty =
#pragma warning disable CS0618 // Type or member is obsolete
            BindableProperty.CreateAttached(nameof(TitleFontSize), typeof(double), typeof(SwitchEntry), 10d
                , BindingMode.OneWay, null, (bindable, oldValue, newValue) => ((SwitchEntry)bindable).title.FontSize = (double)newValue);
#pragma warning restore CS0618 // Type or member is obsolete

        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        /// <summary>
        /// Changes are pushed onto `switcher.IsToggled`.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty =
#pragma warning disable CS0618 // Type or member is obsolete
            BindableProperty.CreateAttached(nameof(IsToggled), typeof(bool), typeof(SwitchEntry)
                , false, BindingMode.TwoWay, null, (bindable,oldValue,newValue) => ((SwitchEntry)bindable).switcher.IsToggled = (bool)newValue);

#pragma warning restore CS0618 // Type or member is obsolete
        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        /// <summary>
        /// Defaults to true and maps onto `switcher.IsEnabled`, leaving the title label enabled.
        /// </summary>
        public static readonly BindableProperty IsToggleEnabledProperty =
#pragma warning disable CS0618 // Type or member is obsolete
            BindableProperty.CreateAttached(nameof(IsToggleEnabled), typeof(bool), typeof(SwitchEntry)
                , true, BindingMode.TwoWay, null, (bindable,oldValue,newValue)=> ((SwitchEntry)bindable).switcher.IsEnabled = (bool)newValue);

#pragma warning restore CS0618 // Type or member is obsolete
        public bool IsToggleEnabled
        {
            get => (bool)GetValue(IsToggleEnabledProperty);
            set => SetValue(IsToggleEnabledProperty, value);
        }


        public SwitchEntry()
        {
            // Must run first, because it creates the `title` and `switcher` fields that the
            // callbacks and the next line use.
            InitializeComponent();
            // Copies the current Title onto the label, since the change callback has not run for
            // the default value.
            title.Text = Title;
        }
    }
}
