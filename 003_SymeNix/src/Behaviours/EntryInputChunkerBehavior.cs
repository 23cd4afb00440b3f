/*
 * Groups an Entry's text into chunks of ChunkLength characters joined by Separator as the user
 * types, and caps the count of non-separator characters at MaxLength. Attaching hooks
 * OnEntryTextChanged to TextChanged and detaching unhooks it. Each pass may rewrite Text, which
 * raises TextChanged again, until a pass leaves the text alone.
 */
namespace SymeNix.Behaviours
{
    using System;
    using Xamarin.Forms;

    public class EntryInputChunkerBehavior : Behavior<Entry>
    {
        private int chunkLength;
        private int maxLength;
        private string separator;

        public int ChunkLength
        {
            get => this.chunkLength;

            set
            {
                if (this.chunkLength == value)
                {
                    return;
                }

                this.chunkLength = value;
                this.OnPropertyChanged();
            }
        }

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

        public string Separator
        {
            get => this.separator;

            set
            {
                if (string.Equals(this.separator, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.separator = value;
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
            if (entry.Text == null)
            {
                return;
            }

            // Lengths are counted with every separator stripped, so "1234-56" counts as 6 against
            // both limits. A MaxLength or ChunkLength of 0 turns that rule off.
            string entryWithoutSeparator = string.IsNullOrEmpty(this.Separator) ? entry.Text : entry.Text.Replace(this.Separator, string.Empty);

            // Disallow adding more characters when already reached max length
            if (this.MaxLength != 0 && entryWithoutSeparator.Length > this.MaxLength)
            {
                // Trims the last character. Each pass re-raises the event until the text is within
                // MaxLength.
                entry.Text = entry.Text.Remove(entry.Text.Length - 1);
                return;
            }

            // Add separator
            if (this.ChunkLength != 0 && entryWithoutSeparator.Length != 0 && entryWithoutSeparator.Length != this.MaxLength && entryWithoutSeparator.Length % this.ChunkLength == 0 && !entry.Text.EndsWith(this.Separator ?? string.Empty))
            {
                // On deletion, backspacing "1234-5678-" to "1234-5678" also drops the last chunk
                // character, giving "1234-567". Otherwise the separator is appended.
                string test = e.NewTextValue?.Length < e.OldTextValue?.Length
                    ? (entry.Text = this.RemoveSeparator(entry.Text))
                    : entry.Text + this.Separator;

                entry.Text = test;
            }
        }

        /// <summary>
        /// Cuts the last Separator.Length characters without checking them; the caller's EndsWith
        /// guard ensures Separator is non-empty here.
        /// </summary>
        private string RemoveSeparator(string text)
            => text.Remove(text.Length - this.Separator.Length);
    }
}
