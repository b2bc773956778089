/*
 * Adds nothing of its own: the about page's view model only passes its three platform services to
 * the navigation base class.
 */
using RalroLin.Infrastructure;
using Prism.Navigation;
using Prism.Services;

namespace RalroLin.ViewModels
{
    public class AboutPageViewModel : NavigationViewModelBase
    {
        public AboutPageViewModel(IDeviceService deviceService, INavigationService navigationService, IPageDialogService pageDialogService) : base(deviceService, navigationService, pageDialogService)
        {
        }
    }
}
