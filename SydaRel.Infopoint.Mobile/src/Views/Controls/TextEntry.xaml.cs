/*
 * A bordered text input that shows a title, an optional clear button and an error label around an
 * inner Entry, and exposes its settings as bindable properties that are copied onto the child
 * elements in XAML. Typing in the Entry flows through OnTextChangedEvent, which re-raises the
 * change, runs email and custom regex checks, toggles the clear button and recolours the title and
 * frame for required fields. The same required-field colouring is repeated in the Text and
 * IsValueRequired property callbacks, so it stays correct whichever of the three changes last.
 * Focus changes keep IsTextFocused in step with the Entry and show or hide the clear button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System;
using System.Text.RegularExpressions;
using System.Windows.Input;

using SydaRel.Infopoint.Mobile.Resx;

namespace SydaRel.Infopoint.Mobile.Views.Controls
{
    public partial class TextEntry : Grid
    {
        /// <summary>
        /// Raised for every change of the inner Entry's text, with this control as sender rather
        /// than the Entry.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChangedEvent;
        /// <summary>
        /// Raised when the inner Entry gains focus, with this control as sender.
        /// </summary>
        public event EventHandler<FocusEventArgs> TextFocusedEvent;

        private const string _emailRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                                           @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
        /// <summary>
        /// Each read builds a new Command, so bindings that hold on to one instance still clear the
        /// same Entry.
        /// </summary>
        public ICommand CommandClearText => new Command(ClearText);

        public TextEntry()
        {
            // Creates the named children (title, error, entry, clear, frame) that every handler
            // and property callback below touches, so it must run before anything else here.
            InitializeComponent();

            // The clear button starts hidden and is only shown later by focus or text changes.
            clear.IsVisible = false;

            // Copies the current property values onto the children, because property callbacks run
            // only when a value changes, not for defaults.
            title.Text = Title;
            error.Text = Error;
            entry.Text = Text;

            entry.TextChanged += OnTextChangedEvent;
            entry.Focused += Entry_Focused;
            entry.Unfocused += Entry_Unfocused;
        }

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            // Writing false reaches the IsTextFocused callback, which acts only on true, so this
            // records the state without refocusing.
            IsTextFocused = false;
            clear.IsVisible = false;
        }

        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            // If the value was false, the property callback calls Focus on an Entry that already
            // has it.
            IsTextFocused = true;

            TextFocusedEvent?.Invoke(this, e);

            // Numeric keyboards never get the clear button; otherwise it appears only when there
            // is non-blank text to clear.
            clear.IsVisible = false;
            if (entry.Keyboard != Keyboard.Numeric)
            {
                clear.IsVisible = !String.IsNullOrWhiteSpace(entry.Text);
            }
        }

        private void OnTextChangedEvent(object sender, TextChangedEventArgs args)
        {
            TextChangedEvent?.Invoke(this, new TextChangedEventArgs(args.OldTextValue, args.NewTextValue));

            // The error text is cleared on every change, so a message from the Error property is
            // replaced once the user types.
            error.Text = String.Empty;

            // Blank input is never flagged. Matching is case-insensitive and gives up after 250 ms
            // by throwing RegexMatchTimeoutException.
            if (entry.Keyboard == Keyboard.Email)
            {
                error.IsVisible = !String.IsNullOrWhiteSpace(args.NewTextValue) && !Regex.IsMatch(args.NewTextValue, _emailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                if (error.IsVisible)
                {
                    error.Text = AppMessages.ErrorPleaseEnterValidEmail;
                }
            }

            // Runs after the email check and overwrites its visibility result, so with both active
            // the custom pattern decides whether the error shows. For example, an invalid email
            // that matches the custom pattern leaves the label hidden.
            if (ValidateRegex && !String.IsNullOrWhiteSpace(ValidationRegex))
            {
                error.IsVisible = !String.IsNullOrWhiteSpace(args.NewTextValue) && !Regex.IsMatch(args.NewTextValue, ValidationRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                if (error.IsVisible)
                {
                    error.Text = ValidationRegexError;
                }
            }

            // Unlike the focus handler, this also requires entry.IsFocused, so text set through
            // the Text property while unfocused does not reveal the button.
            clear.IsVisible = false;
            if (entry.Keyboard != Keyboard.Numeric)
            {
                clear.IsVisible = !String.IsNullOrWhiteSpace(args.NewTextValue) && entry.IsFocused;
            }

            // Resets to the normal look first; a required field with blank text then turns the
            // title and border red. For example, with IsValueRequired true and text "  ", both go
            // red.
            frame.BorderColor = Application.Current.RequestedTheme == OSAppTheme.Light ? Color.Silver : Color.Black;
            title.TextColor = Color.Gray;
            if (IsValueRequired)
            {
                title.TextColor = String.IsNullOrWhiteSpace(entry.Text) ? Color.Red : Color.Gray;
                frame.BorderColor = String.IsNullOrWhiteSpace(entry.Text) ? Color.Red : Application.Current.RequestedTheme == OSAppTheme.Light ? Color.Silver : Color.Black;
            }
        }

        void ClearText()
        {
            // Setting the Entry text raises TextChanged, so OnTextChangedEvent then hides the
            // button and reapplies validation and required colouring.
            entry.Text = string.Empty;
        }

        /// <summary>
        /// Pushes each new value straight into the title label.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.CreateAttached("Title", typeof(string), typeof(TextEntry), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) => {
            var control = (TextEntry)bindable;
            control.title.Text = (string)newValue;
        });

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Turns the custom ValidationRegex check on; with false or a blank pattern only the email
        /// check can run.
        /// </summary>
        public static readonly BindableProperty ValidateRegexProperty = BindableProperty.CreateAttached("ValidateRegex", typeof(bool), typeof(TextEntry), false, BindingMode.OneWay);

        public bool ValidateRegex
        {
            get { return (bool)GetValue(ValidateRegexProperty); }
            set { SetValue(ValidateRegexProperty, value); }
        }

        /// <summary>
        /// Pattern used by OnTextChangedEvent with case-insensitive matching and a 250 ms timeout.
        /// </summary>
        public static readonly BindableProperty ValidationRegexProperty = BindableProperty.CreateAttached("ValidationRegex", typeof(string), typeof(TextEntry), null, BindingMode.OneWay);

        public string ValidationRegex
        {
            get { return (string)GetValue(ValidationRegexProperty); }
            set { SetValue(ValidationRegexProperty, value); }
        }

        /// <summary>
        /// Message shown in the error label when the custom pattern does not match.
        /// </summary>
        public static readonly BindableProperty ValidationRegexErrorProperty = BindableProperty.CreateAttached("ValidationRegexError", typeof(string), typeof(TextEntry), null, BindingMode.OneWay);

        public string ValidationRegexError
        {
            get { return (string)GetValue(ValidationRegexErrorProperty); }
            set { SetValue(ValidationRegexErrorProperty, value); }
        }

        /// <summary>
        /// Setting a non-blank message shows the error label, and a blank or null one hides it.
        /// </summary>
        public static readonly BindableProperty ErrorProperty = BindableProperty.CreateAttached("Error", typeof(string), typeof(TextEntry), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) => {
            TextEntry control = (TextEntry)bindable;
            control.error.Text = (string)newValue;
            control.error.IsVisible = !String.IsNullOrWhiteSpace(control.error.Text);
        });

        public string Error
        {
            get { return (string)GetValue(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }

        /// <summary>
        /// Writes into the Entry, which raises TextChanged and runs OnTextChangedEvent, then
        /// recolours for the required state using the Entry's text.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.CreateAttached("Text", typeof(string), typeof(TextEntry), null, BindingMode.TwoWay, null, (bindable, oldValue, newValue) => {
            var control = (TextEntry)bindable;
            control.entry.Text = (string)newValue;

            control.title.TextColor = Color.Gray;
            control.frame.BorderColor = Application.Current.RequestedTheme == OSAppTheme.Light ? Color.Silver : Color.Black;
            if (control.IsValueRequired)
            {
                control.title.TextColor = String.IsNullOrWhiteSpace(control.entry.Text) ? Color.Red : Color.Gray;
                control.frame.BorderColor = String.IsNullOrWhiteSpace(control.entry.Text) ? Color.Red : Application.Current.RequestedTheme == OSAppTheme.Light ? Color.Silver : Color.Black;
            }
        });

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Forwarded to the inner Entry's placeholder.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.CreateAttached("Placeholder", typeof(string), typeof(TextEntry), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) => {
            TextEntry control = (TextEntry)bindable;
            control.entry.Placeholder = (string)newValue;
        });

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        /// <summary>
        /// Uses newValue rather than the property getter to decide, then applies the same
        /// red-when-blank colouring as OnTextChangedEvent.
        /// </summary>
        public static readonly BindableProperty IsValueRequiredProperty = BindableProperty.CreateAttached("IsValueRequired", typeof(bool), typeof(TextEntry), false, BindingMode.OneWay, null, (bindable, oldValue, newValue) => {
            var control = (TextEntry)bindable;

            control.title.TextColor = Color.Gray;
            control.frame.BorderColor = Application.Current.RequestedTheme == OSAppTheme.Light ? Color.Silver : Color.Black;
            if ((bool)newValue)
            {
                control.title.TextColor = String.IsNullOrWhiteSpace(control.entry.Text) ? Color.Red : Color.Gray;
                control.frame.BorderColor = String.IsNullOrWhiteSpace(control.entry.Text) ? Color.Red : Application.Current.RequestedTheme == OSAppTheme.Light ? Color.Silver : Color.Black;
            }
        });

        public bool IsValueRequired
        {
            get { return (bool)GetValue(IsValueRequiredProperty); }
            set { SetValue(IsValueRequiredProperty, value); }
        }

        /// <summary>
        /// Forwarded to the inner Entry; the default 0 is not pushed until a different value is
        /// set.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.CreateAttached("MaxLength", typeof(int), typeof(TextEntry), 0, BindingMode.OneWay, null, (bindable, oldValue, newValue) => {
            TextEntry control = (TextEntry)bindable;
            control.entry.MaxLength = (int)newValue;
        });

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        /// <summary>
        /// The Entry's keyboard also selects behaviour: Email turns on the built-in email check and
        /// Numeric suppresses the clear button.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty = BindableProperty.CreateAttached("Keyboard", typeof(Keyboard), typeof(TextEntry), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) => {
            TextEntry control = (TextEntry)bindable;
            control.entry.Keyboard = (Keyboard)newValue;
        });

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        /// <summary>
        /// Forwarded to the title label's font size; the 10 default reaches the label only through
        /// a later change.
        /// </summary>
        public static readonly BindableProperty TitleFontSizeProperty = BindableProperty.CreateAttached("TitleFontSize", typeof(double), typeof(TextEntry), 10d, BindingMode.OneWay, null, (bindable, oldValue, newValue) => {
            var control = (TextEntry)bindable;
            control.title.FontSize = (double)newValue;
        });

        public double TitleFontSize
        {
            get { return (double)GetValue(TitleFontSizeProperty); }
            set { SetValue(TitleFontSizeProperty, value); }
        }

        /// <summary>
        /// Forwarded to the inner Entry's font size; the 13 default reaches the Entry only through
        /// a later change.
        /// </summary>
        public static readonly BindableProperty TextFontSizeProperty = BindableProperty.CreateAttached("TextFontSize", typeof(double), typeof(TextEntry), 13d, BindingMode.OneWay, null, (bindable, oldValue, newValue) => {
            var control = (TextEntry)bindable;
            control.entry.FontSize = (double)newValue;
        });

        public double TextFontSize
        {
            get { return (double)GetValue(TextFontSizeProperty); }
            set { SetValue(TextFontSizeProperty, value); }
        }

        /// <summary>
        /// Forwarded to the inner Entry's text transform.
        /// </summary>
        public static readonly BindableProperty TextTransformProperty = BindableProperty.CreateAttached("TextTransform", typeof(TextTransform), typeof(TextEntry), TextTransform.Default, BindingMode.OneWay, null, (bindable, oldValue, newValue) => {
            TextEntry control = (TextEntry)bindable;
            control.entry.TextTransform = (TextTransform)newValue;
        });

        public TextTransform TextTransform
        {
            get { return (TextTransform)GetValue(TextTransformProperty); }
            set { SetValue(TextTransformProperty, value); }
        }

        /// <summary>
        /// Forwarded to the inner Entry's text colour.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.CreateAttached("TextColor", typeof(Color), typeof(TextEntry), Color.Default, BindingMode.OneWay, null, (bindable, oldValue, newValue) => {
            TextEntry control = (TextEntry)bindable;
            control.entry.TextColor = (Color)newValue;
        });

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// Applied as the margin of the bordered frame that wraps the Entry.
        /// </summary>
        public static readonly BindableProperty FrameMarginProperty = BindableProperty.CreateAttached("FrameMargin", typeof(Thickness), typeof(TextEntry), new Thickness(0d, 0d, 0d, 0d), BindingMode.OneWay, null, (bindable, oldValue, newValue) => {
            TextEntry control = (TextEntry)bindable;
            control.frame.Margin = (Thickness)newValue;
        });

        public Thickness FrameMargin
        {
            get { return (Thickness)GetValue(FrameMarginProperty); }
            set { SetValue(FrameMarginProperty, value); }
        }

        /// <summary>
        /// Two-way so a view model can follow focus. Setting true asks the Entry for focus, while
        /// setting false does not unfocus it.
        /// </summary>
        public static readonly BindableProperty IsTextFocusedProperty = BindableProperty.CreateAttached("IsTextFocused", typeof(bool), typeof(TextEntry), false, BindingMode.TwoWay, null, (bindable, oldValue, newValue) => {
            var control = (TextEntry)bindable;
            if ((bool)newValue)
            {
                control.entry.Focus();
            }
        });

        public bool IsTextFocused
        {
            get { return (bool)GetValue(IsTextFocusedProperty); }
            set { SetValue(IsTextFocusedProperty, value); }
        }
    }
}
