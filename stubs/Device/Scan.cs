// Stand-in for the phone's screen: the shown pages as text, one line an element (visible ones only),
// and what on it can be tapped, typed into, selected or swiped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ActivityThread = Android.App.ActivityThread;
using FFImageLoading.Forms;
using GoogleVisionBarCodeScanner;
using Lottie.Forms;
using CardsView = PanCardView.CardsView;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace PhoneDevice
{
    sealed class Scan
    {
        static readonly ConditionalWeakTable<Element, Dictionary<object, View>> itemViews = new();
        public readonly List<string> Lines = new();
        public readonly List<(string Key, Element Element, Span Span)> Targets = new();
        public readonly List<(string Key, InputView Input)> Inputs = new();
        public readonly List<Element> All = new(), Lists = new();
        public readonly List<(string Key, object Native)> Natives = new();
        readonly List<(List<string> Lines, int At, SKCanvasView Canvas)> canvases = new();
        string lastLabel;

        public static string Render()
        {
            var s = Take();
            return string.Concat(s.Lines.Select(l => l + "\n"));
        }

        public static Scan Take()
        {
            var s = new Scan();
            if (ActivityThread.Current == null) s.Lines.Add("home screen: the app is not running");
            else s.Screen();
            return s;
        }

        void Screen()
        {
            PhoneDisplay.Refresh();
            var app = Application.Current;
            var chain = new List<Page>();
            FlyoutPage flyout = null;
            void Add(Page p)
            {
                if (p == null) return;
                chain.Add(p);
                if (p is NavigationPage n) Add(n.CurrentPage);
                else if (p is FlyoutPage f) Add((flyout = f).IsPresented ? f.Flyout : f.Detail);
            }
            Add(app?.MainPage);
            foreach (var modal in app?.MainPage?.Navigation.ModalStack ?? Array.Empty<Page>()) Add(modal);
            if (chain.Count == 0)
            {
                Lines.Add($"blank screen ({ActivityThread.Current.GetType().Name})");
                return;
            }
            var page = chain[^1];
            Lines.Add("page: " + string.Join(" > ", chain.Select(p => p.GetType().Name)) + (flyout?.IsPresented == true ? " (menu open)" : ""));
            var nav = chain.OfType<NavigationPage>().LastOrDefault();
            if (nav != null && NavigationPage.GetHasNavigationBar(page))
                Lines.Add($"title: {Esc(page.Title)}" + (flyout != null && nav.StackDepth == 1 ? " (menu)" : "") + (nav.StackDepth > 1 ? " (back)" : ""));
            var tools = chain.SelectMany(p => p.ToolbarItems).ToList();
            if (tools.Count > 0) Lines.Add("toolbar: " + string.Join(" | ", tools.Select(t => Esc(t.Text))));
            foreach (var t in tools) Targets.Add((t.Text, t, null));
            Visit(page, "", Lines);
            foreach (var (lines, at, canvas) in canvases) lines[at] = lines[at].Replace("canvas", Canvas(canvas));
            var dialog = PhoneDisplay.Dialogs.LastOrDefault();
            if (dialog != null) Dialog(dialog);
        }

        void Dialog(object dialog)
        {
            var (title, message) = dialog switch
            {
                AlertArguments a => (a.Title, a.Message),
                PromptArguments p => (p.Title, p.Message),
                ActionSheetArguments s => (s.Title, null),
                _ => (null, null),
            };
            Lines.Add($"dialog: {title}");
            foreach (var line in (message ?? "").Split('\n').Where(l => l.Trim().Length > 0)) Lines.Add("  " + line.TrimEnd());
            if (dialog is PromptArguments prompt) Lines.Add($"  input: \"{prompt.InitialValue}\" placeholder \"{prompt.Placeholder}\"");
            Lines.Add("  buttons: " + string.Join(" ", Buttons(dialog).Select(b => $"[{b}]")));
        }

        public static string[] Buttons(object dialog) => (dialog switch
        {
            AlertArguments a => new[] { a.Accept, a.Cancel },
            PromptArguments p => new[] { p.Accept, p.Cancel },
            ActionSheetArguments s => s.Buttons.Append(s.Destruction).Append(s.Cancel),
            _ => new string[0],
        }).Where(b => b != null).ToArray();

        void Visit(Element e, string indent, List<string> lines)
        {
            // Only IsVisible is checked: elements scrolled out of view, clipped or covered are
            // listed as though on screen, and every row of a list is listed, whereas a real screen
            // shows only what fits.
            if (e == null || e is VisualElement { IsVisible: false }) return;
            All.Add(e);
            string line = null;
            var key = e.StyleId ?? e.AutomationId;
            if (key != null) Targets.Add((key, e, null));
            switch (e)
            {
                case Label l:
                    var spans = l.FormattedText?.Spans;
                    var text = spans == null ? Esc(l.Text) : string.Concat(spans.Select(s => s.GestureRecognizers.Count > 0 ? $"[{Esc(s.Text)}]" : Esc(s.Text)));
                    if (string.IsNullOrEmpty(text)) break;
                    line = "label: " + text;
                    Targets.Add((spans == null ? l.Text : string.Concat(spans.Select(s => s.Text)), l, null));
                    foreach (var s in spans?.Where(s => s.GestureRecognizers.Count > 0) ?? Enumerable.Empty<Span>()) Targets.Add((s.Text, l, s));
                    lastLabel = spans == null ? l.Text : null;
                    break;
                case Button b:
                    line = "button: " + Esc(b.Text) + (b.IsEnabled ? "" : " (disabled)");
                    Targets.Add((b.Text, b, null));
                    break;
                case InputView input:
                    var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;
                    var value = input is Entry { IsPassword: true } ? new string('•', input.Text?.Length ?? 0) : input.Text;
                    line = (input is SearchBar ? "search" : input is Editor ? "editor" : "entry") + (key == null ? "" : " " + key) + $": \"{value}\""
                        + (string.IsNullOrEmpty(value) && placeholder != null ? $" placeholder \"{placeholder}\"" : "") + (input.IsFocused ? " (focused)" : "");
                    foreach (var k in new[] { key, e.AutomationId, placeholder, lastLabel }.Where(k => !string.IsNullOrEmpty(k))) Inputs.Add((k, input));
                    break;
                case Image i: line = "image: " + Source(i.Source); Targets.Add((Source(i.Source), e, null)); break;
                case CachedImage c: line = "image: " + Source(c.Source); Targets.Add((Source(c.Source), e, null)); break;
                case AnimationView a: line = "animation: " + a.Animation; break;
                case WebView w: line = "web: " + ((w.Source as UrlWebViewSource)?.Url ?? (w.Source == null ? "" : "html")); break;
                case MediaElement m: line = $"media: {m.Source} ({m.CurrentState}) {(int)m.Position.TotalMinutes}:{m.Position.Seconds:00} volume {m.Volume * 100:0}%"; break;
                case CameraView: line = "camera: scanning"; break;
                case ActivityIndicator { IsRunning: true }: line = "busy"; break;
                case BoxView box when (box.Color.IsDefault ? box.BackgroundColor : box.Color) is var c && !c.IsDefault && c.A > 0: line = "box: " + c.ToHex(); break;
                case SKCanvasView canvas: line = "canvas"; canvases.Add((lines, lines.Count, canvas)); break;
                case ListView lv:
                    lines.Add(indent + "list" + (key == null ? "" : " " + key) + ":");
                    Lists.Add(lv);
                    Visit(((IListViewController)lv).HeaderElement, indent + "  ", lines);
                    foreach (var cell in ((ITemplatedItemsView<Cell>)lv).TemplatedItems is var t ? Enumerable.Range(0, t.Count).Select(i => t[i]) : null)
                        Item(cell is ViewCell vc ? vc.View : cell, lv.SelectedItem != null && cell.BindingContext == lv.SelectedItem, indent, lines);
                    return;
                case ItemsView iv:
                    var items = iv.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    Lists.Add(iv);
                    if (iv is CarouselView cv)
                    {
                        lines.Add($"{indent}carousel{(key == null ? "" : " " + key)} ({cv.Position + 1}/{items.Count}):");
                        // Only the item at Position is listed; neighbouring items that a real
                        // carousel may show at its edges are left out.
                        if (cv.Position >= 0 && cv.Position < items.Count) Visit(ItemView(iv, iv.ItemTemplate, items[cv.Position]), indent + "  ", lines);
                        return;
                    }
                    lines.Add(indent + "list" + (key == null ? "" : " " + key) + ":");
                    if (items.Count == 0 && iv.EmptyView is View empty) Visit(empty, indent + "  ", lines);
                    else if (items.Count == 0 && iv.EmptyView is string none) lines.Add($"{indent}  label: {none}");
                    foreach (var item in items) Item(ItemView(iv, iv.ItemTemplate, item), item == (iv as SelectableItemsView)?.SelectedItem, indent, lines);
                    return;
                case CardsView cards:
                    var cardItems = cards.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    Lists.Add(cards);
                    lines.Add($"{indent}carousel{(key == null ? "" : " " + key)} ({cards.SelectedIndex + 1}/{cardItems.Count}):");
                    if (cards.SelectedIndex >= 0 && cards.SelectedIndex < cardItems.Count)
                        Visit(ItemView(cards, cards.ItemTemplate, cardItems[cards.SelectedIndex]), indent + "  ", lines);
                    return;
            }
            object control = null;
            if (line == null && e is VisualElement ve && PhoneDisplay.Renderer(ve) is { } renderer)
            {
                control = renderer.GetType().GetProperty("Control")?.GetValue(renderer);
                line = $"view {e.GetType().Name}: {renderer.GetType().Name} {control?.GetType().Name}".TrimEnd();
                (control as Android.Views.View)?.Layout(0, 0, (int)ve.Width, (int)ve.Height);
                Natives.Add((key ?? e.GetType().Name, control));
            }
            if (line != null)
            {
                var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Select(r => r.NumberOfTapsRequired).DefaultIfEmpty(0).Min();
                lines.Add(indent + line + (taps == 1 ? " (tap)" : taps == 2 ? " (double tap)" : ""));
            }
            foreach (var node in (control as Urho.Droid.UrhoSurfacePlaceholder)?.Shown ?? Enumerable.Empty<Urho.Node>())
                lines.Add($"{indent}  scene: {node.Name} at ({node.Position}) scale {node.Scale.X:0.###}");
            foreach (var child in ((IElementController)e).LogicalChildren.ToList()) Visit(child, indent, lines);
        }

        // A list item on one line, its parts joined by " | ".
        void Item(Element view, bool selected, string indent, List<string> lines)
        {
            var parts = new List<string>();
            if (view is TextCell tc)
            {
                parts.AddRange(new[] { tc.Text, tc.Detail }.Where(t => !string.IsNullOrEmpty(t)));
                Targets.Add((tc.Text, tc, null));
            }
            else Visit(view, "", parts);
            lines.Add($"{indent}  - " + string.Join(" | ", parts.Select(p => p.StartsWith("label: ") ? p.Substring(7) : p)) + (selected ? " (selected)" : ""));
        }

        // The item's view made from the template with the item as binding context, kept while the item stays.
        static View ItemView(Element owner, DataTemplate template, object item)
        {
            // Each item keeps one view of its own for as long as its list lives, whereas an
            // Android CollectionView recycles item views as it scrolls; items equal by Equals
            // share one view.
            var views = itemViews.GetOrCreateValue(owner);
            if (!views.TryGetValue(item, out var view))
            {
                if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, owner);
                try
                {
                    view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    view.Parent = owner;
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[error] {e}");
                    view = new Label { Text = "(item not shown)" };
                }
                views[item] = view;
            }
            return view;
        }

        public static (Element Owner, object Item) ItemOf(Element view) =>
            view is View v && v.Parent != null && itemViews.TryGetValue(v.Parent, out var views) && views.TryGetValue(v.BindingContext ?? "", out var shown) && shown == v
                ? (v.Parent, v.BindingContext) : (null, null);

        static string Source(ImageSource source) => source switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            FontImageSource f => Esc(f.Glyph),
            null => "",
            _ => source.GetType().Name.Replace("ImageSource", "").ToLowerInvariant(),
        };

        // Icon-font glyphs (private use characters) as \uXXXX; one line per element.
        public static string Esc(string text) => text == null ? null : string.Concat(text.Select(c =>
            c >= '\ue000' && c <= '\uf8ff' ? $"\\u{(int)c:x4}" : c == '\n' ? " / " : c == '\r' ? "" : c.ToString()));

        // Draws the canvas as the phone would and names the element its drawing surrounds.
        string Canvas(SKCanvasView canvas)
        {
            // The canvas is drawn at one pixel per Forms unit, whereas a real SKCanvasView draws
            // at the screen's pixel density unless IgnorePixelScaling is set; the outline reported
            // below is in these units.
            int w = (int)canvas.Width, h = (int)canvas.Height;
            if (w <= 0 || h <= 0) return "canvas";
            var info = new SKImageInfo(w, h);
            using var surface = SKSurface.Create(info);
            if (!canvas.Paint(surface, info)) return "canvas";
            using var bitmap = new SKBitmap(info);
            surface.ReadPixels(info, bitmap.GetPixels(), info.RowBytes, 0, 0);
            int x0 = w, y0 = h, x1 = -1, y1 = -1;
            for (var y = 0; y < h; y++)
                for (var x = 0; x < w; x++)
                    if (bitmap.GetPixel(x, y).Alpha > 0) { x0 = Math.Min(x0, x); y0 = Math.Min(y0, y); x1 = Math.Max(x1, x); y1 = Math.Max(y1, y); }
            if (x1 < 0) return "canvas: blank";
            var at = Absolute(canvas);
            var drawn = new Rectangle(at.X + x0, at.Y + y0, x1 - x0 + 1, y1 - y0 + 1);
            double Overlap(Rectangle r) => Rectangle.Intersect(drawn, r) is var i && i.Width > 0 && i.Height > 0 ? i.Width * i.Height / (drawn.Width * drawn.Height + r.Width * r.Height - i.Width * i.Height) : 0;
            var around = All.OfType<View>().Where(v => v is Entry || v is Button).Select(v => (v, o: Overlap(Absolute(v).Inflate(10, 10))))
                .OrderByDescending(t => t.o).FirstOrDefault(t => t.o > 0);
            var name = around.v == null ? null : around.v.StyleId ?? (around.v as Button)?.Text;
            return $"canvas: outline {(name == null ? "" : "around " + name + " ")}at {drawn.X:0},{drawn.Y:0} {drawn.Width:0}x{drawn.Height:0}";
        }

        static Rectangle Absolute(VisualElement v)
        {
            var r = v.Bounds;
            // Only each parent's X and Y are added up to the page, so scroll offsets, translations
            // and scaling are left out of the position.
            for (var p = v.Parent as VisualElement; p != null && !(p is Page); p = p.Parent as VisualElement) r = r.Offset(p.X, p.Y);
            return r;
        }
    }
}
