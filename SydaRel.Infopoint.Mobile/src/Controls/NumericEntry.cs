using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Controls
{
    /// <summary>
    /// An entry for a number, with the numeric keyboard; IsInteger and IsDouble say which kind of
    /// number its bound value takes.
    /// </summary>
    public class NumericEntry : Entry
    {
        public static readonly BindableProperty IsIntegerProperty = BindableProperty.Create(nameof(IsInteger), typeof(bool), typeof(NumericEntry), false);

        public static readonly BindableProperty IsDoubleProperty = BindableProperty.Create(nameof(IsDouble), typeof(bool), typeof(NumericEntry), false);

        public NumericEntry()
        {
            Keyboard = Keyboard.Numeric;
        }

        public bool IsInteger
        {
            get => (bool)GetValue(IsIntegerProperty);
            set => SetValue(IsIntegerProperty, value);
        }

        public bool IsDouble
        {
            get => (bool)GetValue(IsDoubleProperty);
            set => SetValue(IsDoubleProperty, value);
        }
    }
}
