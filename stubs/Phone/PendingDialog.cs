// Stand-in for the phone: alerts, action sheets and prompts the app raises, shown on the screen until answered.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SydaRel.Infopoint.Phone
{
    /// <summary>
    /// An alert, action sheet or prompt that waits for the person's answer.
    /// </summary>
    public sealed class PendingDialog
    {
        private readonly Action<string> answer;

        private PendingDialog(Page page, string kind, string title, string message, IReadOnlyList<string> buttons, Action<string> answer)
        {
            Page = page;
            Kind = kind;
            Title = title ?? "";
            Message = message ?? "";
            Buttons = buttons;
            this.answer = answer;
        }

        /// <summary>
        /// The page that raised it.
        /// </summary>
        public Page Page { get; }

        /// <summary>
        /// alert, choose (an action sheet) or prompt.
        /// </summary>
        public string Kind { get; }

        public string Title { get; }

        public string Message { get; }

        /// <summary>
        /// The buttons it offers, in order.
        /// </summary>
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>
        /// How it reads on the screen.
        /// </summary>
        public string Text
        {
            get
            {
                var text = "!! " + Kind + (Title.Length > 0 ? " \"" + Title + "\"" : "") + (Message.Length > 0 ? ": " + Message : "");
                text += "   " + string.Join(" ", Buttons.Select(button => "[" + button + "]"));
                return text + (Kind == "prompt" ? "   (answer TEXT, or answer with the cancel button)" : "   (answer BUTTON)");
            }
        }

        internal static PendingDialog FromAlert(Page page, AlertArguments arguments)
        {
            var buttons = new[] { arguments.Accept, arguments.Cancel }.Where(button => !string.IsNullOrEmpty(button)).ToList();
            return new PendingDialog(page, "alert", arguments.Title, arguments.Message, buttons, chosen =>
            {
                var button = Choose(buttons, chosen);
                arguments.SetResult(arguments.Accept != null && button == arguments.Accept);
            });
        }

        internal static PendingDialog FromActionSheet(Page page, ActionSheetArguments arguments)
        {
            var buttons = new List<string>();
            if (!string.IsNullOrEmpty(arguments.Destruction))
            {
                buttons.Add(arguments.Destruction);
            }
            buttons.AddRange(arguments.Buttons ?? Enumerable.Empty<string>());
            if (!string.IsNullOrEmpty(arguments.Cancel))
            {
                buttons.Add(arguments.Cancel);
            }
            return new PendingDialog(page, "choose", arguments.Title, null, buttons, chosen => arguments.SetResult(Choose(buttons, chosen)));
        }

        internal static PendingDialog FromPrompt(Page page, PromptArguments arguments)
        {
            var buttons = new[] { arguments.Accept, arguments.Cancel }.Where(button => !string.IsNullOrEmpty(button)).ToList();
            var message = arguments.Message + (string.IsNullOrEmpty(arguments.Placeholder) ? "" : " (" + arguments.Placeholder + ")")
                + (string.IsNullOrEmpty(arguments.InitialValue) ? "" : " [" + arguments.InitialValue + "]");
            return new PendingDialog(page, "prompt", arguments.Title, message, buttons, chosen =>
            {
                if (arguments.Cancel != null && string.Equals(chosen, arguments.Cancel, StringComparison.OrdinalIgnoreCase))
                {
                    arguments.SetResult(null);
                }
                else if (arguments.Accept != null && string.Equals(chosen, arguments.Accept, StringComparison.OrdinalIgnoreCase))
                {
                    arguments.SetResult(arguments.InitialValue ?? "");
                }
                else
                {
                    // Text that names no button becomes the prompt's answer as given, cut to
                    // MaxLength characters when MaxLength is above zero. A real prompt instead
                    // stops the typing at MaxLength. Text that matches the cancel or accept button
                    // (case ignored) counts as that button, so it can never be the answer itself.
                    arguments.SetResult(arguments.MaxLength > 0 && chosen.Length > arguments.MaxLength ? chosen.Substring(0, arguments.MaxLength) : chosen);
                }
            });
        }

        /// <summary>
        /// Answers it; called on the UI loop.
        /// </summary>
        internal void Answer(string chosen)
        {
            answer(chosen ?? "");
        }

        /// <summary>
        /// The button the answer names: its text (case ignored) or its number from 1.
        /// </summary>
        private static string Choose(IReadOnlyList<string> buttons, string chosen)
        {
            var button = buttons.FirstOrDefault(candidate => string.Equals(candidate, chosen.Trim(), StringComparison.OrdinalIgnoreCase));
            if (button == null && int.TryParse(chosen, out var number) && number >= 1 && number <= buttons.Count)
            {
                button = buttons[number - 1];
            }
            if (button == null)
            {
                throw new ArgumentException("The dialog has no button \"" + chosen + "\"; it offers " + string.Join(", ", buttons) + ".");
            }
            return button;
        }
    }
}
