/*
 * Builds a one-row message box in code: an entry that grows to fill the width and a send button.
 * Both are bound by path to whatever BindingContext the view inherits, alongside bindable
 * properties that callers can set from XAML.
 */
using System.Collections;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Controls
{
    /// <summary>
    /// The message box under a conversation: an entry for the text and a send button, both bound
    /// to the page's view model (its Message and CommandSend).
    /// </summary>
    public class MessagingEntryView : ContentView
    {
        public static readonly BindableProperty IsMediaProperty = BindableProperty.Create(nameof(IsMedia), typeof(bool), typeof(MessagingEntryView), false);

        public static readonly BindableProperty SelectedMediaListProperty = BindableProperty.Create(nameof(SelectedMediaList), typeof(IEnumerable), typeof(MessagingEntryView));

        public static readonly BindableProperty IsAudioMessageProperty = BindableProperty.Create(nameof(IsAudioMessage), typeof(bool), typeof(MessagingEntryView), false);

        public static readonly BindableProperty KeepOpenProperty = BindableProperty.Create(nameof(KeepOpen), typeof(bool), typeof(MessagingEntryView), false);

        /// <summary>
        /// TwoWay by default, so a binding on Message writes changes back to its source without
        /// asking for that mode.
        /// </summary>
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(MessagingEntryView), default(string), BindingMode.TwoWay);

        public MessagingEntryView()
        {
            var entry = new Entry { Placeholder = "Message", HorizontalOptions = LayoutOptions.FillAndExpand };
            // The path resolves against the BindingContext, not against this control, so typed
            // text reaches the context object's Message property rather than the MessageProperty
            // declared here.
            entry.SetBinding(Entry.TextProperty, "Message");
            var sendButton = new Button { Text = "Send" };
            // The button follows the bound command's CanExecute, so it is disabled whenever
            // CommandSend reports that it cannot run.
            sendButton.SetBinding(Button.CommandProperty, "CommandSend");
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { entry, sendButton } };
        }

        /// <summary>
        /// Each CLR property only reads or writes its BindableProperty, so code, XAML setters and
        /// bindings all share one stored value.
        /// </summary>
        public bool IsMedia
        {
            get => (bool)GetValue(IsMediaProperty);
            set => SetValue(IsMediaProperty, value);
        }

        public IEnumerable SelectedMediaList
        {
            get => (IEnumerable)GetValue(SelectedMediaListProperty);
            set => SetValue(SelectedMediaListProperty, value);
        }

        public bool IsAudioMessage
        {
            get => (bool)GetValue(IsAudioMessageProperty);
            set => SetValue(IsAudioMessageProperty, value);
        }

        public bool KeepOpen
        {
            get => (bool)GetValue(KeepOpenProperty);
            set => SetValue(KeepOpenProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }
    }
}
