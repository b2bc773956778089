// Stand-in for a person's hands on the phone: each command acts on the screen as shown, on the UI thread.
using System;
using System.Linq;
using ActivityThread = Android.App.ActivityThread;
using GoogleVisionBarCodeScanner;
using CardsView = PanCardView.CardsView;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace PhoneDevice
{
    static class Commands
    {
        static (PanGestureRecognizer Pan, View View) held;

        public static void Execute(string verb, string arg)
        {
            // The held finger lifts only when the next command arrives, so a pan stays pressed
            // through the screen printed after it, unlike a real drag that ends when the finger
            // leaves the glass.
            if (held.Pan != null) held.Pan.SendPanCompleted(held.View, 1);
            held = default;
            var s = Scan.Take();
            if (PhoneDisplay.Dialogs.Count > 0 && new[] { "type", "swipe", "select", "menu", "pan", "doubletap", "touch", "pinch" }.Contains(verb))
            {
                Say("a dialog is open");
                return;
            }
            switch (verb)
            {
                case "show": break;
                case "tap": Tap(s, arg, 1); break;
                case "doubletap": Tap(s, arg, 2); break;
                case "type": Type(s, arg); break;
                case "swipe": Select(s, arg, true); break;
                case "select": Select(s, arg, false); break;
                case "menu":
                    var flyout = PhoneDisplay.Pages().OfType<FlyoutPage>().FirstOrDefault();
                    if (flyout == null) Say("no menu here");
                    else flyout.IsPresented = !flyout.IsPresented;
                    break;
                case "back":
                    if (PhoneDisplay.Dialogs.Count > 0) Answer("cancel", null);
                    else (ActivityThread.Current as FormsAppCompatActivity)?.OnBackPressed();
                    break;
                case "ok": case "cancel": case "answer": Answer(verb, arg); break;
                case "offline": Connectivity.SetNetworkAccess(NetworkAccess.None); break;
                case "online": Connectivity.SetNetworkAccess(NetworkAccess.Internet); break;
                case "scan": Find<CameraView>(s)?.ShowCode(arg); break;
                case "end": Find<MediaElement>(s)?.End(); break;
                case "pan": Pan(s, arg); break;
                case "touch": case "pinch": Fingers(s, verb, arg); break;
                default: Say($"unknown command {verb}"); break;
            }
        }

        static void Say(string text) => Console.WriteLine($"[phone] {text}");

        static T Find<T>(Scan s) where T : class
        {
            var found = s.All.OfType<T>().FirstOrDefault();
            if (found == null) Say($"no {typeof(T).Name} on screen");
            return found;
        }

        static bool Matches(string key, string text, int pass) => key != null && (pass == 0 ? key == text
            : pass == 1 ? string.Equals(key, text, StringComparison.OrdinalIgnoreCase) : key.Contains(text, StringComparison.OrdinalIgnoreCase));

        // The first thing on screen that the text names (exactly, then ignoring case, then in part) and that answers a tap.
        static void Tap(Scan s, string text, int taps)
        {
            if (PhoneDisplay.Dialogs.Count > 0)
            {
                if (Scan.Buttons(PhoneDisplay.Dialogs[^1]).Contains(text)) Answer("answer", text);
                else Say($"the dialog has no button \"{text}\"");
                return;
            }
            var escaped = text.Replace("\\u", "");
            for (var pass = 0; pass < 3; pass++)
                foreach (var (key, element, span) in s.Targets.Where(t => Matches(t.Key, text, pass) || Matches(Scan.Esc(t.Key)?.Replace("\\u", ""), escaped, pass)))
                {
                    var action = TapAction(element, span, taps);
                    if (action == null) continue;
                    action();
                    return;
                }
            Say($"nothing on screen answers a {(taps == 2 ? "double tap" : "tap")} on \"{text}\"");
        }

        static Action TapAction(Element element, Span span, int taps)
        {
            if (span != null)
            {
                var spanTaps = span.GestureRecognizers.OfType<TapGestureRecognizer>().Where(r => r.NumberOfTapsRequired == taps).ToList();
                return spanTaps.Count == 0 ? null : () => spanTaps.ForEach(r => r.SendTapped((View)element));
            }
            if (element is ToolbarItem tool) return taps == 1 ? ((IMenuItemController)tool).Activate : null;
            if (element is Button button) return taps == 1 && button.IsEnabled ? ((IButtonController)button).SendClicked : null;
            // The tap climbs from the named element through its parents to the page and fires the
            // first matching handler, whereas a real touch goes to whatever lies under the finger.
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(r => r.NumberOfTapsRequired == taps).ToList() is { Count: > 0 } recognizers)
                    return () => recognizers.ForEach(r => r.SendTapped(view));
                if (taps == 1 && e is Cell cell && cell.Parent is ListView list)
                    return () => list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext), cell);
                if (taps == 1 && Scan.ItemOf(e) is (SelectableItemsView items, var item) && items.SelectionMode != SelectionMode.None)
                    return () => items.SelectedItem = item;
            }
            return null;
        }

        // "type <entry> <text>": the entry named by its name, placeholder or the label before it.
        static void Type(Scan s, string arg)
        {
            var (key, input) = s.Inputs.Where(i => arg.Equals(i.Key, StringComparison.OrdinalIgnoreCase) || arg.StartsWith(i.Key + " ", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(i => i.Key.Length).FirstOrDefault();
            if (input == null)
            {
                Say($"no entry on screen for \"{arg}\"");
                return;
            }
            input.Focus();
            // The whole value is set in one step and Completed is raised at once, whereas on a
            // real phone the text changes per keystroke and Completed waits for the return key.
            input.Text = arg.Substring(Math.Min(arg.Length, key.Length + 1));
            if (input is Entry entry) entry.SendCompleted();
            else if (input is Editor editor) editor.SendCompleted();
            else if (input is SearchBar bar) ((ISearchBarController)bar).OnSearchButtonPressed();
        }

        // "swipe [carousel] <index>" and "select [list] <index>", 0-based; the list by name or else the first shown.
        static void Select(Scan s, string arg, bool swipe)
        {
            var words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !int.TryParse(words[^1], out var index))
            {
                Say($"{(swipe ? "swipe" : "select")} needs an index");
                return;
            }
            var list = s.Lists.Where(l => swipe == (l is CardsView || l is CarouselView))
                .FirstOrDefault(l => words.Length == 1 || Matches(l.StyleId ?? l.AutomationId, words[0], 1));
            var count = (list is ListView lv ? lv.ItemsSource : list is ItemsView iv ? iv.ItemsSource : (list as CardsView)?.ItemsSource)?.Cast<object>().Count() ?? 0;
            if (list == null || index < 0 || index >= count)
            {
                Say($"no {(swipe ? "carousel" : "list")} item {index} on screen");
                return;
            }
            // The position or selection is set directly and no drag gesture is sent, so gesture
            // handlers on the carousel or list see nothing of the swipe.
            switch (list)
            {
                case CardsView cards: cards.SelectedIndex = index; break;
                case CarouselView carousel: carousel.Position = index; break;
                case ListView listView:
                    var cell = ((ITemplatedItemsView<Cell>)listView).TemplatedItems[index];
                    listView.NotifyRowTapped(index, cell);
                    break;
                case SelectableItemsView items: items.SelectedItem = items.ItemsSource.Cast<object>().ElementAt(index); break;
            }
        }

        // Answers the dialog on top: ok, cancel, or the button or text given.
        static void Answer(string how, string text)
        {
            var dialog = PhoneDisplay.Dialogs.LastOrDefault();
            if (dialog == null)
            {
                Say("no dialog is open");
                return;
            }
            if (how == "answer" && !(dialog is PromptArguments) && !Scan.Buttons(dialog).Contains(text))
            {
                Say($"the dialog has no button \"{text}\"");
                return;
            }
            PhoneDisplay.Dialogs.Remove(dialog);
            switch (dialog)
            {
                case AlertArguments a: a.SetResult(how == "ok" ? a.Accept != null : how == "answer" && text == a.Accept); break;
                case PromptArguments p: p.SetResult(how == "cancel" || (how == "answer" && text == p.Cancel) ? null : how == "answer" && text != p.Accept ? text : p.InitialValue ?? ""); break;
                case ActionSheetArguments sheet: sheet.SetResult(how == "answer" ? text : sheet.Cancel); break;
            }
        }

        // "pan <dx> <dy>": a finger down on the shown pan gesture, moved by dx, dy; it lifts at the next command.
        static void Pan(Scan s, string arg)
        {
            var d = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => double.TryParse(w, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : double.NaN).ToArray();
            var view = s.All.OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<PanGestureRecognizer>().Any());
            if (view == null || d.Length != 2 || d.Any(double.IsNaN))
            {
                Say(view == null ? "nothing on screen answers a pan" : "pan needs <dx> <dy>");
                return;
            }
            held = (view.GestureRecognizers.OfType<PanGestureRecognizer>().First(), view);
            held.Pan.SendPanStarted(view, 1);
            // The drag is reported in two moves, half way and then all the way, whereas a real
            // finger reports many positions in between.
            held.Pan.SendPan(view, d[0] / 2, d[1] / 2, 1);
            held.Pan.SendPan(view, d[0], d[1], 1);
        }
   
        // "touch <view> <x> <y>" and "pinch <view> <dx>": fingers on a named game surface, in its pixels.
        static void Fingers(Scan s, string verb, string arg)
        {
            var words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var numbers = words.Skip(1).Select(w => int.TryParse(w, out var v) ? v : (int?)null).ToArray();
            var surface = s.Natives.FirstOrDefault(n => words.Length > 0 && Matches(n.Key, words[0], 1)).Native as Urho.Droid.UrhoSurfacePlaceholder;
            if (surface == null || numbers.Length != (verb == "touch" ? 2 : 1) || numbers.Any(n => n == null))
            {
                Say(surface == null ? $"no game view \"{words.FirstOrDefault()}\" on screen" : verb == "touch" ? "touch needs <view> <x> <y>" : "pinch needs <view> <dx>");
                return;
            }
            if (verb == "touch") surface.Touch(numbers[0].Value, numbers[1].Value);
            else surface.Pinch(numbers[0].Value);
        }
    }
}
