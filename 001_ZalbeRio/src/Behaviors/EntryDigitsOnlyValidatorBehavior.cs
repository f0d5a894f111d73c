/*
 * Reverts any text change that brings in a non-digit character, so the entry can only hold digits
 * or be empty.
 */
using System.Linq;
using Xamarin.Forms;

namespace ZalbeRio.Behaviors
{
    /// <summary>
    /// Keeps only digits in the entry, undoing any other character as it is typed.
    /// </summary>
    public class EntryDigitsOnlyValidatorBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text is allowed. Typing "12a" puts back "12"; that raises TextChanged again
            // with "12", which passes because it holds only digits.
            if (!string.IsNullOrEmpty(e.NewTextValue) && !e.NewTextValue.All(char.IsDigit))
            {
                ((Entry)sender).Text = e.OldTextValue;
            }
        }
    }
}
