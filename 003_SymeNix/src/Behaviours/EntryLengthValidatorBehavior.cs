/*
 * Keeps an Entry's text at most MaxLength characters by trimming one trailing character per
 * TextChanged event. Setting Text raises the event again, so a pasted overlong value shrinks one
 * character at a time until it fits.
 */
namespace SymeNix.Behaviours
{
    using Xamarin.Forms;

    public class EntryLengthValidatorBehavior : Behavior<Entry>
    {
        private int maxLength;

        public int MaxLength
        {
            get => this.maxLength;

            set
            {
                if (this.maxLength == value)
                {
                    return;
                }

                this.maxLength = value;
                this.OnPropertyChanged();
            }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += this.OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= this.OnEntryTextChanged;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (entry?.Text == null)
            {
                return;
            }

            // Every character counts, separators included. With the default MaxLength of 0, any
            // non-empty text is trimmed down to empty.
            if (entry.Text.Length > this.MaxLength)
            {
                string text = entry.Text;
                text = text.Remove(text.Length - 1);
                entry.Text = text;
            }
        }
    }
}
