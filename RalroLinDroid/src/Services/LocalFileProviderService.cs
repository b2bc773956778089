/*
 * Saves downloaded files into a hidden per-user folder on external storage and checks whether a
 * file is there. The folder is a dot followed by the stored user id, with "pdfjs" as the fallback.
 * For example, user "abc" gives the folder ".abc".
 */
using System.IO;
using System.Threading.Tasks;
using Android.OS;
using RalroLin.Interfaces;
using Xamarin.Essentials;

namespace RalroLin.Droid.Services
{
    public class LocalFileProviderService : ILocalFileProvider
    {
        private readonly string _rootDir;
        public LocalFileProviderService()
        {
            string userId = Preferences.Get(Constants.UserId, "pdfjs");

            _rootDir = Path.Combine(Environment.ExternalStorageDirectory.Path, "." + userId);

        }

        public async Task<string> SaveFileToDisk(Stream pdfStream, string fileName)
        {
            // The folder is created lazily on first save; an existing file with the same name is
            // overwritten.
            if (!Directory.Exists(_rootDir))
            {
                Directory.CreateDirectory(_rootDir);
            }

            string filePath = Path.Combine(_rootDir, fileName);

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The whole stream is buffered in memory before being written in one call.
                await pdfStream.CopyToAsync(memoryStream);
                File.WriteAllBytes(filePath, memoryStream.ToArray());
            }

            return filePath;
        }

        public Task<string> SaveFileToDisk(byte[] fileBytes, string fileName)
        {
            if (!Directory.Exists(_rootDir))
            {
                Directory.CreateDirectory(_rootDir);
            }

            string filePath = Path.Combine(_rootDir, fileName);

            File.WriteAllBytes(filePath, fileBytes);

            return Task.FromResult(filePath);
        }

        public Task<(bool, string)> FileExists(string fileName)
        {
            string filePath = Path.Combine(_rootDir, fileName);

            // The path is returned even when the file is missing, so callers know where it would
            // be saved.
            return Task.FromResult((File.Exists(filePath), filePath));
        }
    }
}
