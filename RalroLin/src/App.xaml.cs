/*
 * A Prism application: RegisterTypes fills the container with pages for navigation, most paired
 * with a view model, and with the shared services, and OnInitialized then loads the XAML and opens
 * the splash page. The constructor only hands the optional platform initializer to the Prism base
 * class.
 */
using System;
using System.Net;
using Prism;
using Prism.Ioc;
using RalroLin.Interfaces;
using RalroLin.Models;
using RalroLin.Protocols;
using RalroLin.Services;
using RalroLin.ViewModels;
using RalroLin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace RalroLin
{
    /// <summary>
    /// Registers the pages and services, then opens the splash page. A platform initializer may
    /// register its own services in place of the shared ones.
    /// </summary>
    public partial class App : PrismApplication
    {
        public App(IPlatformInitializer initializer = null) : base(initializer)
        {
        }

        /// <summary>
        /// The override is void in Prism, so this is async void and no caller awaits the
        /// navigation.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();

            // The name is the key RegisterForNavigation gave SplashPage, which by default is the
            // type name.
            await NavigationService.NavigateAsync(nameof(SplashPage));
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered without a view model so that a navigation path can wrap a page in it, as
            // in NavigationPage/LoginPage.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<SplashPage, SplashPageViewModel>();
            containerRegistry.RegisterForNavigation<CoronaCampaignPage, CoronaCampaignPageViewModel>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<CustomMasterPage, CustomMasterPageViewModel>();
            containerRegistry.RegisterForNavigation<PDFLibraryPage, PDFLibraryPageViewModel>();
            containerRegistry.RegisterForNavigation<PDFReaderPage, PDFReaderPageViewModel>();
            containerRegistry.RegisterForNavigation<PDFSearchPage, PDFSearchPageViewModel>();
            containerRegistry.RegisterForNavigation<VideoLibraryPage, VideoLibraryPageViewModel>();
            containerRegistry.RegisterForNavigation<VideoPlayerPage, VideoPlayerPageViewModel>();
            containerRegistry.RegisterForNavigation<VideoSearchPage, VideoSearchPageViewModel>();
            containerRegistry.RegisterForNavigation<ProgrammingPage, ProgrammingPageViewModel>();
            // This page and AssessmentsPage are registered with no view model type.
            containerRegistry.RegisterForNavigation<ProfessionalCoursesPage>();
            containerRegistry.RegisterForNavigation<AssessmentsPage>();
            containerRegistry.RegisterForNavigation<MyDevicesPage, MyDevicesPageViewModel>();
            containerRegistry.RegisterForNavigation<ScannerPage, ScannerPageViewModel>();
            containerRegistry.RegisterForNavigation<AugmentedRealityPage, AugmentedRealityPageViewModel>();

            // RALROLIN_API_URL points the app at another server, such as a local one.
            containerRegistry.RegisterInstance<IServiceOptions>(new ServiceOptions
            {
                BaseUrl = Environment.GetEnvironmentVariable("RALROLIN_API_URL") ?? "https://portal.example",
                Compression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            });
            // Register gives a new instance on each resolution, so every ApiService gets its own
            // handler; ApiManager and the Pdf data store are singletons shared by the whole app.
            containerRegistry.Register<ICustomHttpMessageHandler, CustomHttpMessageHandler>();
            containerRegistry.Register<IApiService<IUserService>, ApiService<IUserService>>();
            containerRegistry.RegisterSingleton<IApiManager, ApiManager>();
            containerRegistry.RegisterSingleton<IDataStore<Pdf>, DataStore<Pdf>>();
            // The shared file provider; AndroidInitializer registers LocalFileProviderService for
            // the same interface.
            containerRegistry.Register<ILocalFileProvider, NetStandardFileProviderService>();
        }
    }
}
