// Stand-in for UrhoSharp's Application, ApplicationOptions and Input (touch state and events).
// A running application has its own thread: Start, then about ten updates a second, each after at
// most one piece of queued work (a touch, a finger's move, Stop, an InvokeOnMain), so Start, Stop,
// OnUpdate, the touch handlers and what is invoked on main all run there.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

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
        internal Droid.UrhoSurfacePlaceholder Surface;
        internal event Action Updated;
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        Thread thread;
        volatile bool running;

        public Application(ApplicationOptions options) => ResourceCache = new ResourceCache(options?.ResourcePaths);

        protected virtual void Start() { }
        protected virtual void Stop() { }
        protected virtual void OnUpdate(float timeStep) { }

        internal void Run(Droid.UrhoSurfacePlaceholder surface)
        {
            Surface = surface;
            Current = this;
            running = true;
            thread = new Thread(Loop) { IsBackground = true, Name = "Urho" };
            thread.Start();
            Invoke(Start);
        }

        internal void Exit()
        {
            Invoke(() =>
            {
                Stop();
                running = false;
            });
            if (Current == this) Current = null;
        }

        // Queues the action for the running application's thread.
        public static void InvokeOnMain(Action action) => Current?.work.Add(action);

        // Runs the action on the application's thread and waits for it.
        internal void Invoke(Action action)
        {
            using var done = new ManualResetEventSlim();
            Exception error = null;
            work.Add(() =>
            {
                try { action(); } catch (Exception e) { error = e; } finally { done.Set(); }
            });
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Throw(error);
        }

        void Loop()
        {
            var clock = Stopwatch.StartNew();
            var last = clock.Elapsed;
            while (running)
            {
                if (work.TryTake(out var action, 100)) action();
                if (!running) break;
                var now = clock.Elapsed;
                try
                {
                    Updated?.Invoke();
                    OnUpdate((float)(now - last).TotalSeconds);
                }
                catch (Exception e) { Console.WriteLine($"[error] {e}"); }
                last = now;
                Input.EndFrame();
            }
        }
    }

    /// <summary>
    /// TouchState and the touch event args carry only positions here, whereas UrhoSharp's also give
    /// a touch ID and pressure.
    /// </summary>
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

        internal void Begin(int x, int y)
        {
            var point = new IntVector2(x, y);
            touches.Add(new TouchState { Position = point, LastPosition = point });
            TouchBegin?.Invoke(new TouchBeginEventArgs { X = x, Y = y });
        }

        internal void Move(int index, int x, int y) => touches[index].Position = new IntVector2(x, y);

        internal void End(int index)
        {
            var point = touches[index].Position;
            touches.RemoveAt(index);
            TouchEnd?.Invoke(new TouchEndEventArgs { X = point.X, Y = point.Y });
        }

        internal void EndFrame()
        {
            foreach (var touch in touches) touch.LastPosition = touch.Position;
        }
    }
}
