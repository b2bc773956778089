// Stand-in for Mono.Android's Android.Content (Context, Intent) and Android.Content.PM (Permission, ConfigChanges).
using System;

namespace Android.Content
{
    public class Context : Java.Lang.Object { }

    public class Intent : Java.Lang.Object
    {
        /// <summary>
        /// Only the target class is kept; packageContext is ignored.
        /// </summary>
        public Intent(Context packageContext, Type type) => Type = type;
        internal Type Type { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 1, ScreenLayout = 2, UiMode = 4, ScreenSize = 8, SmallestScreenSize = 16 }
}
