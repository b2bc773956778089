// Stand-in for Prism.Forms (Prism.Navigation): path navigation over Xamarin.Forms pages and the view-model lifecycle calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters
    {
        object this[string key] { get; }
        bool ContainsKey(string key);
        T GetValue<T>(string key);
    }

    public class NavigationParameters : Dictionary<string, object>, INavigationParameters
    {
        public T GetValue<T>(string key) => TryGetValue(key, out var v) && v is T t ? t : default;
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IInitializeAsync
    {
        Task InitializeAsync(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name, INavigationParameters parameters);
        Task NavigateAsync(string name, params (string Key, object Value)[] parameters);
        Task GoBackAsync(INavigationParameters parameters);
    }

    // Bound to the page whose view model received it (null: the application's own service).
    class PageNavigationService : INavigationService
    {
        internal static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();
        static INavigationParameters _back;
        readonly Page _page;

        public PageNavigationService(Page page) => _page = page;

        public Task NavigateAsync(string name, params (string Key, object Value)[] parameters)
        {
            var p = new NavigationParameters();
            foreach (var (k, v) in parameters) p.Add(k, v);
            return NavigateAsync(name, p);
        }

        public async Task NavigateAsync(string name, INavigationParameters parameters)
        {
            var p = parameters ?? new NavigationParameters();
            try
            {
                // Anything after ? in a segment is dropped, so query parameters never reach the
                // view models, whereas Prism parses them into the navigation parameters.
                var segments = name.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split('?')[0]).ToArray();
                var absolute = name.StartsWith("/") || _page == null;
                var nav = _page?.Parent as NavigationPage;
                // A relative path from a page outside a NavigationPage fails here, where Prism
                // would push the page modally.
                if (!absolute && !(_page is FlyoutPage) && nav == null) throw new NotSupportedException($"relative navigation from {_page.GetType().Name}");
                var page = await Build(segments, 0, p);
                Page old = null;
                IEnumerable<Page> from;
                if (absolute)
                {
                    old = Application.Current.MainPage;
                    from = Tree(old, true);
                    Application.Current.MainPage = page;
                }
                else if (_page is FlyoutPage flyout)
                {
                    old = flyout.Detail;
                    from = Tree(old, true);
                    flyout.Detail = page;
                    flyout.IsPresented = false;
                }
                else
                {
                    from = Tree(nav.CurrentPage, true);
                    await nav.PushAsync(page);
                }
                Each<INavigationAware>(from, v => v.OnNavigatedFrom(p));
                Each<INavigationAware>(Tree(page, true), v => v.OnNavigatedTo(p));
                Each<IDestructible>(Tree(old, false), v => v.Destroy());
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"[navigation] {name} failed: {e}");
            }
        }

        public async Task GoBackAsync(INavigationParameters parameters)
        {
            // Only a pop inside a NavigationPage is handled and otherwise nothing happens, while
            // Prism also closes a modal page.
            if (_page?.Parent is NavigationPage nav && nav.Navigation.NavigationStack.Count > 1)
            {
                _back = parameters;
                await nav.PopAsync();
            }
        }

        // A NavigationPage wraps the next segment, a FlyoutPage takes it as Detail.
        static async Task<Page> Build(string[] segments, int i, INavigationParameters p)
        {
            if (!Pages.TryGetValue(segments[i], out var type)) throw new KeyNotFoundException($"page {segments[i]} is not registered");
            var page = (Page)Activator.CreateInstance(type);
            if (ViewModelLocator.GetAutowireViewModel(page) == null) ViewModelLocator.Autowire(page);
            if (page is NavigationPage nav) nav.Popped += OnPopped;
            if (ViewModel(page) is IInitializeAsync init) await init.InitializeAsync(p);
            if (i + 1 < segments.Length)
            {
                if (page is NavigationPage n) await n.PushAsync(await Build(segments, i + 1, p));
                else if (page is FlyoutPage f) f.Detail = await Build(segments, i + 1, p);
            }
            return page;
        }

        // Both GoBackAsync and the system back button land here.
        static void OnPopped(object sender, NavigationEventArgs e)
        {
            var p = _back ?? new NavigationParameters();
            _back = null;
            Each<INavigationAware>(Tree(e.Page, true), v => v.OnNavigatedFrom(p));
            Each<INavigationAware>(Tree(((NavigationPage)sender).CurrentPage, true), v => v.OnNavigatedTo(p));
            Each<IDestructible>(Tree(e.Page, false), v => v.Destroy());
        }

        static object ViewModel(Page page) => page.IsSet(BindableObject.BindingContextProperty) ? page.BindingContext : null;

        static IEnumerable<Page> Children(Page page) =>
            page is FlyoutPage f ? new[] { f.Detail } : page is NavigationPage n ? n.Navigation.NavigationStack : Enumerable.Empty<Page>();

        // The page and its children, outermost first; shownOnly follows only what is on screen.
        static IEnumerable<Page> Tree(Page page, bool shownOnly) => page == null ? Enumerable.Empty<Page>() :
            new[] { page }.Concat((shownOnly ? Children(page).TakeLast(1) : Children(page)).SelectMany(c => Tree(c, shownOnly))).ToList();

        static void Each<T>(IEnumerable<Page> pages, Action<T> action)
        {
            foreach (var page in pages)
                if (ViewModel(page) is T vm) action(vm);
        }
    }
}
