/*
 * Shows the current user's cached device list, giving each device a display colour, along with the
 * subscription package and device limit that sign-in saved to Preferences.
 */
using System.Collections.Generic;
using System.Reactive;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;
using RalroLin.Helpers;
using RalroLin.Infrastructure;
using RalroLin.Models;
using Akavache;
using Xamarin.Forms;
using Xamarin.Essentials;
using Prism.Services;
using Prism.Navigation;
using System;

namespace RalroLin.ViewModels
{
    public class MyDevicesPageViewModel : NavigationViewModelBase
    {
        [Reactive] public ObservableRangeCollection<AppUserDeviceInfo> MyDevices { get; set; }
        [Reactive] public string MaxSubscriptions { get; set; }
        [Reactive] public string PackageName { get; set; }
        List<string> _colors;
        public MyDevicesPageViewModel(IDeviceService deviceService,
         INavigationService navigationService,
         IPageDialogService pageDialogService) : base(deviceService,
         navigationService, pageDialogService)
        {
            _colors = new List<string>();
            MyDevices = new ObservableRangeCollection<AppUserDeviceInfo>();
            // These are read once at construction; the defaults of 1 and "Bronze" apply when
            // sign-in has stored no values.
            MaxSubscriptions = Preferences.Get(Constants.MaxSubscriptions, 1).ToString();
            PackageName = Preferences.Get(Constants.PackageName, "Bronze");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _colors.Clear();
            // The palette is rebuilt on each navigation, so it always holds these six colours
            // before devices are coloured.
            _colors.AddRange(new List<string> { "#B96CBD", "#49A24D", "#FDA838", "#F75355", "#00C6AE", "#455399" });
            BlobCache.UserAccount.GetObject<List<AppUserDeviceInfo>>(Constants.Devices)
                .Subscribe(devices =>
                {
                    MyDevices.Clear();
                    // Colour follows list position: with eight devices, indexes 0 to 5 get their
                    // own colour, and 6 and 7 reuse the first.
                    for (int i = 0; i < devices.Count; i++)
                    {
                        var device = devices[i];
                        device.Color = i < _colors.Count ? _colors[i] : _colors[0];
                        MyDevices.Add(device);
                    }

                });

        }

    }
}
