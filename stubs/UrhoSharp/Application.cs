// Stand-in for UrhoSharp's Application, ApplicationOptions and Input (touch state and events).
using System;
using System.Collections.Generic;

namespace Urho
{
    public class ApplicationOptions { public string[] ResourcePaths { get; set; } }

    public class Application
    {
        public static Application Current { get; private set; }
        public UrhoContext Context { get; } = new UrhoContext();
        public Renderer Renderer { get; } = new Renderer();
        public Input Input { get; } = new Input();
        public ResourceCache ResourceCache { get; }
        internal Android.App.Activity Activity;

        public Application(ApplicationOptions options) => ResourceCache = new ResourceCache(options?.ResourcePaths);

        protected virtual void Start() { }
        protected virtual void Stop() { }
        protected virtual void OnUpdate(float timeStep) { }

        internal void Run(Android.App.Activity activity)
        {
            Activity = activity;
            Current = this;
            Start();
        }

        internal void Exit()
        {
            Stop();
            if (Current == this) Current = null;
        }
    }

    public class TouchState { public IntVector2 Position, LastPosition; }
    public class TouchBeginEventArgs { public int X, Y; }
    public class TouchEndEventArgs { public int X, Y; }

    public class Input
    {
        readonly List<TouchState> touches = new List<TouchState>();
        public event Action<TouchBeginEventArgs> TouchBegin;
        public event Action<TouchEndEventArgs> TouchEnd;
        public uint NumTouches => (uint)touches.Count;
        public TouchState GetTouch(uint index) => touches[(int)index];
    }
}
