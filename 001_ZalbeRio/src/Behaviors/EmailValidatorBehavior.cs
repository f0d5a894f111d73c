/*
 * Reports through a bindable IsValid flag whether an Entry's text looks like an email address,
 * recomputed on every text change. Attaching subscribes to the entry's text and binding-context
 * events, and detaching removes both.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace ZalbeRio.Behaviors
{
    /// <summary>
    /// Reports through IsValid whether the entry holds an email address. Behaviors do not
    /// inherit a binding context, so the entry's is handed on for the IsValid binding.
    /// </summary>
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        /// <summary>
        /// OneWayToSource sends the value from the behavior to the bound source. With a default of
        /// false, the source reads invalid until the first text change.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(EmailValidatorBehavior), false, BindingMode.OneWayToSource);

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public static bool IsValidEmail(string email)
        {
            return email != null && Regex.IsMatch(email, @"^[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}$");
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            // The context is copied once when attached, and the handler below keeps it in step
            // with later changes of the entry's context.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnEntryBindingContextChanged;
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            // Both handlers are removed so the entry no longer calls into a detached behavior.
            bindable.BindingContextChanged -= OnEntryBindingContextChanged;
            bindable.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnEntryBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((Entry)sender).BindingContext;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            IsValid = IsValidEmail(e.NewTextValue);
        }
    }
}
