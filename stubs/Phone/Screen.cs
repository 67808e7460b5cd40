// The stand-in phone (stubs/Phone): the text screen. It prints what the phone shows: an open
// dialog or prompt, else the top popup, else the top page with its toolbar, tabs and visible
// elements, numbered for the commands; then snackbars and what the phone opened.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Acr.UserDialogs;
using CarouselView.FormsPlugin.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvroRa.Phone
{
    /// <summary>One numbered thing on the screen.</summary>
    public sealed class ScreenItem
    {
        /// <summary>The number `tap N` and the other commands address.</summary>
        public int Number { get; internal set; }

        /// <summary>label, link, button, entry, editor, switch, checkbox, picker, date, row, web, toolbar, tab, option, ...</summary>
        public string Kind { get; internal set; }

        /// <summary>What the screen shows for it.</summary>
        public string Text { get; internal set; }

        /// <summary>Its own text (a button's or option's text, a label's text), to find it by.</summary>
        public string Label { get; internal set; }

        /// <summary>The element, when it is one.</summary>
        public Element Element { get; internal set; }

        /// <summary>What it stands for besides: a toolbar or menu item, a tab's page, a row's item, a dialog option.</summary>
        public object Target { get; internal set; }

        internal ItemsView<Cell> List;
        internal ItemsView Items;
        internal int Group = -1;
        internal int Index;
        internal Prompt Prompt;
        internal int LineEnd;
    }

    /// <summary>A dialog, prompt or picker the phone shows over everything until the user answers.</summary>
    public sealed class Prompt
    {
        internal long Order;
        internal int Rank;
        internal Func<bool> IsOpen;
        internal Action Ok;
        internal Action Cancel;
        internal Action<string> Choose;
        internal Action<DateTime> Date;
        internal Action<bool> Touch;
        internal Action<string> Scan;
        internal Action<string> File;

        public string Kind { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public string Detail { get; internal set; }
        public IReadOnlyList<string> Options { get; internal set; } = new string[0];
        public bool Open => IsOpen();
    }

    /// <summary>One look at the screen: its text and numbered items.</summary>
    public sealed class Screen
    {
        static readonly ConditionalWeakTable<Cell, object> Appeared = new ConditionalWeakTable<Cell, object>();
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> RowViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        readonly Phone _phone;
        readonly StringBuilder _out = new StringBuilder();
        readonly Dictionary<Element, ScreenItem> _rowOf = new Dictionary<Element, ScreenItem>();
        readonly Stack<(ScreenItem Row, Element Root, List<string> Parts)> _outerRows = new Stack<(ScreenItem, Element, List<string>)>();
        ScreenItem _row;
        Element _rowRoot;
        List<string> _rowParts;

        Screen(Phone phone) => _phone = phone;

        /// <summary>The numbered items, in screen order.</summary>
        public List<ScreenItem> Items { get; } = new List<ScreenItem>();

        /// <summary>The prompt on top, if one is open.</summary>
        public Prompt Prompt { get; private set; }

        /// <summary>The popup or page shown, when no prompt is.</summary>
        public Page Page { get; private set; }

        /// <summary>True when looking started something (a web view loading, list rows appearing).</summary>
        internal bool Started { get; private set; }

        /// <summary>The screen as text.</summary>
        public string Text => _out.ToString();

        /// <summary>Looks at the screen. <paramref name="final"/>: also takes out what the phone opened, to print it.</summary>
        public static Screen Look(Phone phone, bool final)
        {
            var screen = new Screen(phone);
            screen.Draw(final);
            return screen;
        }

        /// <summary>The row (list or collection item) this element is part of, if any.</summary>
        internal ScreenItem RowOf(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if (_rowOf.TryGetValue(e, out var row)) return row;
            return null;
        }

        void Draw(bool final)
        {
            var loading = UserDialogs.Pending.LastOrDefault(r => r.Kind == DialogRequest.LoadingKind);
            if (loading != null) Line("loading: " + (loading.Title ?? "…"));

            Prompt = _phone.TopPrompt();
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (Prompt != null) DrawPrompt(Prompt);
            else if (popup != null) DrawPage(Page = popup, new Page[] { popup }, "popup");
            else
            {
                var chain = _phone.ShownPages();
                Page = chain.LastOrDefault();
                if (Page == null) Line("(nothing on the screen)");
                else DrawPage(Page, chain, null);
            }

            foreach (var snackbar in VisualElementExtension.Pending) Line("snackbar: " + snackbar.Message);
            if (!final) return;
            while (Browser.Opened.TryDequeue(out var uri)) Line("opened in the browser: " + uri);
            while (Launcher.Opened.TryDequeue(out var uri)) Line("opened: " + uri);
            while (PhoneDialer.Opened.TryDequeue(out var number)) Line("dialer: " + number);
            while (Share.Opened.TryDequeue(out var share)) Line("share: " + share.Title + " " + share.File?.FullPath);
            foreach (var notice in _phone.TakeNotices()) Line(notice);
        }

        void DrawPrompt(Prompt prompt)
        {
            Line("== " + prompt.Kind + (string.IsNullOrEmpty(prompt.Title) ? "" : ": " + prompt.Title));
            if (!string.IsNullOrEmpty(prompt.Message)) Line(prompt.Message);
            if (!string.IsNullOrEmpty(prompt.Detail)) Line(prompt.Detail);
            foreach (var option in prompt.Options)
                Add("option", option, option, null, option).Prompt = prompt;
        }

        void DrawPage(Page page, IList<Page> chain, string what)
        {
            Line("== " + (what == null ? "" : what + " ") + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\""));

            foreach (var item in chain.SelectMany(p => p.ToolbarItems))
                Add("toolbar", item.Text, item.Text, item, item);

            // The navigation bar shows the page's own title view.
            var titleView = NavigationPage.GetTitleView(page);
            if (titleView != null) Walk(titleView);

            foreach (var tabs in chain.OfType<TabbedPage>())
                foreach (var child in tabs.Children)
                    Add("tab", (child == tabs.CurrentPage ? "*" : "") + child.Title, child.Title, tabs, child);

            Walk(page);
        }

        void Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                AttachHidden(element);
                return;
            }

            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (string.IsNullOrWhiteSpace(text)) return;
                    // A link: the label, one of its spans or something around it (below its row) takes taps.
                    var tappable = HasTap(label) || label.FormattedText?.Spans.Any(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) == true || HasTapAround(label);
                    if (_row != null && !tappable) _rowParts.Add(text);
                    else Add(tappable ? "link" : "label", text, text, label);
                    return;
                case Button button:
                    Add("button", "[" + (button.Text ?? ImageName(button.ImageSource)) + "]" + Disabled(button), button.Text, button);
                    return;
                case ImageButton imageButton:
                    Add("button", "[" + (imageButton.AutomationId ?? ImageName(imageButton.Source)) + "]" + Disabled(imageButton), imageButton.AutomationId, imageButton);
                    return;
                case SearchBar search:
                    Add("search", Quote(search.Placeholder) + search.Text, search.Placeholder, search);
                    return;
                case Entry entry:
                    Add("entry", Quote(entry.Placeholder) + (entry.IsPassword ? new string('•', (entry.Text ?? "").Length) : entry.Text) + Disabled(entry), entry.Placeholder, entry);
                    return;
                case Editor editor:
                    Add("editor", Quote(editor.Placeholder) + editor.Text + Disabled(editor), editor.Placeholder, editor);
                    return;
                case Switch toggle:
                    Add("switch", toggle.IsToggled ? "on" : "off", null, toggle);
                    return;
                case CheckBox check:
                    Add("checkbox", check.IsChecked ? "[x]" : "[ ]", null, check);
                    return;
                case RadioButton radio:
                    Add("radio", (radio.IsChecked ? "(•) " : "( ) ") + radio.Content, radio.Content?.ToString(), radio);
                    return;
                case Picker picker:
                    Add("picker", Quote(picker.Title) + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "") + "  (" + string.Join(" | ", picker.Items) + ")", picker.Title, picker);
                    return;
                case DatePicker date:
                    Add("date", date.Date.ToString("yyyy-MM-dd"), null, date);
                    return;
                case TimePicker time:
                    Add("time", time.Time.ToString(@"hh\:mm"), null, time);
                    return;
                case WebView web:
                    DrawWeb(web);
                    return;
                case ListView list:
                    DrawList(list);
                    return;
                case Xamarin.Forms.CarouselView carousel:
                    DrawItems(carousel, carousel.Position);
                    return;
                case ItemsView items:
                    DrawItems(items, -1);
                    return;
                case CarouselViewControl pager:
                    Add("carousel", (pager.Count == 0 ? 0 : pager.Position + 1) + " of " + pager.Count, null, pager);
                    if (pager.CurrentView != null) Walk(pager.CurrentView);
                    return;
                case SignaturePadView pad:
                    Add("signature", pad.IsBlank ? "blank" : pad.Strokes.Count() + " strokes", null, pad);
                    return;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning) Line("     (busy)");
                    return;
                case View view when HasTap(view) && !(view is Layout) || view is Image && !string.IsNullOrEmpty(view.AutomationId):
                    if (!HasText(view))
                    {
                        Add("icon", view.AutomationId ?? ImageName((view as Image)?.Source) ?? view.GetType().Name, view.AutomationId, view);
                        return;
                    }

                    break;
                case Image photo when photo.Source is FileImageSource file && System.IO.Path.IsPathRooted(file.File):
                    // A picture from a file on the phone (a photo, a document), not one of the app's own.
                    Add("image", file.File, null, photo);
                    return;
            }

            if (element is View tapView && tapView is Layout && HasTap(tapView) && !HasText(tapView))
            {
                Add("icon", tapView.AutomationId ?? tapView.GetType().Name, tapView.AutomationId, tapView);
                return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child);
        }

        /// <summary>A hidden web view has its renderer too: it loads its page.</summary>
        void AttachHidden(Element element)
        {
            if (element is WebView web && _phone.Browser.Attach(web, false)) Started = true;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) AttachHidden(child);
        }

        void DrawWeb(WebView web)
        {
            if (_phone.Browser.Attach(web)) Started = true;
            var page = _phone.Browser.PageOf(web);
            var source = web.Source as UrlWebViewSource;
            Add("web", page?.Url ?? source?.Url ?? "(blank)", page?.Url, web);
            foreach (var line in (page?.Text ?? "").Split('\n').Where(l => l.Length > 0))
                Line("       | " + line);
        }

        void DrawList(ListView list)
        {
            DrawHeader(list.Header);
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            Line("     list: " + (list.IsGroupingEnabled ? templated.Count + " groups" : templated.Count + " items"));
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    var header = group.HeaderContent;
                    if (header != null) Line("     group: " + CellText(header));
                    for (var i = 0; i < group.Count; i++) DrawCell(list, group[i], g, i);
                }
            }
            else
            {
                for (var i = 0; i < templated.Count; i++) DrawCell(list, templated[i], -1, i);
            }

            DrawHeader(list.Footer);
        }

        void DrawCell(ListView list, Cell cell, int group, int index)
        {
            // The screen draws every cell of the list, not only those a phone's screen would hold,
            // and raises Appearing for each cell the first time it draws it. Because the table is
            // static and keyed by the cell, that happens once for the cell's life, and
            // Disappearing is never raised. On Android the list raises Appearing as rows come into
            // view and Disappearing as they leave.
            if (!Appeared.TryGetValue(cell, out _))
            {
                Appeared.Add(cell, null);
                cell.SendAppearing();
                Started = true;
            }

            var row = BeginRow(cell, cell);
            row.List = list;
            row.Group = group;
            row.Index = index;
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null:
                    Walk(viewCell.View);
                    break;
                case EntryCell entryCell:
                    _rowParts.Add(entryCell.Label + ": " + entryCell.Text);
                    break;
                case SwitchCell switchCell:
                    _rowParts.Add(switchCell.Text + ": " + (switchCell.On ? "on" : "off"));
                    break;
                default:
                    _rowParts.Add(CellText(cell));
                    break;
            }

            foreach (var action in cell.ContextActions)
                Add("action", "[" + action.Text + "]", action.Text, null, action);
            EndRow(cell.IsEnabled ? "" : " (disabled)");
        }

        void DrawItems(ItemsView items, int only)
        {
            if (items is StructuredItemsView structured) DrawHeader(structured.Header);
            var all = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (all.Count == 0)
            {
                if (items.EmptyView is View emptyView) Walk(emptyView);
                else if (items.EmptyView != null) Add("label", items.EmptyView.ToString(), items.EmptyView.ToString(), items);
            }

            var grouped = items is GroupableItemsView groupable && groupable.IsGrouped;
            for (var i = 0; i < all.Count; i++)
            {
                if (only >= 0 && i != only) continue;
                if (grouped && all[i] is IEnumerable group)
                {
                    // The group's header, rendered from its template as the list shows it.
                    var header = ((GroupableItemsView)items).GroupHeaderTemplate?.CreateContent() as View;
                    if (header != null) header.BindingContext = group;
                    var title = header == null ? group.ToString() : string.Join(" | ", Texts(header));
                    if (title.Length > 0) Line("     group: " + title);
                    var j = 0;
                    foreach (var item in group) DrawItem(items, item, i, j++);
                }
                else DrawItem(items, all[i], -1, i);
            }

            if (items is StructuredItemsView footer) DrawHeader(footer.Footer);
        }

        void DrawItem(ItemsView items, object item, int group, int index)
        {
            // Each item gets one view, made from the template the first time it is drawn and found
            // again by reference to the item. The view is kept for as long as the items view
            // lives, so it and its bindings carry over from one look to the next. A real
            // CollectionView makes views only for the items in view and reuses them for other
            // items as the list scrolls.
            var views = RowViews.GetValue(items, _ => new Dictionary<object, View>(ReferenceEqualityComparer.Instance));
            if (!views.TryGetValue(item, out var view))
            {
                var template = items.ItemTemplate;
                if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, items);
                var content = template?.CreateContent();
                view = (content as View) ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Parent = items;
                views[item] = view;
            }

            var row = BeginRow(view, item);
            row.Items = items;
            row.Group = group;
            row.Index = index;
            Walk(view);
            EndRow(items is SelectableItemsView selectable && Equals(selectable.SelectedItem, item) ? " (selected)" : "");
        }

        void DrawHeader(object header)
        {
            if (header is View view) Walk(view);
            else if (header is string text && text.Length > 0) Add("label", text, text, null);
        }

        ScreenItem BeginRow(Element root, object item)
        {
            var row = Add("row", "", null, root, item);
            _rowOf[root] = row;
            _outerRows.Push((_row, _rowRoot, _rowParts));
            _row = row;
            _rowRoot = root;
            _rowParts = new List<string>();
            return row;
        }

        void EndRow(string suffix)
        {
            _row.Text = "• " + string.Join(" | ", _rowParts) + suffix;
            _out.Insert(_row.LineEnd, _row.Text);
            _row.Label = string.Join(" | ", _rowParts);
            (_row, _rowRoot, _rowParts) = _outerRows.Pop();
        }

        ScreenItem Add(string kind, string text, string label, Element element, object target = null)
        {
            var item = new ScreenItem { Number = Items.Count + 1, Kind = kind, Text = text, Label = label, Element = element, Target = target };
            Items.Add(item);
            var depth = _outerRows.Count + (_row != null && kind != "row" ? 1 : 0);
            _out.Append(item.Number.ToString().PadLeft(3)).Append(". ").Append(new string(' ', 2 * depth))
                .Append(kind).Append(": ").Append(text);
            item.LineEnd = _out.Length;
            _out.Append('\n');
            return item;
        }

        void Line(string text) => _out.Append(text).Append('\n');

        bool HasTapAround(Element element)
        {
            for (var e = element.Parent; e != null && e != _rowRoot && !(e is Page); e = e.Parent)
                if (e is View v && HasTap(v)) return true;
            return false;
        }

        static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static bool HasText(Element element)
        {
            if (element is VisualElement v && !v.IsVisible) return false;
            if (element is Label l) return !string.IsNullOrWhiteSpace(LabelText(l));
            if (element is Button || element is InputView) return true;
            return ((IElementController)element).LogicalChildren.Any(HasText);
        }

        /// <summary>A label's text; a formatted text's tappable spans in brackets.</summary>
        internal static string LabelText(Label label)
        {
            if (label.FormattedText != null && label.FormattedText.Spans.Count > 0)
                return string.Concat(label.FormattedText.Spans.Select(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? "[" + s.Text + "]" : s.Text));
            return label.Text;
        }

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell text: return text.Text + (string.IsNullOrEmpty(text.Detail) ? "" : " | " + text.Detail);
                case ViewCell view when view.View != null:
                    return string.Join(" | ", Texts(view.View));
                default: return cell.BindingContext?.ToString();
            }
        }

        static IEnumerable<string> Texts(Element element)
        {
            if (element is Label label) return new[] { LabelText(label) }.Where(t => !string.IsNullOrWhiteSpace(t));
            return ((IElementController)element).LogicalChildren.SelectMany(Texts);
        }

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case null: return null;
                default: return source.GetType().Name;
            }
        }

        static string Quote(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : "\"" + placeholder + "\": ";

        static string Disabled(VisualElement element) => element.IsEnabled ? "" : " (disabled)";
    }
}
