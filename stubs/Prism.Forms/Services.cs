// Stand-in for Prism.Forms (Prism.Services): page dialogs shown through Xamarin.Forms' Page.DisplayAlert, and the device service.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
    }

    public interface IDeviceService { }

    class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            Application.Current.MainPage.DisplayAlert(title, message, cancelButton);
    }

    class DeviceService : IDeviceService { }
}
