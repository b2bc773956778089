// Stand-in for UrhoSharp's Android host (Urho.Droid): the surface view that runs an Urho application, and the ARCore component.
using System;
using System.Collections.Generic;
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
        Application app;

        internal UrhoSurfacePlaceholder(Android.App.Activity activity) : base(activity) { }

        // Starts the application on its own thread and returns once its Start has run.
        public Task<T> Show<T>(ApplicationOptions options) where T : Application
        {
            var t = (T)Activator.CreateInstance(typeof(T), options);
            app = t;
            Console.WriteLine($"[urho] start {typeof(T).Name}");
            t.Run(this);
            return Task.FromResult(t);
        }

        public void Stop()
        {
            app?.Exit();
            app = null;
            Console.WriteLine("[urho] stop");
        }

        // The phone's hooks: a finger down and up at a point; two fingers from the centre moving
        // dx pixels apart over four updates, then lifting; the nodes the renderer shows from files.
        public void Touch(int x, int y)
        {
            app?.Invoke(() => app.Input.Begin(x, y));
            app?.Invoke(() => app.Input.End(0));
        }

        public void Pinch(int dx)
        {
            int x = Width / 2, y = Height / 2;
            app?.Invoke(() =>
            {
                app.Input.Begin(x - 50, y);
                app.Input.Begin(x + 50, y);
            });
            for (var step = 1; step <= 4; step++)
            {
                var d = dx * step / 8;
                app?.Invoke(() =>
                {
                    app.Input.Move(0, x - 50 - d, y);
                    app.Input.Move(1, x + 50 + d, y);
                });
            }
            app?.Invoke(() =>
            {
                app.Input.End(1);
                app.Input.End(0);
            });
        }

        public IEnumerable<Node> Shown => app?.Renderer.Viewport?.Scene?.Instantiated ?? new List<Node>();
    }

    public class ARCoreComponent : Component
    {
        public Session Session { get; private set; }
        public event Action<Frame> ARFrameUpdated;
        public event Action<Config> ConfigRequested;

        // Starts its own session and hands on a frame at each update.
        public void Run(Camera camera)
        {
            var app = Application.Current;
            Session = new Session(app?.Surface.Context);
            var config = new Config(Session);
            ConfigRequested?.Invoke(config);
            Session.Configure(config);
            Session.Resume();
            if (app == null) return;
            app.Updated += () =>
            {
                Session.SetDisplayGeometry(0, app.Surface.Width, app.Surface.Height);
                ARFrameUpdated?.Invoke(Session.Update());
            };
        }
    }
}
