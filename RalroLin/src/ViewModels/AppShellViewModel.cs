/*
 * The app shell's view model adds no members and only forwards the device, navigation and dialog
 * services to the shared base class.
 */
using Prism.Navigation;
using Prism.Services;
using RalroLin.Infrastructure;

namespace RalroLin.ViewModels
{
    public class AppShellViewModel : NavigationViewModelBase
    {
        public AppShellViewModel(IDeviceService deviceService, INavigationService navigationService,
                    IPageDialogService pageDialogService) : base(deviceService, navigationService, pageDialogService)
        {
        }
    }
}
