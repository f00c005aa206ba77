using System.Globalization;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Behaviors
{
    /// <summary>
    /// Checks the text of the entry it is attached to as the user types: empty text or a number
    /// (in the current culture) is valid, anything else is not. An entry holding invalid text is
    /// drawn in red until it holds a number again.
    /// </summary>
    public class NumericValidationBehavior : Behavior<Entry>
    {
        private Color _validTextColor;

        /// <summary>
        /// True for empty text and for text that reads as a number, e.g. "42" or "7.5"; false for
        /// "4a" or "--".
        /// </summary>
        private static bool IsNumeric(string text)
        {
            return string.IsNullOrEmpty(text) || double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out _);
        }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            _validTextColor = entry.TextColor;
            entry.TextChanged += OnTextChanged;
            Validate(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Validate((Entry)sender);
        }

        private void Validate(Entry entry)
        {
            entry.TextColor = IsNumeric(entry.Text) ? _validTextColor : Color.Red;
        }
    }
}
