// Stand-in for Prism.Forms (Prism.Mvvm): BindableBase and ViewModelLocator (view X.Views.NamePage gets X.ViewModels.NamePageViewModel from the container).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Navigation;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]

namespace Prism.Mvvm
{
    /// <summary>
    /// Has no SetProperty, which Prism's BindableBase provides.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached("AutowireViewModel",
            typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: (b, o, n) => { if ((bool?)n == true) Autowire(b); });

        public static bool? GetAutowireViewModel(BindableObject view) => (bool?)view.GetValue(AutowireViewModelProperty);

        internal static IUnityContainer Container;
        internal static readonly Dictionary<Type, Type> ViewModels = new Dictionary<Type, Type>();

        internal static void Autowire(BindableObject view)
        {
            var t = view.GetType();
            // A view name ending in View still gets ViewModel appended (MainView gives
            // MainViewViewModel), while Prism appends only Model.
            var vm = ViewModels.TryGetValue(t, out var m) ? m : t.Assembly.GetType(t.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (vm != null && Container != null)
                view.BindingContext = Container.Resolve(vm, new DependencyOverride<INavigationService>(new PageNavigationService(view as Page)));
        }
    }
}

namespace Prism.Logging
{
    // Only named in a `using` by the app.
    internal static class Unused { }
}
