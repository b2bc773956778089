// Stand-in for the Android phone: runs one UI thread, starts the Android head's launcher activity,
// takes a person's commands one a line and prints the screen after each, ending it with EndMarker.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Xamarin.Forms.Platform.Android;

namespace PhoneDevice
{
    public static class Program
    {
        public static void Main()
        {
            Console.Write(Phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                if (line.Trim().Length > 0) Console.Write(Phone.Send(line.Trim()));
            Environment.Exit(0);
        }
    }

    // Usable in-process too: Start() once, then Send(command) answers the next screen.
    public static class Phone
    {
        public const string EndMarker = "--- end of screen ---";
        public static int QuietMs = 300, CapMs = 20000;
        static UiThread ui;

        public static string Start()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Console.WriteLine($"[error] {e.ExceptionObject}");
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            ui = new UiThread();
            ui.Post(_ => ActivityThread.Start(Launcher()), null);
            return Screen();
        }

        public static string Send(string command)
        {
            var parts = command.Split(' ', 2);
            if (parts[0] == "wait") Thread.Sleep(int.TryParse(parts.ElementAtOrDefault(1), out var ms) ? ms : 1000);
            else ui.Post(_ => Commands.Execute(parts[0], parts.ElementAtOrDefault(1)?.Trim() ?? ""), null);
            return Screen();
        }

        static string Screen()
        {
            var start = Environment.TickCount64;
            while (Environment.TickCount64 - start < CapMs)
            {
                Thread.Sleep(25);
                // A screen is taken once the UI queue is empty, no HttpClient request is in flight
                // and nothing has run for QuietMs, or after CapMs at most; work on other threads
                // that does not post to the UI queue is not waited for, so its effect may show
                // only in a later screen.
                if (ui.Pending == 0 && HttpWatch.InFlight == 0 && Environment.TickCount64 - ui.LastWork >= QuietMs) break;
            }
            string text = null;
            try { ui.Invoke(() => text = Scan.Render()); }
            catch (Exception e) { Console.WriteLine($"[error] {e}"); }
            return text + EndMarker + "\n";
        }

        // The activity marked MainLauncher in an assembly next to the phone that is built on Mono.Android.
        static Type Launcher()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try { assembly = Assembly.Load(AssemblyName.GetAssemblyName(file)); } catch (Exception) { continue; }
                if (!assembly.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android")) continue;
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var launcher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (launcher != null) return launcher;
            }
            throw new InvalidOperationException("no activity with MainLauncher = true");
        }
    }

    // The UI thread: runs posted work one item at a time; the platform refreshes the display when idle.
    sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new();
        readonly Thread thread;
        public int Pending;
        public long LastWork = Environment.TickCount64;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref Pending);
            queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread) d(state);
            else Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        public void Invoke(Action action)
        {
            using var done = new ManualResetEventSlim();
            Exception error = null;
            Post(_ =>
            {
                try { action(); } catch (Exception e) { error = e; } finally { done.Set(); }
            }, null);
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Throw(error);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (d, state) in queue.GetConsumingEnumerable())
            {
                Run(() => d(state));
                // The display is refreshed only after the queue drains, not on a frame clock as on
                // a real phone.
                if (queue.Count == 0) Run(PhoneDisplay.Refresh);
                LastWork = Environment.TickCount64;
                Interlocked.Decrement(ref Pending);
            }
        }

        static void Run(Action action)
        {
            try { action(); } catch (Exception e) { Console.WriteLine($"[error] {e}"); }
        }
    }

    // Counts HTTP requests in flight, so that a screen waits for their answers.
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public static int InFlight;

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref InFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref InFlight);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}
