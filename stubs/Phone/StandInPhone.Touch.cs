// Stand-in for the phone: the touches a person makes (tap, type, pick, toggle, dates, tabs, back, answers, the camera, a web page's post).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Phone
{
    public sealed partial class StandInPhone
    {
        private static readonly string[] textInputKinds = { "entry", "editor", "search" };
        private static readonly string[] toggleKinds = { "switch", "check", "radio" };

        /// <summary>
        /// Taps element N of the last screen read or printed.
        /// </summary>
        public string Tap(int number)
        {
            return Tap(LastScreen[number]);
        }

        /// <summary>
        /// Taps what shows this text on the screen now (something that takes taps first, else the text itself).
        /// </summary>
        public string Tap(string text)
        {
            var screen = ReadScreen();
            var element = screen.Elements.FirstOrDefault(candidate => candidate.IsTappable && Same(candidate.Text, text))
                ?? screen.Find(text)
                ?? throw new ArgumentException("Nothing on the screen shows \"" + text + "\"." + Environment.NewLine + screen.Text);
            return Tap(element);
        }

        /// <summary>
        /// Taps an element: a button's command and click, a gesture's command and tapped event, a list item's
        /// tap and selection, a toolbar item, a switch or check box. A label inside a tappable item taps the item.
        /// </summary>
        public string Tap(ScreenElement element)
        {
            var target = element.TapTarget ?? throw new ArgumentException("Element " + element.Number + " (" + element.Kind + ") takes no taps.");
            if (!target.IsEnabled)
            {
                throw new ArgumentException("Element " + target.Number + " (" + target.Kind + " " + target.Text + ") is disabled.");
            }
            return Act(() => TapOnLoop(target));
        }

        /// <summary>
        /// Types the text into entry, editor or search bar N (replacing what it held), as a person focusing it, typing and moving on.
        /// </summary>
        public string Type(int number, string text)
        {
            return Type(Expect(LastScreen[number], textInputKinds), text);
        }

        /// <summary>
        /// Types into the entry or editor with this placeholder, or the first one after a label with this text.
        /// </summary>
        public string Type(string field, string text)
        {
            return Type(FindField(field, textInputKinds), text);
        }

        public string Type(ScreenElement element, string text)
        {
            Expect(element, textInputKinds);
            return Act(() =>
            {
                switch (element.Target)
                {
                    case InputView input:
                        if (input.MaxLength >= 0 && text.Length > input.MaxLength)
                        {
                            text = text.Substring(0, input.MaxLength);
                        }
                        SetFocus(input, true);
                        input.Text = text;
                        SetFocus(input, false);
                        break;
                    case EntryCell entryCell:
                        entryCell.Text = text;
                        break;
                }
                return "typed into " + element.Kind + " " + element.Number;
            });
        }

        /// <summary>
        /// Presses the keyboard's return key in entry, editor or search bar N (Completed, ReturnCommand, search).
        /// </summary>
        public string Enter(int number)
        {
            return Enter(Expect(LastScreen[number], textInputKinds));
        }

        public string Enter(string field)
        {
            return Enter(FindField(field, textInputKinds));
        }

        public string Enter(ScreenElement element)
        {
            Expect(element, textInputKinds);
            return Act(() =>
            {
                switch (element.Target)
                {
                    case Entry entry:
                        ((IEntryController)entry).SendCompleted();
                        break;
                    case Editor editor:
                        ((IEditorController)editor).SendCompleted();
                        break;
                    case SearchBar searchBar:
                        ((ISearchBarController)searchBar).OnSearchButtonPressed();
                        break;
                    case EntryCell entryCell:
                        ((IEntryCellController)entryCell).SendCompleted();
                        break;
                }
                return "pressed return in " + element.Kind + " " + element.Number;
            });
        }

        /// <summary>
        /// Picks the option (its text, case ignored, else the first that starts with it, else its number from 1) in picker N.
        /// </summary>
        public string Pick(int number, string option)
        {
            return Pick(Expect(LastScreen[number], "picker"), option);
        }

        /// <summary>
        /// Picks in the picker with this title, or the first one after a label with this text.
        /// </summary>
        public string Pick(string field, string option)
        {
            return Pick(FindField(field, "picker"), option);
        }

        public string Pick(ScreenElement element, string option)
        {
            Expect(element, "picker");
            var options = element.Options.ToList();
            var index = options.FindIndex(candidate => Same(candidate, option));
            if (index < 0)
            {
                index = options.FindIndex(candidate => candidate != null && candidate.StartsWith(option.Trim(), StringComparison.OrdinalIgnoreCase));
            }
            if (index < 0 && int.TryParse(option, out var number) && number >= 1 && number <= options.Count)
            {
                index = number - 1;
            }
            if (index < 0)
            {
                throw new ArgumentException("Picker " + element.Number + " has no option \"" + option + "\"; it offers " + string.Join(" | ", options) + ".");
            }
            return Act(() =>
            {
                var picker = (Picker)element.Target;
                SetFocus(picker, true);
                picker.SelectedIndex = index;
                SetFocus(picker, false);
                return "picked " + options[index];
            });
        }

        /// <summary>
        /// Turns switch or check box N over (a radio button is chosen).
        /// </summary>
        public string Toggle(int number)
        {
            return Toggle(Expect(LastScreen[number], toggleKinds));
        }

        public string Toggle(string text)
        {
            var screen = ReadScreen();
            var element = screen.Find(text, toggleKinds) ?? FindField(text, toggleKinds);
            return Toggle(element);
        }

        public string Toggle(ScreenElement element)
        {
            Expect(element, toggleKinds);
            return Act(() => TapOnLoop(element));
        }

        /// <summary>
        /// Sets date picker N to the date.
        /// </summary>
        public string SetDate(int number, DateTime date)
        {
            return SetDate(Expect(LastScreen[number], "date"), date);
        }

        /// <summary>
        /// Sets the date picker after a label with this text.
        /// </summary>
        public string SetDate(string field, DateTime date)
        {
            return SetDate(FindField(field, "date"), date);
        }

        public string SetDate(ScreenElement element, DateTime date)
        {
            Expect(element, "date");
            return Act(() =>
            {
                var picker = (DatePicker)element.Target;
                if (date.Date < picker.MinimumDate || date.Date > picker.MaximumDate)
                {
                    throw new ArgumentException("The date picker takes dates from " + picker.MinimumDate.ToString("yyyy-MM-dd") + " to " + picker.MaximumDate.ToString("yyyy-MM-dd") + ".");
                }
                SetFocus(picker, true);
                picker.Date = date.Date;
                SetFocus(picker, false);
                return "date set to " + date.ToString("yyyy-MM-dd");
            });
        }

        /// <summary>
        /// Sets time picker N to the time of day.
        /// </summary>
        public string SetTime(int number, TimeSpan time)
        {
            return SetTime(Expect(LastScreen[number], "time"), time);
        }

        public string SetTime(string field, TimeSpan time)
        {
            return SetTime(FindField(field, "time"), time);
        }

        public string SetTime(ScreenElement element, TimeSpan time)
        {
            Expect(element, "time");
            return Act(() =>
            {
                var picker = (TimePicker)element.Target;
                SetFocus(picker, true);
                picker.Time = time;
                SetFocus(picker, false);
                return "time set to " + time.ToString(@"hh\:mm");
            });
        }

        /// <summary>
        /// Opens the tab with this title (case ignored, else the first that starts with it, else its number from 1).
        /// </summary>
        public string Tab(string name)
        {
            return Act(() =>
            {
                var top = ShownPages.TopPage();
                var tabbedPage = ShownPages.ShownChain(top).OfType<MultiPage<Page>>().LastOrDefault()
                    ?? throw new ArgumentException("The screen has no tabs.");
                var tabs = tabbedPage.Children.ToList();
                var tab = tabs.FirstOrDefault(candidate => Same(candidate.Title, name))
                    ?? tabs.FirstOrDefault(candidate => candidate.Title != null && candidate.Title.StartsWith(name.Trim(), StringComparison.OrdinalIgnoreCase));
                if (tab == null && int.TryParse(name, out var number) && number >= 1 && number <= tabs.Count)
                {
                    tab = tabs[number - 1];
                }
                if (tab == null)
                {
                    throw new ArgumentException("There is no tab \"" + name + "\"; the tabs are " + string.Join(", ", tabs.Select(candidate => candidate.Title)) + ".");
                }
                tabbedPage.CurrentPage = tab;
                return "tab " + tab.Title;
            });
        }

        /// <summary>
        /// The hardware back button: the page on top may handle it (OnBackButtonPressed); else the top modal page (or popup)
        /// closes, else the navigation page goes back a page.
        /// </summary>
        public string Back()
        {
            return Act(() =>
            {
                var top = ShownPages.TopPage();
                if (top == null)
                {
                    return "nothing on the screen";
                }
                if (top.SendBackButtonPressed())
                {
                    return "back";
                }
                var modalStack = Application.Current.MainPage.Navigation.ModalStack;
                if (modalStack.Count > 0)
                {
                    Application.Current.MainPage.Navigation.PopModalAsync();
                    return "back: the modal page closed";
                }
                return "back: nothing to go back to (a phone would leave the app)";
            });
        }

        /// <summary>
        /// Answers the alert, action sheet or prompt waiting on the screen: a button's text or number, or a prompt's text.
        /// </summary>
        public string Answer(string text)
        {
            var dialog = Dialog ?? throw new InvalidOperationException("No alert, action sheet or prompt is waiting for an answer.");
            return Act(() =>
            {
                dialog.Answer(text);
                lock (dialogGate)
                {
                    dialogs.Remove(dialog);
                }
                return "answered " + text;
            });
        }

        /// <summary>
        /// Holds a barcode with this text to the camera: the scanner view (or scanner page) on the screen reads it.
        /// </summary>
        public string Scan(string text)
        {
            return Act(() =>
            {
                var top = ShownPages.TopPage();
                var scanner = ShownPages.ShownChain(top).Cast<object>().FirstOrDefault(ScreenReader.HasScanMethod)
                    ?? ReadScreenOnLoop().Elements.Select(element => element.Target).FirstOrDefault(target => target != null && ScreenReader.HasScanMethod(target))
                    ?? throw new InvalidOperationException("No camera scanner is on the screen.");
                var read = scanner.GetType().GetMethod("Scan", new[] { typeof(string) }).Invoke(scanner, new object[] { text });
                if (read is bool wasRead && !wasRead)
                {
                    throw new InvalidOperationException("The scanner is not scanning.");
                }
                return "scanned " + text;
            });
        }

        /// <summary>
        /// The app's own web page on the screen (there is no browser engine to run its script) posts this text
        /// back to the app, as its script would: the hybrid web view's InvokeAction(text).
        /// </summary>
        public string Post(string text)
        {
            return Act(() =>
            {
                var page = ReadScreenOnLoop().Elements.Select(element => element.Target).FirstOrDefault(target => target != null && ScreenReader.HasPostMethod(target))
                    ?? throw new InvalidOperationException("No web page of the app is on the screen.");
                page.GetType().GetMethod("InvokeAction", new[] { typeof(string) }).Invoke(page, new object[] { text });
                return "posted " + text;
            });
        }

        /// <summary>
        /// The phone goes to sleep (the start program's <see cref="SleepHandler"/>).
        /// </summary>
        public string Sleep()
        {
            return Act(() =>
            {
                (SleepHandler ?? throw new InvalidOperationException("The start program set no sleep handler."))();
                return "the phone sleeps";
            });
        }

        /// <summary>
        /// The phone wakes up (the start program's <see cref="ResumeHandler"/>).
        /// </summary>
        public string Resume()
        {
            return Act(() =>
            {
                (ResumeHandler ?? throw new InvalidOperationException("The start program set no resume handler."))();
                return "the phone is awake";
            });
        }

        /// <summary>
        /// Opens an app link (the start program's <see cref="LinkHandler"/>).
        /// </summary>
        public string Link(string address)
        {
            return Act(() =>
            {
                (LinkHandler ?? throw new InvalidOperationException("The start program set no app link handler."))(address);
                return "opened " + address;
            });
        }

        private Screen ReadScreenOnLoop()
        {
            return screenReader.Read(Dialog);
        }

        /// <summary>
        /// Runs a touch on the UI loop and waits until the loop is idle; an exception of the app's code stays on the loop (as a crash).
        /// </summary>
        private string Act(Func<string> touch)
        {
            var result = Loop.Invoke(touch);
            WaitForIdle();
            return result;
        }

        private string TapOnLoop(ScreenElement target)
        {
            switch (target.Target)
            {
                case Button _:
                case ImageButton _:
                    var button = (IButtonController)target.Target;
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    break;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    break;
                case RadioButton radioButton:
                    radioButton.IsChecked = true;
                    break;
                case SwitchCell switchCell:
                    switchCell.On = !switchCell.On;
                    break;
                case SwipeItem swipeItem:
                    swipeItem.OnInvoked();
                    break;
                case MenuItem menuItem:
                    ((IMenuItemController)menuItem).Activate();
                    break;
                case FlyoutPage flyoutPage:
                    ShownPages.ToggleFlyout(flyoutPage);
                    break;
                case Cell cell when target.ItemsView is ListView listView:
                    var list = (IListViewController)listView;
                    if (target.GroupIndex >= 0)
                    {
                        list.NotifyRowTapped(target.GroupIndex, target.ItemIndex, cell);
                    }
                    else
                    {
                        list.NotifyRowTapped(target.ItemIndex, cell);
                    }
                    break;
                case Cell cell:
                    cellTapped.Invoke(cell, null);
                    break;
                case View view when target.ItemsView is SelectableItemsView selectable:
                    TapGestures(view);
                    SelectItem(selectable, target.Item);
                    break;
                case View view when target.ItemsView != null:
                    TapGestures(view);
                    break;
                case View view:
                    TapGestures(view);
                    break;
                default:
                    throw new ArgumentException("Element " + target.Number + " takes no taps.");
            }
            switch (target.Target)
            {
                case Switch toggle:
                    return target.Kind + " " + target.Number + " is " + (toggle.IsToggled ? "on" : "off");
                case CheckBox checkBox:
                    return target.Kind + " " + target.Number + " is " + (checkBox.IsChecked ? "checked" : "not checked");
                case SwitchCell switchCell:
                    return target.Kind + " " + target.Number + " is " + (switchCell.On ? "on" : "off");
                default:
                    return "tapped " + target.Kind + " " + target.Number + (target.Text.Length > 0 ? " (" + target.Text + ")" : "");
            }
        }

        private static void TapGestures(View view)
        {
            foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                gesture.SendTapped(view);
            }
        }

        private static void SelectItem(SelectableItemsView view, object item)
        {
            switch (view.SelectionMode)
            {
                case SelectionMode.Single:
                    view.SelectedItem = item;
                    break;
                case SelectionMode.Multiple:
                    if (view.SelectedItems.Contains(item))
                    {
                        view.SelectedItems.Remove(item);
                    }
                    else
                    {
                        view.SelectedItems.Add(item);
                    }
                    break;
            }
        }

        /// <summary>
        /// Gives or takes the focus as the platform does (Focused and Unfocused are raised).
        /// </summary>
        private static void SetFocus(VisualElement element, bool focused)
        {
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
        }

        private ScreenElement FindField(string name, params string[] kinds)
        {
            var screen = ReadScreen();
            return screen.FindField(name, kinds)
                ?? throw new ArgumentException("The screen has no " + string.Join(" or ", kinds) + " called \"" + name + "\"." + Environment.NewLine + screen.Text);
        }

        private static ScreenElement Expect(ScreenElement element, params string[] kinds)
        {
            if (!kinds.Contains(element.Kind))
            {
                throw new ArgumentException("Element " + element.Number + " is a " + element.Kind + ", not a " + string.Join(" or ", kinds) + ".");
            }
            if (!element.IsEnabled)
            {
                throw new ArgumentException("Element " + element.Number + " (" + element.Kind + ") is disabled.");
            }
            return element;
        }

        private static bool Same(string value, string text)
        {
            return string.Equals(value?.Trim(), text?.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
