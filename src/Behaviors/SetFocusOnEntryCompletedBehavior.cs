using System;
using Xamarin.Forms;

namespace EvroRa.Behaviors
{
    /// <summary>
    /// When the user completes the entry (the keyboard's return or Next key), focus moves to
    /// TargetElement, such as the next entry of a card number split over several fields.
    /// </summary>
    public class SetFocusOnEntryCompletedBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty TargetElementProperty = BindableProperty.Create(
            nameof(TargetElement), typeof(VisualElement), typeof(SetFocusOnEntryCompletedBehavior));

        /// <summary>
        /// The element that takes the focus next.
        /// </summary>
        public VisualElement TargetElement
        {
            get => (VisualElement)GetValue(TargetElementProperty);
            set => SetValue(TargetElementProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Completed += OnEntryCompleted;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.Completed -= OnEntryCompleted;
            base.OnDetachingFrom(bindable);
        }

        void OnEntryCompleted(object sender, EventArgs e)
        {
            TargetElement?.Focus();
        }
    }
}
