// Stand-in for Mono.Android's Android.App: Activity and its lifecycle, Application.Context, [Activity], and ActivityThread,
// the phone's activity manager (device hook: Start, Current).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void StartActivity(Intent intent)
        {
            ActivityThread.Start(intent.Type);
            // The caller is finished right after the next activity starts, whereas Android drops a
            // NoHistory activity from its stack once the user leaves it.
            if (GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Finish();
        }

        public void Finish() => ActivityThread.Finish(this);

        /// <summary>
        /// OnCreate always gets null, so no saved state is ever restored, and no OnStop or
        /// OnRestart exists in this lifecycle.
        /// </summary>
        internal void Create() { OnCreate(null); OnStart(); OnResume(); }
        internal void Pause() => OnPause();
        internal void Resume() => OnResume();
        internal void Destroy() => OnDestroy();
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public static class ActivityThread
    {
        static readonly List<Activity> stack = new();

        public static Activity Current => stack.Count == 0 ? null : stack[^1];

        // Pauses the foreground activity, then creates the new one and runs OnCreate(null), OnStart(), OnResume().
        public static Activity Start(Type activityType)
        {
            Current?.Pause();
            var activity = (Activity)Activator.CreateInstance(activityType);
            stack.Add(activity);
            activity.Create();
            return activity;
        }

        internal static void Finish(Activity activity)
        {
            var top = activity == Current;
            if (top) activity.Pause();
            if (!stack.Remove(activity)) return;
            if (top) Current?.Resume();
            activity.Destroy();
        }

        // Lifecycle calls Android makes later go to the UI thread's SynchronizationContext when one is set.
        internal static void Post(Action action)
        {
            if (SynchronizationContext.Current is { } context) context.Post(_ => action(), null);
            else action();
        }
    }
}
