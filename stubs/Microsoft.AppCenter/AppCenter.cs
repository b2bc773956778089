// Stand-in for Microsoft.AppCenter (Crashes, Analytics): appends each report to appcenter.log in
// the device's data folder and prints it as one line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.AppCenter
{
    static class AppCenterLog
    {
        static readonly object Gate = new object();

        internal static void Write(string line)
        {
            var dir = Environment.GetEnvironmentVariable("DEVICE_DATA_DIR") is { Length: > 0 } d ? d
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalroLinDevice");
            Directory.CreateDirectory(dir);
            lock (Gate) File.AppendAllText(Path.Combine(dir, "appcenter.log"), $"{DateTimeOffset.Now:o} {line}{Environment.NewLine}");
            Console.WriteLine(line);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception) =>
            AppCenterLog.Write($"[crashes] {exception.GetType().Name}: {exception.Message.ReplaceLineEndings(" ")}");
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Unlike the SDK, where properties is optional and may be null, a null dictionary throws
        /// here from Select; the event is only logged, never sent.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties) =>
            AppCenterLog.Write($"[appcenter] event {name} {{{string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"))}}}".ReplaceLineEndings(" "));
    }
}
