// Stand-in for what Xamarin.Forms' Android renderers do with the pages (attach, appear, lay out, dialogs), plus a screen driver: what a person sees and does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Map = Xamarin.Forms.Maps.Map;

namespace ZalbeRio.Stubs.Headless
{
    /// <summary>What the finger asked for is not on screen (a mistake of the tester, not of the app).</summary>
    public sealed class ScreenException : Exception
    {
        public ScreenException(string message)
            : base(message)
        {
        }
    }

    public sealed class Dialog
    {
        public Dialog(object arguments)
        {
            this.Arguments = arguments;
            this.Text = (arguments as PromptArguments)?.InitialValue;
        }

        /// <summary>AlertArguments, ActionSheetArguments or PromptArguments.</summary>
        public object Arguments { get; }

        /// <summary>What is typed into a prompt.</summary>
        public string Text { get; set; }

        public override string ToString()
        {
            switch (this.Arguments)
            {
                case AlertArguments alert:
                    return "ALERT " + Q(alert.Title) + " " + Q(alert.Message) + " buttons:" + (alert.Accept != null ? " [" + alert.Accept + "]" : string.Empty) + (alert.Cancel != null ? " [" + alert.Cancel + "]" : string.Empty);
                case ActionSheetArguments sheet:
                    return "ACTION SHEET " + Q(sheet.Title) + " buttons: " + string.Join(" ", (sheet.Buttons ?? Enumerable.Empty<string>()).Select(b => "[" + b + "]"))
                        + (sheet.Destruction != null ? " [" + sheet.Destruction + "]" : string.Empty) + (sheet.Cancel != null ? " [" + sheet.Cancel + "]" : string.Empty);
                case PromptArguments prompt:
                    return "PROMPT " + Q(prompt.Title) + " " + Q(prompt.Message) + " text=" + Q(this.Text) + " placeholder=" + Q(prompt.Placeholder) + " buttons: [" + prompt.Accept + "] [" + prompt.Cancel + "]";
                default:
                    return this.Arguments.ToString();
            }
        }

        internal static string Q(string text)
        {
            return text == null ? "null" : "\"" + text + "\"";
        }
    }

    /// <summary>Something on screen a finger can point at: an element, or a list row (with the element inside it).</summary>
    internal sealed class Target
    {
        public Element Element;
        public ListView List;
        public TableView Table;
        public int Group = -1;
        public int Index = -1;
        public Cell Cell;
    }

    public sealed class Screen
    {
        private readonly Application app;
        private readonly List<Page> attached = new List<Page>();
        private readonly HashSet<object> hooked = new HashSet<object>();
        private bool syncing;
        private bool dirty;
        private bool detached;
        private bool paused;
        private VisualElement focused;

        public Screen(Application app)
        {
            this.app = app;
            // Forms sends its dialogs through MessagingCenter with the sender typed as Page, as Android's popup manager receives them.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => this.Dialogs.Add(new Dialog(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => this.Dialogs.Add(new Dialog(args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => this.Dialogs.Add(new Dialog(args)));
            MessagingCenter.Subscribe<Page, bool>(this, Page.BusySetSignalName, (page, busy) => this.Busy = busy);
            app.ModalPushed += this.OnNavigation;
            app.ModalPopped += this.OnNavigation;
            app.PropertyChanged += this.OnAppPropertyChanged;
        }

        /// <summary>The screen of the activity on top, when that is a Forms activity.</summary>
        public static Screen Current => (ActivityManager.Current as FormsAppCompatActivity)?.Screen;

        public List<Dialog> Dialogs { get; } = new List<Dialog>();

        public bool Busy { get; private set; }

        /// <summary>What the last back press did.</summary>
        public string BackResult { get; private set; }

        public Page TopPage
        {
            get
            {
                var modals = this.app.NavigationProxy.ModalStack;
                return modals.Count > 0 ? modals[modals.Count - 1] : this.app.MainPage;
            }
        }

        public void Detach()
        {
            this.detached = true;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            MessagingCenter.Unsubscribe<Page, bool>(this, Page.BusySetSignalName);
            this.app.ModalPushed -= this.OnNavigation;
            this.app.ModalPopped -= this.OnNavigation;
            this.app.PropertyChanged -= this.OnAppPropertyChanged;
        }

        // ---------- what a renderer does: attach, appear, disappear, lay out ----------

        /// <summary>The activity pauses: the pages on screen disappear, as Forms' fragments do by default (SendDisappearingEventOnPause).</summary>
        public void Pause()
        {
            this.paused = true;
            foreach (var page in Enumerable.Reverse(this.attached))
            {
                page.SendDisappearing();
            }

            this.attached.Clear();
        }

        /// <summary>The activity resumes: the pages on screen appear again (SendAppearingEventOnResume).</summary>
        public void Resume()
        {
            this.paused = false;
            this.Sync();
        }

        /// <summary>Brings the pages on screen in line with the app: the ones that joined appear, the ones that left disappear.</summary>
        public void Sync()
        {
            if (this.detached || this.paused)
            {
                return;
            }

            if (this.syncing)
            {
                this.dirty = true;
                return;
            }

            this.syncing = true;
            try
            {
                do
                {
                    this.dirty = false;
                    var now = Expand(this.TopPage, true).ToList();
                    foreach (var gone in this.attached.Except(now).Reverse().ToList())
                    {
                        gone.SendDisappearing();
                    }

                    foreach (var page in now)
                    {
                        this.Hook(page);
                        this.EnablePlatform(page);
                        if (!this.attached.Contains(page))
                        {
                            page.SendAppearing();
                        }
                    }

                    this.attached.Clear();
                    this.attached.AddRange(now);
                    this.DoLayout();
                }
                while (this.dirty);
            }
            finally
            {
                this.syncing = false;
            }
        }

        private void OnNavigation(object sender, EventArgs e)
        {
            this.Sync();
        }

        private void OnAppPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MainPage")
            {
                this.Sync();
            }
        }

        private static IEnumerable<Page> Expand(Page page, bool all)
        {
            if (page == null)
            {
                yield break;
            }

            yield return page;
            IEnumerable<Page> inner;
            switch (page)
            {
                case FlyoutPage flyout:
                    inner = Expand(flyout.Detail, all);
                    if (all || flyout.IsPresented)
                    {
                        inner = Expand(flyout.Flyout, all).Concat(inner);
                    }

                    break;
                case NavigationPage navigation:
                    inner = Expand(navigation.CurrentPage, all);
                    break;
                case TabbedPage tabbed:
                    inner = Expand(tabbed.CurrentPage, all);
                    break;
                default:
                    inner = Enumerable.Empty<Page>();
                    break;
            }

            foreach (var child in inner)
            {
                yield return child;
            }
        }

        private void Hook(Page page)
        {
            if (!this.hooked.Add(page))
            {
                return;
            }

            switch (page)
            {
                case NavigationPage navigation:
                    navigation.Pushed += this.OnNavigation;
                    navigation.Popped += this.OnNavigation;
                    navigation.PoppedToRoot += this.OnNavigation;
                    break;
                case FlyoutPage flyout:
                    flyout.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == "Detail" || e.PropertyName == "Flyout" || e.PropertyName == "IsPresented")
                        {
                            this.Sync();
                        }
                    };
                    break;
                case TabbedPage tabbed:
                    tabbed.CurrentPageChanged += this.OnNavigation;
                    break;
            }
        }

        /// <summary>IsPlatformEnabled lets queued dialogs through; a scroll view's ScrollToAsync finishes at once.</summary>
        private void EnablePlatform(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
            }

            if (element is ScrollView scroll && this.hooked.Add(scroll))
            {
                var controller = (IScrollViewController)scroll;
                controller.ScrollToRequested += (sender, e) =>
                {
                    // The request's choice to animate is ignored. The position jumps straight to
                    // its target and the scroll finishes inside the request, with none of the
                    // intermediate positions an animated Android scroll reports.
                    controller.SetScrolledPosition(e.ScrollX, e.ScrollY);
                    controller.SendScrollFinished();
                };
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (!(child is Page))
                {
                    this.EnablePlatform(child);
                }
            }
        }

        /// <summary>The window: 360x640 dp upright, 640x360 turned.</summary>
        private void DoLayout()
        {
            var top = this.TopPage;
            if (top == null)
            {
                return;
            }

            var rotation = ActivityManager.WindowManager.DefaultDisplay.Rotation;
            bool landscape = rotation == global::Android.Views.SurfaceOrientation.Rotation90 || rotation == global::Android.Views.SurfaceOrientation.Rotation270;
            var window = landscape ? new Rectangle(0, 0, 640, 360) : new Rectangle(0, 0, 360, 640);
            foreach (var flyout in Expand(top, true).OfType<FlyoutPage>())
            {
                var controller = (IFlyoutPageController)flyout;
                controller.FlyoutBounds = new Rectangle(0, 0, window.Width - 60, window.Height);
                controller.DetailBounds = window;
            }

            if (top.Bounds != window)
            {
                top.Layout(window);
            }
            else
            {
                top.ForceLayout();
            }
        }

        // ---------- reading the screen ----------

        public string Render()
        {
            var text = new StringBuilder();
            var modals = this.app.NavigationProxy.ModalStack.Count;
            text.AppendLine("+---- screen" + (modals > 0 ? " (modal " + modals + ")" : string.Empty) + (this.Busy ? " [BUSY]" : string.Empty));
            var chain = Expand(this.TopPage, false).ToList();
            if (chain.Count == 0)
            {
                text.AppendLine("| (no page)");
                return text.Append("+----").ToString();
            }

            var flyout = chain.OfType<FlyoutPage>().FirstOrDefault();
            var navigation = chain.OfType<NavigationPage>().LastOrDefault();
            var leaf = chain.Last();
            if (navigation == null || NavigationPage.GetHasNavigationBar(leaf))
            {
                string bar = navigation != null && navigation.StackDepth > 1 ? "<- " : flyout != null ? "[=] " : string.Empty;
                text.AppendLine("| title bar: " + bar + (leaf.Title ?? string.Empty));
            }

            var toolbar = ToolbarItems(chain).ToList();
            if (toolbar.Count > 0)
            {
                text.AppendLine("| toolbar: " + string.Join(" ", toolbar.Select(t => "[" + t.Text + (t.Order == ToolbarItemOrder.Secondary ? " (overflow)" : string.Empty) + (t.IsEnabled ? string.Empty : " disabled") + "]")));
            }

            if (flyout != null && flyout.IsPresented)
            {
                text.AppendLine("| == menu: " + flyout.Flyout.Title + " ==");
                this.Dump(flyout.Flyout, text, 1);
                text.AppendLine("| == behind the menu: " + (leaf.Title ?? string.Empty) + " ==");
            }
            else
            {
                this.Dump(leaf, text, 1);
            }

            foreach (var dialog in this.Dialogs)
            {
                text.AppendLine("| >>> " + dialog);
            }

            return text.Append("+----").ToString();
        }

        /// <summary>Android shows toolbar items in a navigation page's bar, and only while that bar is shown.</summary>
        private static IEnumerable<ToolbarItem> ToolbarItems(List<Page> chain)
        {
            if (!chain.OfType<NavigationPage>().Any() || !NavigationPage.GetHasNavigationBar(chain.Last()))
            {
                return Enumerable.Empty<ToolbarItem>();
            }

            return chain.SelectMany(p => p.ToolbarItems);
        }

        private void Dump(Element element, StringBuilder text, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            string indent = "| " + new string(' ', depth * 2);
            string line = Describe(element);
            if (line != null)
            {
                text.AppendLine(indent + line);
                depth++;
                indent += "  ";
            }

            switch (element)
            {
                case ListView list:
                    if (list.Header is View header)
                    {
                        this.Dump(header, text, depth);
                    }

                    foreach (var row in Rows(list))
                    {
                        if (row.Index < 0)
                        {
                            text.AppendLine(indent + "group: " + string.Join(" | ", Texts(row.Cell)));
                            continue;
                        }

                        string number = row.Group >= 0 ? row.Group + "." + row.Index : row.Index.ToString(CultureInfo.InvariantCulture);
                        bool selected = list.SelectedItem != null && Equals(list.SelectedItem, row.Cell.BindingContext);
                        text.AppendLine(indent + "row " + number + (selected ? " (selected)" : string.Empty) + ": " + string.Join(" | ", Texts(row.Cell)) + Actions(row.Cell));
                    }

                    if (list.Footer is View footer)
                    {
                        this.Dump(footer, text, depth);
                    }

                    return;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title))
                        {
                            text.AppendLine(indent + "section: " + section.Title);
                        }

                        foreach (var cell in section)
                        {
                            text.AppendLine(indent + "cell: " + string.Join(" | ", Texts(cell)));
                        }
                    }

                    return;
            }

            foreach (var child in Children(element))
            {
                this.Dump(child, text, depth);
            }
        }

        /// <summary>The buttons and tappable views inside a list row, which can be tapped on their own.</summary>
        private static string Actions(Cell cell)
        {
            var inside = Walk(cell).Where(e => e is Button || (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())).Select(e => MainText(e)).Where(t => !string.IsNullOrEmpty(t)).ToList();
            return inside.Count == 0 ? string.Empty : " [buttons: " + string.Join(", ", inside) + "]";
        }

        private static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ViewCell cell:
                    return cell.View == null ? Enumerable.Empty<Element>() : new Element[] { cell.View };
                case ContentPage page:
                    return page.Content == null ? Enumerable.Empty<Element>() : new Element[] { page.Content };
                case Page _:
                case ListView _:
                case TableView _:
                case Map _:
                    return Enumerable.Empty<Element>();
                default:
                    return ((IElementController)element).LogicalChildren;
            }
        }

        /// <summary>The visible elements under an element, in screen order (list rows not included).</summary>
        private static IEnumerable<Element> Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }

            yield return element;
            foreach (var child in Children(element))
            {
                foreach (var inner in Walk(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>The rows of a list through its templates; a grouped list gives a header row (Index -1) per group.</summary>
        private static IEnumerable<Target> Rows(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    yield return new Target { Element = items[i], List = list, Index = i, Cell = items[i] };
                }

                yield break;
            }

            for (int g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                yield return new Target { Element = group.HeaderContent, List = list, Group = g, Cell = group.HeaderContent };
                for (int i = 0; i < group.Count; i++)
                {
                    yield return new Target { Element = group[i], List = list, Group = g, Index = i, Cell = group[i] };
                }
            }
        }

        /// <summary>The texts a cell or view shows.</summary>
        public static IEnumerable<string> Texts(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
            {
                yield break;
            }

            if (element is TextCell textCell)
            {
                if (textCell.Text != null)
                {
                    yield return textCell.Text;
                }

                if (textCell.Detail != null)
                {
                    yield return textCell.Detail;
                }

                yield break;
            }

            string own = element is Label || element is Button || element is Entry || element is Editor ? MainText(element) ?? string.Empty : null;
            if (own != null)
            {
                yield return own;
                yield break;
            }

            foreach (var child in Children(element))
            {
                foreach (var text in Texts(child))
                {
                    yield return text;
                }
            }
        }

        private static string Flags(VisualElement view)
        {
            var flags = new List<string>();
            if (!view.IsEnabled)
            {
                flags.Add("disabled");
            }

            if (view is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                flags.Add("tappable");
            }

            if (view.IsFocused)
            {
                flags.Add("focused");
            }

            if (!string.IsNullOrEmpty(view.AutomationId))
            {
                flags.Add("#" + view.AutomationId);
            }
            else if (!string.IsNullOrEmpty(view.StyleId) && !(view is Label) && !(view is Layout))
            {
                flags.Add(view.StyleId);
            }

            return flags.Count == 0 ? string.Empty : " [" + string.Join(", ", flags) + "]";
        }

        private static string Describe(Element element)
        {
            string Q(string s) => Dialog.Q(s);
            switch (element)
            {
                case Label label:
                    return string.IsNullOrEmpty(MainText(label)) && label.GestureRecognizers.Count == 0 ? null : "Label " + Q(MainText(label)) + Flags(label);
                case Button button:
                    return "Button " + Q(button.Text) + Flags(button);
                case Entry entry:
                    return "Entry text=" + Q(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text) + " placeholder=" + Q(entry.Placeholder) + (entry.IsPassword ? " (password)" : string.Empty) + Flags(entry);
                case Editor editor:
                    return "Editor text=" + Q(editor.Text) + " placeholder=" + Q(editor.Placeholder) + Flags(editor);
                case Picker picker:
                    return "Picker " + Q(picker.Title) + " selected=" + Q(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null) + " items=[" + string.Join(", ", picker.Items) + "]" + Flags(picker);
                case DatePicker date:
                    return "DatePicker " + DateText(date) + Flags(date);
                case TimePicker time:
                    return "TimePicker " + TimeText(time) + Flags(time);
                case Switch toggle:
                    return "Switch " + (toggle.IsToggled ? "on" : "off") + Flags(toggle);
                case CheckBox check:
                    return "CheckBox " + (check.IsChecked ? "[x]" : "[ ]") + Flags(check);
                case Stepper stepper:
                    return "Stepper " + stepper.Value.ToString(CultureInfo.InvariantCulture) + Flags(stepper);
                case ActivityIndicator spinner:
                    return spinner.IsRunning ? "ActivityIndicator (spinning)" : null;
                case Map map:
                    return "Map, pins: " + (map.Pins.Count == 0 ? "none" : string.Join("; ", map.Pins.Select(p => Q(p.Label) + " " + Q(p.Address) + " (" + p.Position.Latitude.ToString("0.######", CultureInfo.InvariantCulture) + ", " + p.Position.Longitude.ToString("0.######", CultureInfo.InvariantCulture) + ")")));
                case ListView list:
                    return "ListView" + Flags(list) + (list.IsRefreshing ? " (refreshing)" : string.Empty);
                case TableView table:
                    return "TableView" + Flags(table);
                case Image image:
                    return image.GestureRecognizers.Count > 0 ? "Image " + Q(MainText(image)) + Flags(image) : image.Source is StreamImageSource ? "Image (picture)" + Flags(image) : null;
                case View view when view.GestureRecognizers.Count > 0:
                    return view.GetType().Name + Flags(view);
                default:
                    return null;
            }
        }

        private static string DateText(DatePicker date)
        {
            return date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format, CultureInfo.CurrentCulture);
        }

        private static string TimeText(TimePicker time)
        {
            return DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "t" : time.Format, CultureInfo.CurrentCulture);
        }

        /// <summary>The text a person reads off an element.</summary>
        private static string MainText(Element element)
        {
            switch (element)
            {
                case ToolbarItem item:
                    return item.Text;
                case Button button:
                    return button.Text;
                case Label label:
                    return label.Text ?? label.FormattedText?.ToString();
                case Entry entry:
                    return string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                case Editor editor:
                    return string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text;
                case Picker picker:
                    return picker.Title;
                case DatePicker date:
                    return DateText(date);
                case TimePicker time:
                    return TimeText(time);
                case Image image:
                    return (image.Source as FileImageSource)?.File;
                default:
                    return null;
            }
        }

        /// <summary>Names a person or a test may use for an element: x:Name, AutomationId, the visible text and the placeholder.</summary>
        private static IEnumerable<string> Names(Element element)
        {
            if (!string.IsNullOrEmpty(element.StyleId))
            {
                yield return element.StyleId;
            }

            if (element is VisualElement visual && !string.IsNullOrEmpty(visual.AutomationId))
            {
                yield return visual.AutomationId;
                yield return "#" + visual.AutomationId;
            }

            var text = MainText(element);
            if (!string.IsNullOrEmpty(text))
            {
                yield return text;
                if (element is Image)
                {
                    yield return System.IO.Path.GetFileNameWithoutExtension(text);
                }
            }

            if (element is Entry entry && !string.IsNullOrEmpty(entry.Placeholder))
            {
                yield return entry.Placeholder;
            }

            if (element is Editor editor && !string.IsNullOrEmpty(editor.Placeholder))
            {
                yield return editor.Placeholder;
            }
        }

        // ---------- finding what the finger points at ----------

        /// <summary>Everything that can be pointed at: toolbar, then the menu when open (else the page), list rows and the views inside them.</summary>
        private List<Target> Targets()
        {
            var chain = Expand(this.TopPage, false).ToList();
            var flyout = chain.OfType<FlyoutPage>().FirstOrDefault();

            // An open menu lies over the toolbar.
            var targets = (flyout != null && flyout.IsPresented ? new List<ToolbarItem>() : ToolbarItems(chain)).Select(t => new Target { Element = t }).ToList();
            if (chain.Count == 0)
            {
                return targets;
            }

            var root = flyout != null && flyout.IsPresented ? flyout.Flyout : chain.Last();
            foreach (var element in Walk(root))
            {
                targets.Add(new Target { Element = element });
                if (element is ListView list)
                {
                    if (list.Header is View header)
                    {
                        targets.AddRange(Walk(header).Select(e => new Target { Element = e }));
                    }

                    foreach (var row in Rows(list))
                    {
                        targets.Add(row);
                        targets.AddRange(Walk(row.Cell).Skip(1).Select(e => new Target { Element = e, List = list, Group = row.Group, Index = row.Index, Cell = row.Cell }));
                    }

                    if (list.Footer is View footer)
                    {
                        targets.AddRange(Walk(footer).Select(e => new Target { Element = e }));
                    }
                }
                else if (element is TableView table)
                {
                    foreach (var cell in table.Root.SelectMany(s => s))
                    {
                        targets.Add(new Target { Element = cell, Cell = cell, Table = table });
                        targets.AddRange(Walk(cell).Skip(1).Select(e => new Target { Element = e, Cell = cell, Table = table }));
                    }
                }
            }

            return targets;
        }

        private static bool IsExact(Target target, string query)
        {
            if (target.Element is Cell)
            {
                return Texts(target.Cell).Any(t => string.Equals(t, query, StringComparison.OrdinalIgnoreCase));
            }

            return Names(target.Element).Any(n => string.Equals(n, query, StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsPartial(Target target, string query)
        {
            var texts = target.Element is Cell ? Texts(target.Cell) : Names(target.Element);
            return texts.Any(t => t.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>Exact names first, then partial ones; among those, what reacts to a tap before plain text, and a view in a row before the whole row (a finger lands on the button).</summary>
        private Target FindTappable(string query)
        {
            var targets = this.Targets();
            foreach (var match in new Func<Target, string, bool>[] { IsExact, IsPartial })
            {
                var hits = targets.Where(t => match(t, query)).ToList();
                var hit = hits.FirstOrDefault(t => Reacts(t) && !(t.Element is Cell)) ?? hits.FirstOrDefault(Reacts) ?? hits.FirstOrDefault();
                if (hit != null)
                {
                    return hit;
                }
            }

            throw new ScreenException("nothing on screen matches '" + query + "'");
        }

        private static bool Reacts(Target target)
        {
            return target.Element is Button || target.Element is ToolbarItem || target.Cell != null || TapGesture(target.Element) != null;
        }

        private static View TapGesture(Element element)
        {
            for (var e = element; e != null && !(e is Page) && !(e is Cell); e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    return view;
                }
            }

            return null;
        }

        /// <summary>A control of type T by name or text; else the one beside a label showing that text; else the n-th one.</summary>
        public T Find<T>(string query)
            where T : View
        {
            var elements = this.Targets().Where(t => t.Element is View).Select(t => t.Element).ToList();
            var controls = elements.OfType<T>().ToList();
            var found = controls.FirstOrDefault(c => Names(c).Any(n => string.Equals(n, query, StringComparison.OrdinalIgnoreCase)))
                ?? controls.FirstOrDefault(c => Names(c).Any(n => n.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0));
            if (found != null)
            {
                return found;
            }

            var label = elements.OfType<Label>().FirstOrDefault(l => string.Equals(MainText(l), query, StringComparison.OrdinalIgnoreCase))
                ?? elements.OfType<Label>().FirstOrDefault(l => MainText(l)?.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0);
            if (label != null)
            {
                int at = elements.IndexOf(label);
                var scope = label.Parent;
                for (int level = 0; level < 3 && scope != null; level++, scope = scope.Parent)
                {
                    var inScope = controls.Where(c => IsInside(c, scope)).ToList();
                    var beside = inScope.FirstOrDefault(c => elements.IndexOf(c) > at) ?? inScope.LastOrDefault();
                    if (beside != null)
                    {
                        return beside;
                    }
                }
            }

            if (int.TryParse(query, out int index) && index >= 0 && index < controls.Count)
            {
                return controls[index];
            }

            throw new ScreenException("no " + typeof(T).Name + " matching '" + query + "' on screen");
        }

        private static bool IsInside(Element element, Element scope)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e == scope)
                {
                    return true;
                }
            }

            return false;
        }

        // ---------- what the finger does ----------

        private void NoDialog()
        {
            if (this.Dialogs.Count > 0)
            {
                throw new ScreenException("a dialog is open: " + this.Dialogs[this.Dialogs.Count - 1]);
            }
        }

        public string Tap(string query)
        {
            this.NoDialog();
            var target = this.FindTappable(query);
            var element = target.Element;
            if (element is VisualElement visual && !IsEnabledOnScreen(visual))
            {
                return "'" + query + "' is disabled (nothing happens)";
            }

            switch (element)
            {
                case ToolbarItem item:
                    if (!item.IsEnabled)
                    {
                        return "toolbar item '" + item.Text + "' is disabled (nothing happens)";
                    }

                    ((IMenuItemController)item).Activate();
                    return "tapped toolbar item '" + item.Text + "'";
                case Button button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return "tapped button '" + button.Text + "'";
            }

            var gesture = TapGesture(element);
            if (gesture != null)
            {
                foreach (var recognizer in gesture.GestureRecognizers.OfType<TapGestureRecognizer>().Where(g => g.NumberOfTapsRequired == 1).ToList())
                {
                    recognizer.SendTapped(gesture);
                }

                return "tapped " + gesture.GetType().Name + " '" + query + "'";
            }

            if (target.List != null)
            {
                if (!target.List.IsEnabled)
                {
                    return "the list is disabled (nothing happens)";
                }

                if (target.Index < 0)
                {
                    return "tapped group header '" + query + "' (nothing happens)";
                }

                if (target.Group >= 0)
                {
                    target.List.NotifyRowTapped(target.Group, target.Index, target.Cell);
                    return "tapped row " + target.Group + "." + target.Index;
                }

                target.List.NotifyRowTapped(target.Index, target.Cell);
                return "tapped row " + target.Index;
            }

            if (target.Table != null)
            {
                ((ITableViewController)target.Table).Model.RowSelected(target.Cell);
                return "tapped cell '" + query + "'";
            }

            if (element is VisualElement focusable && (element is InputView || element is Picker || element is DatePicker || element is TimePicker))
            {
                this.MoveFocus(focusable);
                return "focused " + element.GetType().Name;
            }

            return "tapped '" + query + "' (nothing reacts)";
        }

        private static bool IsEnabledOnScreen(VisualElement element)
        {
            for (Element e = element; e is VisualElement v; e = e.Parent)
            {
                if (!v.IsEnabled)
                {
                    return false;
                }
            }

            return true;
        }

        public string Type(string query, string text)
        {
            if (this.Dialogs.Count > 0 && this.Dialogs[this.Dialogs.Count - 1].Arguments is PromptArguments)
            {
                this.Dialogs[this.Dialogs.Count - 1].Text = text;
                return "typed " + text.Length + " characters into the prompt";
            }

            this.NoDialog();
            var input = this.Find<InputView>(query);
            if (!IsEnabledOnScreen(input) || input.IsReadOnly)
            {
                return "the field is disabled (nothing typed)";
            }

            // The field keeps the focus (and the keyboard) until another field takes it.
            this.MoveFocus(input);
            if (this.Dialogs.Count > 0)
            {
                return "the field took the focus and a dialog opened (nothing typed yet)";
            }

            var controller = (IElementController)input;
            var property = input is Entry ? Entry.TextProperty : Editor.TextProperty;
            int max = input.MaxLength >= 0 ? input.MaxLength : int.MaxValue;
            // The field is emptied first, so the typed text replaces what it held rather than
            // being inserted at the cursor as Android's keyboard does. Characters past MaxLength
            // are dropped, as Android's length filter drops them.
            controller.SetValueFromRenderer(property, string.Empty);
            for (int i = 1; i <= Math.Min(text.Length, max); i++)
            {
                // One change per keystroke, as the keyboard gives them.
                controller.SetValueFromRenderer(property, text.Substring(0, i));
            }

            return "typed " + Dialog.Q(text) + " into " + (input.StyleId ?? input.Placeholder ?? input.GetType().Name);
        }

        public string Pick(string query, string item)
        {
            this.NoDialog();
            var picker = this.Find<Picker>(query);
            if (!IsEnabledOnScreen(picker))
            {
                return "the picker is disabled";
            }

            int index = picker.Items.ToList().FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                index = picker.Items.ToList().FindIndex(i => i != null && i.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            if (index < 0)
            {
                throw new ScreenException("the picker has no item '" + item + "' (items: " + string.Join(", ", picker.Items) + ")");
            }

            this.InDialog(picker, () => ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index));
            return "picked '" + picker.Items[index] + "'";
        }

        public string SetDate(string query, DateTime date)
        {
            this.NoDialog();
            var picker = this.Find<DatePicker>(query);
            if (!IsEnabledOnScreen(picker))
            {
                return "the date field is disabled";
            }

            if (date < picker.MinimumDate || date > picker.MaximumDate)
            {
                return "the calendar does not offer " + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " (" + picker.MinimumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " to " + picker.MaximumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ")";
            }

            this.InDialog(picker, () => ((IElementController)picker).SetValueFromRenderer(DatePicker.DateProperty, date.Date));
            return "date set to " + DateText(picker);
        }

        public string SetTime(string query, TimeSpan time)
        {
            this.NoDialog();
            var picker = this.Find<TimePicker>(query);
            if (!IsEnabledOnScreen(picker))
            {
                return "the time field is disabled";
            }

            this.InDialog(picker, () => ((IElementController)picker).SetValueFromRenderer(TimePicker.TimeProperty, time));
            return "time set to " + TimeText(picker);
        }

        /// <summary>Android's picker dialogs: the field has focus while its dialog is open.</summary>
        private void InDialog(VisualElement field, Action choose)
        {
            this.MoveFocus(field);
            choose();
            this.MoveFocus(null);
        }

        /// <summary>One field has the focus at a time; an editor completes when it loses it, as Android's does.</summary>
        private void MoveFocus(VisualElement element)
        {
            var previous = this.focused;
            if (previous == element)
            {
                return;
            }

            this.focused = element;
            if (previous != null && previous.IsFocused)
            {
                ((IElementController)previous).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                (previous as Editor)?.SendCompleted();
            }

            if (element != null)
            {
                ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            }
        }

        public string Toggle(string query)
        {
            this.NoDialog();
            View control;
            try
            {
                control = this.Find<Switch>(query);
            }
            catch (ScreenException)
            {
                control = this.Find<CheckBox>(query);
            }

            if (!IsEnabledOnScreen(control))
            {
                return "'" + query + "' is disabled";
            }

            if (control is Switch toggle)
            {
                ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                return "switch is now " + (toggle.IsToggled ? "on" : "off");
            }

            var check = (CheckBox)control;
            ((IElementController)check).SetValueFromRenderer(CheckBox.IsCheckedProperty, !check.IsChecked);
            return "check box is now " + (check.IsChecked ? "checked" : "unchecked");
        }

        /// <summary>Swipes a list down from its top: with pull to refresh on, Android's swipe-refresh layout starts the list's refresh.</summary>
        public string Pull(string query)
        {
            this.NoDialog();
            var list = string.IsNullOrEmpty(query) ? this.Find<ListView>("0") : this.Find<ListView>(query);
            if (!list.IsPullToRefreshEnabled || !list.RefreshAllowed || !IsEnabledOnScreen(list))
            {
                return "the list does not refresh (nothing happens)";
            }

            ((IListViewController)list).SendRefreshing();
            return "pulled the list down to refresh";
        }

        public string Menu()
        {
            this.NoDialog();
            var flyout = Expand(this.TopPage, false).OfType<FlyoutPage>().FirstOrDefault() ?? throw new ScreenException("this screen has no menu");
            ((IElementController)flyout).SetValueFromRenderer(FlyoutPage.IsPresentedProperty, !flyout.IsPresented);
            return flyout.IsPresented ? "menu opened" : "menu closed";
        }

        public string Answer(string button)
        {
            if (this.Dialogs.Count == 0)
            {
                throw new ScreenException("no dialog is open");
            }

            var dialog = this.Dialogs[this.Dialogs.Count - 1];
            switch (dialog.Arguments)
            {
                case AlertArguments alert:
                    bool accept = string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase);
                    if (!accept && !string.Equals(button, alert.Cancel, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ScreenException("the alert has no button '" + button + "'");
                    }

                    this.Dialogs.Remove(dialog);
                    alert.SetResult(accept);
                    break;
                case ActionSheetArguments sheet:
                    var choice = (sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Destruction).Append(sheet.Cancel)
                        .FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase)) ?? throw new ScreenException("the action sheet has no button '" + button + "'");
                    this.Dialogs.Remove(dialog);
                    sheet.SetResult(choice);
                    break;
                case PromptArguments prompt:
                    this.Dialogs.Remove(dialog);
                    if (string.Equals(button, prompt.Cancel, StringComparison.OrdinalIgnoreCase))
                    {
                        prompt.SetResult(null);
                    }
                    else
                    {
                        // The accept button takes what was typed; any other answer is typed text, then accept.
                        prompt.SetResult(string.Equals(button, prompt.Accept, StringComparison.OrdinalIgnoreCase) ? dialog.Text ?? string.Empty : button);
                    }

                    break;
            }

            return "answered '" + button + "'";
        }

        /// <summary>Android's back button: closes a dialog, the menu, then pages and modals. False when Forms leaves it to the activity.</summary>
        public bool Back()
        {
            if (this.Dialogs.Count > 0)
            {
                var dialog = this.Dialogs[this.Dialogs.Count - 1];
                this.Dialogs.Remove(dialog);
                switch (dialog.Arguments)
                {
                    case AlertArguments alert:
                        alert.SetResult(false);
                        break;
                    case ActionSheetArguments sheet:
                        sheet.SetResult(null);
                        break;
                    case PromptArguments prompt:
                        prompt.SetResult(null);
                        break;
                }

                this.BackResult = "dialog closed";
                return true;
            }

            var top = this.TopPage;
            int modals = this.app.NavigationProxy.ModalStack.Count;
            if (top != null && top.SendBackButtonPressed())
            {
                this.BackResult = this.app.NavigationProxy.ModalStack.Count < modals ? "modal page closed" : "back went to the previous screen";
                return true;
            }

            if (this.app.NavigationProxy.ModalStack.Count > 0)
            {
                this.app.NavigationProxy.PopModalAsync();
                this.BackResult = "modal page closed";
                return true;
            }

            this.BackResult = "nothing to go back to: the app closes";
            return false;
        }
    }
}
