// Stand-in for the phone: what the screen shows, as numbered elements and as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Phone
{
    /// <summary>
    /// One thing on the screen that a person can read or touch.
    /// </summary>
    public sealed class ScreenElement
    {
        /// <summary>
        /// Its number on the screen (from 1), as the commands take it.
        /// </summary>
        public int Number { get; internal set; }

        /// <summary>
        /// What it is: label, entry, editor, search, button, image-button, switch, check, radio, picker, date, time,
        /// slider, stepper, list, group, item, cell, tap, image, toolbar, menu, swipe, web, busy, progress, scanner, view.
        /// </summary>
        public string Kind { get; internal set; }

        /// <summary>
        /// The text it shows (a list item: the texts inside it).
        /// </summary>
        public string Text { get; internal set; } = "";

        /// <summary>
        /// The placeholder of an entry or editor, the title of a picker.
        /// </summary>
        public string Placeholder { get; internal set; } = "";

        /// <summary>
        /// A picker's options.
        /// </summary>
        public IReadOnlyList<string> Options { get; internal set; } = Array.Empty<string>();

        public bool IsEnabled { get; internal set; } = true;

        /// <summary>
        /// The Xamarin.Forms object behind it: a view, a cell, a toolbar item.
        /// </summary>
        public object Target { get; internal set; }

        /// <summary>
        /// For a list item: the item of the list's source, and the list.
        /// </summary>
        public object Item { get; internal set; }

        public Element ItemsView { get; internal set; }

        public int ItemIndex { get; internal set; }

        public int GroupIndex { get; internal set; } = -1;

        /// <summary>
        /// The element a touch here lands on: itself, or the nearest element around it that takes taps.
        /// </summary>
        public ScreenElement TapTarget { get; internal set; }

        public ScreenElement Parent { get; internal set; }

        public int Depth { get; internal set; }

        internal bool IsTappable { get; set; }

        internal string Value { get; set; }

        /// <summary>
        /// Its line on the printed screen.
        /// </summary>
        public string Line
        {
            get
            {
                var line = new StringBuilder();
                line.Append(' ', Depth * 2);
                line.Append(Number.ToString().PadLeft(3)).Append(". ").Append(Kind);
                if (Placeholder.Length > 0)
                {
                    line.Append(" (").Append(Placeholder).Append(')');
                }
                if (!IsEnabled)
                {
                    line.Append(" [disabled]");
                }
                line.Append(": ").Append(Value ?? Text);
                if (Options.Count > 0)
                {
                    line.Append("   options: ").Append(string.Join(" | ", Options));
                }
                return line.ToString();
            }
        }

        public override string ToString()
        {
            return Line.Trim();
        }
    }

    /// <summary>
    /// What the screen shows at one moment: the page, its numbered elements and a dialog waiting for an answer.
    /// </summary>
    public sealed class Screen
    {
        internal Screen(Page page, string header, IReadOnlyList<ScreenElement> elements, PendingDialog dialog)
        {
            Page = page;
            Header = header;
            Elements = elements;
            Dialog = dialog;
            var text = new StringBuilder();
            text.AppendLine(header);
            foreach (var element in elements)
            {
                text.AppendLine(element.Line);
            }
            if (dialog != null)
            {
                text.AppendLine(dialog.Text);
            }
            Text = text.ToString();
        }

        /// <summary>
        /// The page shown (the innermost: a navigation page's current page, a tabbed page's current tab).
        /// </summary>
        public Page Page { get; }

        /// <summary>
        /// The title lines: page title, back arrow, tabs.
        /// </summary>
        public string Header { get; }

        public IReadOnlyList<ScreenElement> Elements { get; }

        /// <summary>
        /// The alert, action sheet or prompt waiting for an answer, if any.
        /// </summary>
        public PendingDialog Dialog { get; }

        /// <summary>
        /// The whole screen as printed.
        /// </summary>
        public string Text { get; }

        public ScreenElement this[int number]
        {
            get
            {
                if (number < 1 || number > Elements.Count)
                {
                    throw new ArgumentException("There is no element " + number + " on the screen.");
                }
                return Elements[number - 1];
            }
        }

        /// <summary>
        /// True when the screen shows the text anywhere (case ignored).
        /// </summary>
        public bool Shows(string text)
        {
            return Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The first element whose text or placeholder is the text (case ignored), else the first that contains it;
        /// null when none does.
        /// </summary>
        public ScreenElement Find(string text, params string[] kinds)
        {
            var candidates = Elements.Where(element => kinds.Length == 0 || kinds.Contains(element.Kind)).ToList();
            return candidates.FirstOrDefault(element => Same(element.Text, text) || Same(element.Placeholder, text))
                ?? candidates.FirstOrDefault(element => Contains(element.Text, text) || Contains(element.Placeholder, text));
        }

        /// <summary>
        /// Every element whose text or placeholder contains the text (case ignored).
        /// </summary>
        public IReadOnlyList<ScreenElement> FindAll(string text)
        {
            return Elements.Where(element => Contains(element.Text, text) || Contains(element.Placeholder, text)).ToList();
        }

        /// <summary>
        /// An input (entry, editor, picker, …) by its placeholder or title, else the first input after a label with that text.
        /// </summary>
        public ScreenElement FindField(string name, params string[] kinds)
        {
            var field = Elements.FirstOrDefault(element => kinds.Contains(element.Kind) && (Same(element.Placeholder, name) || Same(element.Text, name)));
            if (field != null)
            {
                return field;
            }
            var label = Find(name, "label");
            if (label != null)
            {
                field = Elements.Skip(label.Number).FirstOrDefault(element => kinds.Contains(element.Kind));
            }
            return field ?? Elements.FirstOrDefault(element => kinds.Contains(element.Kind) && Contains(element.Placeholder, name));
        }

        public override string ToString()
        {
            return Text;
        }

        private static bool Same(string value, string text)
        {
            return string.Equals(value?.Trim(), text?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static bool Contains(string value, string text)
        {
            return value != null && value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
