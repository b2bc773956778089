/*
 * Launcher activity that shows the splash theme and then opens MainActivity; NoHistory keeps it
 * out of the back stack.
 */
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;

namespace RalroLin.Droid
{
    [Activity(Theme = "@style/SplashTheme", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();
            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }
    }
}
