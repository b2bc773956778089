// Stand-in for Prism.Forms (Prism, Prism.Ioc): PrismApplication on a Unity container, IContainerRegistry, IPlatformInitializer.
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplication : Application
    {
        protected INavigationService NavigationService { get; }

        // As in Prism: the app's registrations, then the platform's (which replace them), then OnInitialized.
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new UnityContainer();
            ViewModelLocator.Container = container;
            // Only these two services are registered up front, while Prism's application also
            // registers others, such as IEventAggregator.
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            container.RegisterSingleton<IDeviceService, DeviceService>();
            var registry = new ContainerRegistry(container);
            RegisterTypes(registry);
            initializer?.RegisterTypes(registry);
            NavigationService = new PageNavigationService(null);
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        void RegisterInstance<T>(T instance);
        void RegisterForNavigation<TView>() where TView : Page;
        void RegisterForNavigation<TView, TViewModel>() where TView : Page;
    }

    class ContainerRegistry : IContainerRegistry
    {
        readonly IUnityContainer _container;
        public ContainerRegistry(IUnityContainer container) => _container = container;
        public void Register<TFrom, TTo>() where TTo : TFrom => _container.RegisterType<TFrom, TTo>();
        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => _container.RegisterSingleton<TFrom, TTo>();
        public void RegisterInstance<T>(T instance) => _container.RegisterInstance(instance);
        public void RegisterForNavigation<TView>() where TView : Page => PageNavigationService.Pages[typeof(TView).Name] = typeof(TView);

        public void RegisterForNavigation<TView, TViewModel>() where TView : Page
        {
            RegisterForNavigation<TView>();
            ViewModelLocator.ViewModels[typeof(TView)] = typeof(TViewModel);
        }
    }
}
