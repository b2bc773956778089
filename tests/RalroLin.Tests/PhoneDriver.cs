using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace RalroLin.Tests
{
    // The phone stand-in (stubs/Device) as a person uses it: one process, commands on stdin, one
    // screen (ending with the end marker) back for each; the server stand-in runs in this process.
    public sealed class Phone : IDisposable
    {
        const string EndMarker = "--- end of screen ---";
        static readonly string DeviceDll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
            "../../../../../stubs/Device/bin", new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name, "net10.0/Device.dll"));

        readonly Process process;
        readonly StringBuilder all = new StringBuilder();
        public string DataDir { get; }
        public string Url { get; }
        /// <summary>What the last command printed: stand-in lines, then the screen.</summary>
        public string Screen { get; private set; }
        /// <summary>Everything the phone printed since it started.</summary>
        public string Output => all.ToString();

        public Phone(string url, string dataDir = null)
        {
            Url = url;
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "ralrolin-phone-" + Guid.NewGuid().ToString("N"));
            var info = new ProcessStartInfo("dotnet", $"\"{DeviceDll}\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            info.Environment["DEVICE_DATA_DIR"] = DataDir;
            info.Environment["RALROLIN_API_URL"] = url;
            process = Process.Start(info);
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (all) all.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            Screen = Read();
        }

        string Read()
        {
            var screen = new StringBuilder();
            var reader = process.StandardOutput;
            var line = reader.ReadLineAsync();
            while (line.Wait(TimeSpan.FromSeconds(60)) && line.Result != null)
            {
                lock (all) all.AppendLine(line.Result);
                if (line.Result == EndMarker) return screen.ToString();
                screen.AppendLine(line.Result);
                line = reader.ReadLineAsync();
            }
            throw new InvalidOperationException("the phone stopped answering:\n" + Output);
        }

        public string Do(string command)
        {
            process.StandardInput.WriteLine(command);
            return Screen = Read();
        }

        /// <summary>Runs each command in turn; answers the last screen.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands) Do(command);
            return Screen;
        }

        /// <summary>Shows the screen again until it holds the text (work can outlast a screen).</summary>
        public string WaitFor(string text, int seconds = 20)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!Screen.Contains(text) && DateTime.Now < until)
            {
                Do("wait 300");
            }
            Assert.True(Screen.Contains(text), $"no \"{text}\" on the screen:\n{Output}");
            return Screen;
        }

        /// <summary>From the campaign cards (a new phone) to the library, signed in.</summary>
        public string SignIn(string user = "ama.mensah", string password = "reader2021")
        {
            Do("swipe 7", "ok", $"type Username {user}", $"type Password {password}", "tap Login");
            return WaitFor("PDFLibraryPage");
        }

        public void Dispose()
        {
            try
            {
                process.StandardInput.WriteLine("quit");
                if (!process.WaitForExit(5000)) process.Kill(true);
            }
            catch (Exception) { }
        }
    }
}
