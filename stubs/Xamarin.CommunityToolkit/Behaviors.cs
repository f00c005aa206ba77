// Stand-in for Xamarin.CommunityToolkit's behaviours: TextValidationBehavior (EventToCommandBehavior is the file shared
// with the Prism.Forms stand-in, stubs/Prism.Forms/Behaviors/EventToCommandBehavior.cs).
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>
    /// A behaviour whose binding context follows the element it is attached to, so its bindings resolve against
    /// the element's view model.
    /// </summary>
    public abstract class BaseBehavior<TView> : Behavior<TView>
        where TView : VisualElement
    {
        protected TView View { get; private set; }

        protected override void OnAttachedTo(TView bindable)
        {
            base.OnAttachedTo(bindable);
            View = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
        }

        protected override void OnDetachingFrom(TView bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            View = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = View.BindingContext;
        }
    }

    /// <summary>
    /// Checks the text of the entry (or editor) it is attached to against <see cref="RegexPattern"/> whenever
    /// the text or the pattern changes: sets <see cref="IsValid"/> and puts the element in the visual state
    /// "Valid" or "Invalid". No pattern means any text is valid.
    /// </summary>
    public class TextValidationBehavior : BaseBehavior<InputView>
    {
        public static readonly BindableProperty RegexPatternProperty =
            BindableProperty.Create(nameof(RegexPattern), typeof(string), typeof(TextValidationBehavior), propertyChanged: OnRegexPatternChanged);

        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(TextValidationBehavior), true, BindingMode.OneWayToSource);

        public string RegexPattern
        {
            get => (string)GetValue(RegexPatternProperty);
            set => SetValue(RegexPatternProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
            Validate();
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private static void OnRegexPatternChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TextValidationBehavior)bindable).Validate();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        private void Validate()
        {
            if (View == null)
            {
                return;
            }
            var pattern = RegexPattern;
            IsValid = string.IsNullOrEmpty(pattern) || Regex.IsMatch(View.Text ?? string.Empty, pattern);
            VisualStateManager.GoToState(View, IsValid ? "Valid" : "Invalid");
        }
    }
}
