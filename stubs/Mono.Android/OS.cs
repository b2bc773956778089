// Stand-in for Mono.Android's Android.OS (Bundle, Environment) and Android.Manifest.Permission.
using System.IO;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public static class Environment
    {
        // The phone's shared storage: "sdcard" in the device's data folder.
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var data = System.Environment.GetEnvironmentVariable("DEVICE_DATA_DIR");
                if (string.IsNullOrEmpty(data))
                    data = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "RalroLinDevice");
                return new Java.IO.File(Path.Combine(data, "sdcard"));
            }
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
        }
    }
}
