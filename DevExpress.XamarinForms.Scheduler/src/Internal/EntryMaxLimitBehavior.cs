/*
 * Behavior that keeps an Entry's text no longer than MaxLength by cutting it back after each text
 * change.
 */
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
    public class EntryMaxLimitBehavior : Behavior<Entry>
    {
        /// <summary>
        /// MaxLength defaults to 0, which empties any non-empty text.
        /// </summary>
        public int MaxLength
        {
            get;
            set;
        }
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnEntryTextChanged;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            if (entry == null) return;
            // Assigning Text raises TextChanged again, but the new length equals MaxLength, so the
            // second pass does nothing. For example, "abcdef" with MaxLength 4 becomes "abcd".
            if (entry.Text != null && entry.Text.Length > MaxLength)
            {
                entry.Text = entry.Text.Substring(0, MaxLength);
            }
        }
    }
}
