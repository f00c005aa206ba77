// Stand-in for the phone: reads the shown page (its navigation-bar title view first) into numbered screen elements, drawing list items through their templates; a web view shows the text of its page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Phone
{
    /// <summary>
    /// Walks the page that is on top and lists what a person sees on it.
    /// </summary>
    internal sealed class ScreenReader
    {
        private const int SummaryLength = 80;

        /// <summary>
        /// A page's text is fetched once per address and kept for the whole run, so later changes
        /// to that page never show. A real web view loads its page again whenever its source is set
        /// or reloaded.
        /// </summary>
        private static readonly Dictionary<string, string> loadedPages = new Dictionary<string, string>();

        /// <summary>
        /// The views drawn for collection view items, kept per view and item (the item object itself, so that two equal
        /// items get a row each) so that what was typed into them stays.
        /// </summary>
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, (DataTemplate Template, View View)>> itemViews =
            new ConditionalWeakTable<ItemsView, Dictionary<object, (DataTemplate, View)>>();

        private List<ScreenElement> elements;
        private HashSet<object> visited;

        /// <summary>
        /// Every page the app holds (main page, navigation stacks, tabs, modal pages), for the platform bookkeeping.
        /// </summary>
        public static IEnumerable<Page> AllPages(Page page)
        {
            if (page == null)
            {
                yield break;
            }
            yield return page;
            IEnumerable<Page> inner = Enumerable.Empty<Page>();
            switch (page)
            {
                case NavigationPage navigationPage:
                    inner = navigationPage.Navigation.NavigationStack;
                    break;
                case FlyoutPage flyoutPage:
                    inner = new[] { flyoutPage.Flyout, flyoutPage.Detail };
                    break;
                case MultiPage<Page> multiPage:
                    inner = multiPage.Children;
                    break;
                case CarouselPage carouselPage:
                    inner = carouselPage.Children;
                    break;
            }
            foreach (var child in inner.ToList())
            {
                foreach (var descendant in AllPages(child))
                {
                    yield return descendant;
                }
            }
        }

        public Screen Read(PendingDialog dialog)
        {
            elements = new List<ScreenElement>();
            visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
            var top = ShownPages.TopPage();
            if (top == null)
            {
                return new Screen(null, "== (no app on the screen) ==", elements, dialog);
            }
            var chain = ShownPages.ShownChain(top);
            var shown = chain[chain.Count - 1];
            var header = new List<string> { "== " + PageName(shown) + " ==" };
            foreach (var navigationPage in chain.OfType<NavigationPage>())
            {
                if (navigationPage.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(navigationPage.CurrentPage))
                {
                    header.Add("   < back");
                }
            }
            foreach (var tabbedPage in chain.OfType<MultiPage<Page>>())
            {
                header.Add("   tabs: " + string.Join("  ", tabbedPage.Children.Select(tab => tab == tabbedPage.CurrentPage ? "[" + PageName(tab) + "]" : PageName(tab))));
            }
            foreach (var flyoutPage in chain.OfType<FlyoutPage>())
            {
                Add(new ScreenElement { Kind = "menu", Text = ShownPages.ShowsFlyout(flyoutPage) ? "close the menu" : "open the menu", Target = flyoutPage, IsTappable = true }, null);
            }
            foreach (var page in chain)
            {
                foreach (var toolbarItem in page.ToolbarItems)
                {
                    Add(new ScreenElement { Kind = "toolbar", Text = toolbarItem.Text ?? IconName(toolbarItem.IconImageSource), Target = toolbarItem, IsEnabled = toolbarItem.IsEnabled, IsTappable = true }, null);
                }
            }
            foreach (var page in chain)
            {
                // A page's own navigation bar view (its title and the buttons drawn in it).
                Walk(NavigationPage.GetTitleView(page), null);
            }
            Walk(shown, null);
            return new Screen(shown, string.Join(Environment.NewLine, header), elements, dialog);
        }

        private static string PageName(Page page)
        {
            return string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title;
        }

        private ScreenElement Add(ScreenElement element, ScreenElement parent)
        {
            element.Number = elements.Count + 1;
            element.Parent = parent;
            element.Depth = parent == null ? 0 : parent.Depth + 1;
            element.Text = element.Text ?? "";
            element.Placeholder = element.Placeholder ?? "";
            element.TapTarget = element.IsTappable ? element : parent?.TapTarget;
            elements.Add(element);
            return element;
        }

        private void Walk(Element element, ScreenElement parent)
        {
            if (element == null || !visited.Add(element))
            {
                return;
            }
            if (element is VisualElement visualElement && !visualElement.IsVisible)
            {
                return;
            }
            var shown = Describe(element);
            if (shown != null && shown.Kind == "view")
            {
                // A control of another library: its inside is listed; the control itself only when it shows nothing else.
                var before = elements.Count;
                foreach (var child in ChildrenOf(element))
                {
                    Walk(child, parent);
                }
                if (elements.Count == before)
                {
                    Add(shown, parent);
                }
                return;
            }
            var firstInside = elements.Count;
            if (shown != null)
            {
                Add(shown, parent);
            }
            var inside = shown ?? parent;
            switch (element)
            {
                case ListView listView:
                    WalkListView(listView, inside);
                    break;
                case ItemsView itemsView:
                    WalkItemsView(itemsView, inside);
                    break;
                case TableView tableView:
                    WalkTableView(tableView, inside);
                    break;
                case SwipeView swipeView:
                    Walk(swipeView.Content, inside);
                    foreach (var swipeItem in new[] { swipeView.LeftItems, swipeView.RightItems, swipeView.TopItems, swipeView.BottomItems }.Where(items => items != null).SelectMany(items => items))
                    {
                        if (swipeItem is SwipeItem item && item.IsVisible)
                        {
                            Add(new ScreenElement { Kind = "swipe", Text = item.Text, Target = item, IsEnabled = item.IsEnabled, IsTappable = true }, inside);
                        }
                        else if (swipeItem is SwipeItemView itemView)
                        {
                            Walk(itemView, inside);
                        }
                    }
                    break;
                default:
                    if (shown == null || shown.Kind == "tap")
                    {
                        foreach (var child in ChildrenOf(element))
                        {
                            Walk(child, inside);
                        }
                    }
                    break;
            }
            if (shown != null && shown.Kind == "tap" && shown.Text.Length == 0)
            {
                shown.Text = Summary(elements.Skip(firstInside + 1));
            }
        }

        /// <summary>
        /// The screen element for a control, or null for a plain container whose inside is walked.
        /// </summary>
        private static ScreenElement Describe(Element element)
        {
            var view = element as View;
            var enabled = !(element is VisualElement visualElement) || visualElement.IsEnabled;
            switch (element)
            {
                case Label label:
                    return new ScreenElement { Kind = "label", Text = LabelText(label), Target = label, IsTappable = HasTap(label) };
                case Button button:
                    return new ScreenElement { Kind = "button", Text = string.IsNullOrEmpty(button.Text) ? IconName(button.ImageSource) : button.Text, Target = button, IsEnabled = enabled, IsTappable = true };
                case ImageButton imageButton:
                    return new ScreenElement { Kind = "image-button", Text = NameOf(imageButton, IconName(imageButton.Source)), Target = imageButton, IsEnabled = enabled, IsTappable = true };
                case Entry entry:
                    return new ScreenElement { Kind = "entry", Text = entry.Text ?? "", Value = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : null, Placeholder = entry.Placeholder, Target = entry, IsEnabled = enabled && !entry.IsReadOnly };
                case Editor editor:
                    return new ScreenElement { Kind = "editor", Text = editor.Text ?? "", Placeholder = editor.Placeholder, Target = editor, IsEnabled = enabled && !editor.IsReadOnly };
                case SearchBar searchBar:
                    return new ScreenElement { Kind = "search", Text = searchBar.Text ?? "", Placeholder = searchBar.Placeholder, Target = searchBar, IsEnabled = enabled };
                case Switch toggle:
                    return new ScreenElement { Kind = "switch", Text = toggle.IsToggled ? "on" : "off", Target = toggle, IsEnabled = enabled, IsTappable = true };
                case CheckBox checkBox:
                    return new ScreenElement { Kind = "check", Text = checkBox.IsChecked ? "[x]" : "[ ]", Target = checkBox, IsEnabled = enabled, IsTappable = true };
                case RadioButton radioButton:
                    return new ScreenElement { Kind = "radio", Text = (radioButton.IsChecked ? "(o) " : "( ) ") + ContentText(radioButton.Content), Target = radioButton, IsEnabled = enabled, IsTappable = true };
                case Picker picker:
                    return new ScreenElement
                    {
                        Kind = "picker",
                        Text = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "",
                        Placeholder = picker.Title,
                        Options = picker.Items.ToList(),
                        Target = picker,
                        IsEnabled = enabled,
                    };
                case DatePicker datePicker:
                    // Always the yyyy-MM-dd form; the picker's Format property is ignored here,
                    // unlike the real control, which shows the date in that format.
                    return new ScreenElement { Kind = "date", Text = datePicker.Date.ToString("yyyy-MM-dd"), Target = datePicker, IsEnabled = enabled };
                case TimePicker timePicker:
                    // Always hours and minutes; the picker's Format property is ignored here, as
                    // it is for the date picker above.
                    return new ScreenElement { Kind = "time", Text = timePicker.Time.ToString(@"hh\:mm"), Target = timePicker, IsEnabled = enabled };
                case Slider slider:
                    return new ScreenElement { Kind = "slider", Text = slider.Value.ToString(), Target = slider, IsEnabled = enabled };
                case Stepper stepper:
                    return new ScreenElement { Kind = "stepper", Text = stepper.Value.ToString(), Target = stepper, IsEnabled = enabled };
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? new ScreenElement { Kind = "busy", Text = "working…", Target = indicator } : null;
                case ProgressBar progressBar:
                    return new ScreenElement { Kind = "progress", Text = Math.Round(progressBar.Progress * 100) + "%", Target = progressBar };
                case WebView webView:
                    return new ScreenElement { Kind = "web", Text = WebText(webView.Source), Target = webView };
                case ListView _:
                case ItemsView _:
                    return new ScreenElement { Kind = "list", Target = element };
                case TableView _:
                    return null;
                case Image image:
                    return HasTap(image) ? new ScreenElement { Kind = "image", Text = NameOf(image, IconName(image.Source)), Target = image, IsTappable = true } : null;
            }
            if (view != null && HasScanMethod(view))
            {
                return new ScreenElement { Kind = "scanner", Text = "a camera scanning codes (scan TEXT)", Target = view };
            }
            if (view != null && HasPostMethod(view))
            {
                return new ScreenElement { Kind = "web", Text = view.GetType().GetProperty("Uri")?.GetValue(view) + " (post TEXT)", Target = view };
            }
            if (view != null && HasTap(view))
            {
                return new ScreenElement { Kind = "tap", Target = view, IsEnabled = enabled, IsTappable = true };
            }
            if (view != null && !IsFormsType(view.GetType()) && !(view is Layout) && !(view is ContentView) && !(view is ScrollView))
            {
                return new ScreenElement { Kind = "view", Target = view, Value = view.GetType().Name };
            }
            return null;
        }

        private void WalkListView(ListView listView, ScreenElement list)
        {
            var controller = (IListViewController)listView;
            Walk(controller.HeaderElement, list);
            var templatedItems = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            var count = 0;
            if (listView.IsGroupingEnabled)
            {
                for (var groupIndex = 0; groupIndex < templatedItems.Count; groupIndex++)
                {
                    var group = templatedItems.GetGroup(groupIndex);
                    var header = Add(new ScreenElement { Kind = "group", Text = CellText(group.HeaderContent) ?? group.Name ?? "", Target = group.HeaderContent }, list);
                    for (var index = 0; index < group.Count; index++)
                    {
                        AddListItem(listView, group[index], group.ListProxy[index], groupIndex, index, header);
                        count++;
                    }
                }
            }
            else
            {
                for (var index = 0; index < templatedItems.Count; index++)
                {
                    AddListItem(listView, templatedItems[index], templatedItems.ListProxy[index], -1, index, list);
                    count++;
                }
            }
            Walk(controller.FooterElement, list);
            if (list != null)
            {
                list.Text = count + (count == 1 ? " item" : " items") + (listView.IsRefreshing ? ", refreshing" : "");
            }
        }

        private void AddListItem(ListView listView, Cell cell, object item, int groupIndex, int index, ScreenElement parent)
        {
            if (cell == null)
            {
                return;
            }
            var shown = Add(new ScreenElement { Kind = "item", Target = cell, Item = item, ItemsView = listView, GroupIndex = groupIndex, ItemIndex = index, IsEnabled = cell.IsEnabled, IsTappable = true }, parent);
            var firstInside = elements.Count;
            WalkCell(cell, shown);
            shown.Text = CellText(cell) ?? Summary(elements.Skip(firstInside));
            if (listView.SelectedItem != null && Equals(listView.SelectedItem, item))
            {
                shown.Value = "(selected) " + shown.Text;
            }
        }

        private void WalkCell(Cell cell, ScreenElement parent)
        {
            switch (cell)
            {
                case ViewCell viewCell:
                    Walk(viewCell.View, parent);
                    break;
                case SwitchCell switchCell:
                    Add(new ScreenElement { Kind = "switch", Text = (switchCell.Text ?? "") + ": " + (switchCell.On ? "on" : "off"), Target = switchCell, IsEnabled = switchCell.IsEnabled, IsTappable = true }, parent);
                    break;
                case EntryCell entryCell:
                    Add(new ScreenElement { Kind = "entry", Text = entryCell.Text ?? "", Placeholder = string.IsNullOrEmpty(entryCell.Placeholder) ? entryCell.Label : entryCell.Placeholder, Target = entryCell, IsEnabled = entryCell.IsEnabled }, parent);
                    break;
            }
            foreach (var menuItem in cell.ContextActions)
            {
                Add(new ScreenElement { Kind = "menu", Text = menuItem.Text, Target = menuItem, IsEnabled = menuItem.IsEnabled, IsTappable = true }, parent);
            }
        }

        private void WalkItemsView(ItemsView itemsView, ScreenElement list)
        {
            if (itemsView is StructuredItemsView structured)
            {
                WalkHeaderOrFooter(structured.Header, structured.HeaderTemplate, itemsView, list);
            }
            var cache = itemViews.GetValue(itemsView, _ => new Dictionary<object, (DataTemplate, View)>(ReferenceEqualityComparer.Instance));
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            var index = 0;
            // Every item in ItemsSource gets a view and a screen element, however long the list. A
            // real collection view only creates views for the rows in sight.
            foreach (var item in itemsView.ItemsSource ?? Array.Empty<object>())
            {
                var view = ItemView(itemsView, item, cache);
                if (item != null)
                {
                    seen.Add(item);
                }
                var shown = Add(new ScreenElement { Kind = "item", Target = view, Item = item, ItemsView = itemsView, ItemIndex = index, IsTappable = true }, list);
                if (itemsView is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None
                    && (Equals(selectable.SelectedItem, item) || selectable.SelectedItems != null && selectable.SelectedItems.Contains(item)))
                {
                    shown.Value = "(selected) ";
                }
                var firstInside = elements.Count;
                if (view != null)
                {
                    Walk(view, shown);
                }
                else
                {
                    shown.Text = item?.ToString() ?? "";
                }
                if (shown.Text.Length == 0)
                {
                    shown.Text = Summary(elements.Skip(firstInside));
                }
                if (shown.Value != null)
                {
                    shown.Value += shown.Text;
                }
                index++;
            }
            foreach (var gone in cache.Keys.Where(key => !seen.Contains(key)).ToList())
            {
                cache.Remove(gone);
            }
            if (index == 0 && itemsView.EmptyView != null)
            {
                WalkHeaderOrFooter(itemsView.EmptyView, itemsView.EmptyViewTemplate, itemsView, list);
            }
            if (itemsView is StructuredItemsView structuredItems)
            {
                WalkHeaderOrFooter(structuredItems.Footer, structuredItems.FooterTemplate, itemsView, list);
            }
            if (list != null)
            {
                list.Text = index + (index == 1 ? " item" : " items");
            }
        }

        private void WalkHeaderOrFooter(object content, DataTemplate template, ItemsView itemsView, ScreenElement list)
        {
            if (content == null)
            {
                return;
            }
            if (content is View view)
            {
                // As a platform's renderer does: a header or footer view is the list's logical
                // child, so it takes the list's binding context.
                if (view.Parent == null)
                {
                    itemsView.AddLogicalChild(view);
                }
                Walk(view, list);
            }
            else if (template != null)
            {
                var templateView = SelectTemplate(template, content, itemsView).CreateContent() as View;
                if (templateView != null)
                {
                    templateView.BindingContext = content;
                    templateView.Parent = itemsView;
                    Walk(templateView, list);
                }
            }
            else
            {
                Add(new ScreenElement { Kind = "label", Text = content.ToString() }, list);
            }
        }

        /// <summary>
        /// The view a collection view draws for an item: its template (or the template its selector picks) with the item as binding context.
        /// </summary>
        private static View ItemView(ItemsView itemsView, object item, Dictionary<object, (DataTemplate Template, View View)> cache)
        {
            if (itemsView.ItemTemplate == null)
            {
                return null;
            }
            var template = SelectTemplate(itemsView.ItemTemplate, item, itemsView);
            // A view is reused only for the same item object with the same template. A real
            // collection view recycles its row views between items instead, so text typed into a
            // row could move to another item there, but not here.
            if (item != null && cache.TryGetValue(item, out var drawn) && drawn.Template == template)
            {
                return drawn.View;
            }
            var content = template.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view == null)
            {
                return null;
            }
            view.BindingContext = item;
            view.Parent = itemsView;
            if (item != null)
            {
                cache[item] = (template, view);
            }
            return view;
        }

        private static DataTemplate SelectTemplate(DataTemplate template, object item, BindableObject container)
        {
            return template is DataTemplateSelector selector ? selector.SelectTemplate(item, container) : template;
        }

        private void WalkTableView(TableView tableView, ScreenElement parent)
        {
            foreach (var section in tableView.Root)
            {
                var sectionElement = parent;
                if (!string.IsNullOrEmpty(section.Title))
                {
                    sectionElement = Add(new ScreenElement { Kind = "group", Text = section.Title, Target = section }, parent);
                }
                foreach (var cell in section)
                {
                    var shown = Add(new ScreenElement { Kind = "cell", Target = cell, IsEnabled = cell.IsEnabled, IsTappable = true }, sectionElement);
                    var firstInside = elements.Count;
                    WalkCell(cell, shown);
                    shown.Text = CellText(cell) ?? Summary(elements.Skip(firstInside));
                }
            }
        }

        private static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return string.IsNullOrEmpty(textCell.Detail) ? textCell.Text ?? "" : textCell.Text + " — " + textCell.Detail;
                case SwitchCell switchCell:
                    return switchCell.Text ?? "";
                case EntryCell entryCell:
                    return entryCell.Label ?? "";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The children of a container: its logical children, and its Content or Children where a stand-in control keeps them.
        /// </summary>
        private static IEnumerable<Element> ChildrenOf(Element element)
        {
            var children = new List<Element>();
            if (element is IElementController controller)
            {
                children.AddRange(controller.LogicalChildren);
            }
            var type = element.GetType();
            if (type.GetProperty("Content", BindingFlags.Public | BindingFlags.Instance)?.GetValue(element) is Element content && !children.Contains(content))
            {
                children.Add(content);
            }
            if (!(element is Layout) && type.GetProperty("Children", BindingFlags.Public | BindingFlags.Instance)?.GetValue(element) is IEnumerable list)
            {
                children.AddRange(list.OfType<Element>().Where(child => !children.Contains(child)));
            }
            return children;
        }

        private static string Summary(IEnumerable<ScreenElement> inside)
        {
            var text = string.Join(" · ", inside.Where(element => element.Kind != "item" && element.Text.Length > 0 && element.Kind != "list").Select(element => element.Text));
            return text.Length > SummaryLength ? text.Substring(0, SummaryLength) + "…" : text;
        }

        /// <summary>
        /// A content as the screen shows it: a string itself, a view by the text of its labels.
        /// </summary>
        private static string ContentText(object content)
        {
            switch (content)
            {
                case Label label:
                    return LabelText(label);
                case Layout<View> layout:
                    return string.Join(" ", layout.Children.Select(ContentText).Where(text => text.Length > 0));
                case ContentView contentView:
                    return ContentText(contentView.Content);
                case View _:
                    return string.Empty;
                default:
                    return content?.ToString() ?? string.Empty;
            }
        }

        private static string LabelText(Label label)
        {
            if (label.FormattedText != null && label.FormattedText.Spans.Count > 0)
            {
                return string.Concat(label.FormattedText.Spans.Select(span => span.Text));
            }
            return label.Text ?? "";
        }

        internal static bool HasTap(View view)
        {
            return view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }

        internal static bool HasScanMethod(object target)
        {
            return target.GetType().FullName.StartsWith("ZXing.", StringComparison.Ordinal)
                && target.GetType().GetMethod("Scan", new[] { typeof(string) }) != null;
        }

        /// <summary>
        /// The app's hybrid web view: a page of its own whose script posts text back (InvokeAction).
        /// </summary>
        internal static bool HasPostMethod(object target)
        {
            return target is View && target.GetType().Name == "HybridWebView"
                && target.GetType().GetMethod("InvokeAction", new[] { typeof(string) }) != null;
        }

        private static bool IsFormsType(Type type)
        {
            return type.Assembly == typeof(View).Assembly;
        }

        private static string NameOf(VisualElement element, string fallback)
        {
            return !string.IsNullOrEmpty(element.AutomationId) ? element.AutomationId : fallback;
        }

        private static string IconName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File ?? "";
                case UriImageSource uri:
                    return uri.Uri?.ToString() ?? "";
                case FontImageSource font:
                    return font.Glyph ?? "";
                default:
                    return source == null ? "" : "(image)";
            }
        }

        /// <summary>
        /// A web view's address and the text of its page (a page on this machine, loaded once per address).
        /// </summary>
        private static string WebText(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource url when !string.IsNullOrEmpty(url.Url):
                    if (!loadedPages.TryGetValue(url.Url, out var text))
                    {
                        text = Xamarin.Essentials.WebPageText.LoadAsync(url.Url).GetAwaiter().GetResult();
                        loadedPages[url.Url] = text;
                    }
                    return url.Url + Environment.NewLine + text;
                case HtmlWebViewSource html:
                    return "(page of html" + (string.IsNullOrEmpty(html.BaseUrl) ? "" : " at " + html.BaseUrl) + ")" + Environment.NewLine + Xamarin.Essentials.WebPageText.FromHtml(html.Html);
                default:
                    return "";
            }
        }
    }
}
