// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity and platform: shows
// Application.MainPage on the phone (layout at 360x640, Appearing/Disappearing as pages come and go,
// renderers for elements with an ExportRenderer, focus) and keeps the alerts, prompts and action
// sheets that pages open until the phone answers them (PhoneDisplay is the device hook).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using AndroidX.AppCompat.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application application;
        bool paused;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            PhoneDisplay.Show(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            application?.SendStart();
        }

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (paused) application?.SendResume();
            paused = false;
        }

        // The phone's back key.
        public virtual void OnBackPressed()
        {
            var modal = application?.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null) { if (!modal.SendBackButtonPressed()) modal.Navigation.PopModalAsync(); }
            else if (application?.MainPage?.SendBackButtonPressed() != true) Finish();
        }
    }

    // Device hook: what the phone shows.
    public static class PhoneDisplay
    {
        public const double Width = 360, Height = 640;
        static readonly List<Page> shown = new();
        static readonly ConditionalWeakTable<VisualElement, object> seen = new();
        static Application app;
        static Context context;
        static bool refreshQueued;

        // Open dialogs (AlertArguments, PromptArguments, ActionSheetArguments), newest last.
        public static List<object> Dialogs { get; } = new();
        static VisualElement focused;
        public static object Renderer(VisualElement element) => seen.TryGetValue(element, out var r) && r != element ? r : null;

        internal static void Show(Context activity, Application application)
        {
            context = activity;
            app = application;
            // Alerts, prompts and action sheets are only kept in Dialogs for the device hook to
            // answer. Xamarin.Forms on Android shows native dialogs for them.
            MessagingCenter.Subscribe<Page, AlertArguments>(app, "Xamarin.SendAlert", (p, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(app, "Xamarin.SendPrompt", (p, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(app, "Xamarin.ShowActionSheet", (p, a) => Dialogs.Add(a));
            app.PropertyChanged += (s, e) => QueueRefresh();
            QueueRefresh();
        }

        static void QueueRefresh()
        {
            if (refreshQueued) return;
            refreshQueued = true;
            Device.BeginInvokeOnMainThread(Refresh);
        }

        // The pages on screen, root first: the main page, the current page of each navigation page,
        // a flyout page's flyout and detail, then modal pages.
        public static List<Page> Pages()
        {
            var list = new List<Page>();
            void Add(Page p)
            {
                if (p == null) return;
                list.Add(p);
                if (p is NavigationPage n) Add(n.CurrentPage);
                else if (p is FlyoutPage f) { Add(f.Flyout); Add(f.Detail); }
                else if (p is IPageContainer<Page> c) Add(c.CurrentPage);
            }
            Add(app?.MainPage);
            foreach (var modal in app?.MainPage?.Navigation.ModalStack ?? Array.Empty<Page>()) Add(modal);
            return list;
        }

        // Runs on the UI thread after navigation and before the phone draws the screen.
        public static void Refresh()
        {
            refreshQueued = false;
            if (app?.MainPage == null) return;
            var now = Pages();
            foreach (var gone in shown.Where(p => !now.Contains(p)).Reverse().ToList())
            {
                shown.Remove(gone);
                gone.SendDisappearing();
            }
            var fresh = false;
            foreach (var page in new[] { app.MainPage }.Concat(app.MainPage.Navigation.ModalStack))
            {
                fresh |= Visit(page);
                if (page is FlyoutPage f)
                {
                    ((IFlyoutPageController)f).FlyoutBounds = new Rectangle(0, 0, Width * 0.8, Height);
                    ((IFlyoutPageController)f).DetailBounds = new Rectangle(0, 0, Width, Height);
                }
                // Each page is laid out at the fixed 360 by 640 size instead of a measured window.
                if (page.Bounds != new Rectangle(0, 0, Width, Height)) page.Layout(new Rectangle(0, 0, Width, Height));
                else if (fresh) ForceLayout(page);
            }
            foreach (var page in now.Where(p => !shown.Contains(p)))
            {
                shown.Add(page);
                if (!(page is IPageContainer<Page> || page is FlyoutPage)) Console.WriteLine($"[display] {page.GetType().Name} appears");
                page.SendAppearing();
            }
        }

        static void ForceLayout(Element e)
        {
            if (e is Page p) p.ForceLayout();
            else if (e is Layout l) l.ForceLayout();
            foreach (var child in ((IElementController)e).LogicalChildren) ForceLayout(child);
        }

        // Enables each shown element on the platform (once), subscribes to its focus requests and makes
        // its renderer; answers whether a new element was met.
        static bool Visit(Element e)
        {
            var fresh = false;
            if (e is VisualElement ve)
            {
                if (!ve.IsVisible && !(ve is Page)) return false;
                if (!seen.TryGetValue(ve, out _))
                {
                    fresh = true;
                    ve.IsPlatformEnabled = true;
                    ((IVisualElementController)ve).FocusChangeRequested += OnFocusChangeRequested;
                    if (ve is FlyoutPage f) ((IFlyoutPageController)f).BackButtonPressed += (s, a) => { if (f.IsPresented) { f.IsPresented = false; a.Handled = true; } };
                    var type = Registrar.Registered.GetHandlerType(ve.GetType());
                    object renderer = null;
                    // Only types registered through ExportRenderer get a renderer. Xamarin.Forms
                    // on Android gives the other elements default renderers.
                    if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                        try
                        {
                            renderer = Activator.CreateInstance(type, context);
                            ((IVisualElementRenderer)renderer).SetElement(ve);
                        }
                        catch (Exception ex) { Console.WriteLine($"[error] {ex}"); }
                    seen.Add(ve, renderer ?? ve);
                }
            }
            var children = e is NavigationPage n ? new Element[] { n.CurrentPage } : ((IElementController)e).LogicalChildren.ToArray();
            foreach (var child in children) fresh |= Visit(child);
            return fresh;
        }

        static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs args)
        {
            var element = (VisualElement)sender;
            if (args.Focus && focused != null && focused != element) focused.SetValue(VisualElement.IsFocusedPropertyKey, false);
            if (args.Focus) focused = element;
            else if (focused == element) focused = null;
            element.SetValue(VisualElement.IsFocusedPropertyKey, args.Focus);
            // Every request is granted and only IsFocused changes; no native view takes focus, as
            // it would on Android.
            args.Result = true;
        }
    }
}
