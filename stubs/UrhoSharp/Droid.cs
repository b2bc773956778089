// Stand-in for UrhoSharp's Android host (Urho.Droid): the surface view that runs an Urho application, and the ARCore component.
using System;
using System.Threading;
using System.Threading.Tasks;
using Com.Google.AR.Core;

namespace Urho.Droid
{
    public static class UrhoSurface
    {
        public static UrhoSurfacePlaceholder CreateSurface(Android.App.Activity activity) => new UrhoSurfacePlaceholder(activity);
    }

    public class UrhoSurfacePlaceholder : Android.Views.ViewGroup
    {
        readonly Android.App.Activity activity;
        Application app;

        internal UrhoSurfacePlaceholder(Android.App.Activity activity) : base(activity) { this.activity = activity; }

        // Runs Start on the calling thread; the caller's synchronization context is put back afterwards.
        public Task<T> Show<T>(ApplicationOptions options) where T : Application
        {
            var context = SynchronizationContext.Current;
            var t = (T)Activator.CreateInstance(typeof(T), options);
            app = t;
            Console.WriteLine($"[urho] start {typeof(T).Name}");
            try { t.Run(activity); }
            finally { SynchronizationContext.SetSynchronizationContext(context); }
            return Task.FromResult(t);
        }

        public void Stop()
        {
            app?.Exit();
            app = null;
            Console.WriteLine("[urho] stop");
        }
    }

    public class ARCoreComponent : Component
    {
        public Session Session { get; private set; }
        public event Action<Frame> ARFrameUpdated;
        public event Action<Config> ConfigRequested;

        // Starts its own session and hands on its first frame.
        public void Run(Camera camera)
        {
            Session = new Session(Application.Current?.Activity);
            var config = new Config(Session);
            ConfigRequested?.Invoke(config);
            Session.Configure(config);
            Session.Resume();
            ARFrameUpdated?.Invoke(Session.Update());
        }
    }
}
