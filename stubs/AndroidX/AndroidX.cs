// Stand-in for AndroidX (AppCompatActivity, ActivityCompat, ContextCompat): the phone grants every permission asked for.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat
    {
        internal static readonly HashSet<string> Granted = new();

        public static Permission CheckSelfPermission(Context context, string permission)
        {
            lock (Granted) return Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        // The permission prompt covers the activity (OnPause); once granted, Android delivers the result and resumes it.
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = new Permission[permissions.Length];
            Array.Fill(results, Permission.Granted);
            lock (Granted) foreach (var p in permissions) Granted.Add(p);
            Console.WriteLine($"[permission] granted {string.Join(", ", permissions)}");
            ActivityThread.Post(() =>
            {
                activity.Pause();
                activity.OnRequestPermissionsResult(requestCode, permissions, results);
                activity.Resume();
            });
        }
    }
}
