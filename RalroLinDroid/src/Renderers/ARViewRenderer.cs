/*
 * Hosts an ARCore-checked Urho game inside the Xamarin.Forms ARView on Android. Initialize opens
 * and configures an AR session, and asks for camera permission if it is missing. Only then does it
 * create the Urho surface running Game. Initialize runs from OnElementChanged when no native
 * control exists yet, and again whenever MainActivity sends "OnResume". The launched flag stops a
 * second surface being created; RestartGame clears it and detaches the old surface first, while
 * the Destroy message only stops and drops the surface.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Com.Google.AR.Core.Exceptions;
using RalroLin.Controls;
using RalroLin.Droid.Renderers;
using RalroLin.ViewModels;
using Xamarin.Forms.Platform.Android;
using Urho.Droid;
using Urho;

[assembly: Xamarin.Forms.ExportRenderer(typeof(RalroLin.Controls.ARView), typeof(ARViewRenderer))]
namespace RalroLin.Droid.Renderers
{
    public class ARViewRenderer : ViewRenderer<ARView, Android.Views.View>
    {
        /// <summary>
        /// Set only after the session and camera checks pass, so any earlier return leaves later
        /// Initialize calls free to retry.
        /// </summary>
        bool launched;
        UrhoSurfacePlaceholder surface;
        Com.Google.AR.Core.Session mSession;

        public ARViewRenderer(Context context) : base(context)
        {
            // The handler is an async void lambda, so an exception escaping it would have no
            // caller to catch it; it is reported to App Center instead.
            Xamarin.Forms.MessagingCenter.Subscribe<MainActivity>(this, "OnResume", async (sender) =>
            {
                try
                {
                    await Initialize();
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
            });

            Xamarin.Forms.MessagingCenter.Subscribe<AugmentedRealityPageViewModel>(this, Constants.RestartGame, async (sender) =>
            {
                await RestartGame();
            });

            Xamarin.Forms.MessagingCenter.Subscribe<AugmentedRealityPageViewModel>(this, Constants.Destroy, (sender) =>
            {
                surface?.Stop();
                surface = null;
            });
        }

        protected override async void OnElementChanged(ElementChangedEventArgs<ARView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                await Initialize();
            }
        }

        async Task Initialize()
        {
            string message = null;
            // A session from an earlier run of Initialize is closed before the next one opens.
            mSession?.Close();
            try
            {
                mSession = new Com.Google.AR.Core.Session(this.Context);
            }
            catch (UnavailableArcoreNotInstalledException)
            {
                message = "Please install Google Play Services for AR from Google Play";
            }
            catch (UnavailableApkTooOldException)
            {
                message = "Please update Google Play Services for AR from Google Play";
            }
            catch (UnavailableSdkTooOldException)
            {
                message = "Please update this app";
            }
            catch (Java.Lang.Exception)
            {
                message = "This device does not support AR";
            }

            // A failed session creation only alerts and returns, leaving the activity open, unlike
            // the unsupported-config case below.
            if (message != null)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(message, "Attention", "OK");
                return;
            }
            else
            {
                var config = new Com.Google.AR.Core.Config(mSession);

                if (!mSession.IsSupported(config))
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("This device does not support AR", "Attention", "OK");

                    this.Context.GetActivity().Finish();
                    return;
                }

                mSession.Configure(config);
            }

            // The permission check comes after Configure, so a pending request leaves a configured
            // session that the next Initialize call closes and replaces.
            if (ContextCompat.CheckSelfPermission(this.Context, Manifest.Permission.Camera) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this.Context as Activity, new string[] { Manifest.Permission.Camera }, 42);
                // The surface is not created on this pass; it depends on Initialize being called
                // again once permission is granted.
                return;
            }

            if (launched)
                return;

            launched = true;

            surface = UrhoSurface.CreateSurface(this.Context as Android.App.Activity);
            SetNativeControl(surface);

            await surface.Show<Game>(new ApplicationOptions { ResourcePaths = new string[] { "Hs1" } });
        }

        async Task RestartGame()
        {
            launched = false;

            // Removing the stopped view from its parent lets the surface from the next Initialize
            // take its place as the native control.
            if (surface is not null)
            {
                surface.Stop();
                (surface.Parent as ViewGroup)?.RemoveView(surface);
            }

            await Initialize();
        }
    }
}
