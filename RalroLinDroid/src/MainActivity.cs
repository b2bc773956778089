/*
 * The Android entry activity initialises Essentials, the dialogs library and Xamarin.Forms, then
 * loads the shared App with AndroidInitializer, which registers LocalFileProviderService as the
 * ILocalFileProvider. The configuration changes in the attribute, such as rotation, are handled by
 * the running activity rather than by recreating it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Prism;
using Prism.Ioc;
using RalroLin.Droid.Services;
using RalroLin.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace RalroLin.Droid
{
    [Activity(Label = "RalroLin", Icon = "@drawable/logo", Theme = "@style/MainTheme",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Acr.UserDialogs.UserDialogs.Init(this);
            // Has to run before LoadApplication, because App builds Forms pages.
            Forms.Init(this, savedInstanceState);
            LoadApplication(new App(new AndroidInitializer()));
        }

        // ARViewRenderer continues its start-up (e.g. after the camera permission prompt) on this message.
        protected override void OnResume()
        {
            base.OnResume();
            MessagingCenter.Send(this, "OnResume");
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // The results go to both Essentials and Plugin.Permissions, so a request made through
            // either one completes.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry) =>
            containerRegistry.Register<ILocalFileProvider, LocalFileProviderService>();
    }
}
