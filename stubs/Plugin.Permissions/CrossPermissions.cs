// Stand-in for Plugin.Permissions (CrossPermissions): the device grants a permission when it is
// requested; granted ones are kept in permissions.txt in the device's data folder.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus { Denied, Granted, Unknown }
    public enum Permission { Storage }
}

namespace Plugin.Permissions
{
    public class StoragePermission { }

    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current => CrossPermissions.Current;
        static readonly object Gate = new object();

        static string FilePath()
        {
            var dir = Environment.GetEnvironmentVariable("DEVICE_DATA_DIR") is { Length: > 0 } d ? d
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalroLinDevice");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "permissions.txt");
        }

        static bool IsGranted(string name)
        {
            lock (Gate) return File.Exists(FilePath()) && File.ReadAllLines(FilePath()).Contains(name);
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() =>
            Task.FromResult(IsGranted(typeof(T).Name) ? PermissionStatus.Granted : PermissionStatus.Denied);

        // Android shows a rationale only after the user refused once; this device never refuses.
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public Task<PermissionStatus> RequestPermissionAsync<T>()
        {
            var name = typeof(T).Name;
            if (!IsGranted(name))
            {
                lock (Gate) File.AppendAllLines(FilePath(), new[] { name });
                Console.WriteLine($"[permissions] {name} granted");
            }
            return Task.FromResult(PermissionStatus.Granted);
        }

        // The Android activity hands on permission results; requests here complete at once.
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults) { }
    }
}
