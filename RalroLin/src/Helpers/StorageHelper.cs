using System.IO;
using System.Threading.Tasks;
using PCLStorage;

namespace RalroLin.Helpers
{
    /// <summary>
    /// Folder and file operations on PCLStorage's local storage.
    /// </summary>
    public static class StorageHelper
    {
        public static async Task<bool> IsFolderExistAsync(string folderName)
        {
            return await FileSystem.Current.LocalStorage.CheckExistsAsync(folderName) == ExistenceCheckResult.FolderExists;
        }

        public static Task<IFolder> CreateFolder(string folderName)
        {
            return FileSystem.Current.LocalStorage.CreateFolderAsync(folderName, CreationCollisionOption.ReplaceExisting);
        }

        /// <summary>
        /// Writes the bytes to the named file in the folder, replacing a file of that name.
        /// </summary>
        public static async Task<IFile> SavePDF(byte[] bytes, string fileName, IFolder folder)
        {
            var file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
            using (Stream stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
            {
                await stream.WriteAsync(bytes, 0, bytes.Length);
            }
            return file;
        }

        public static async Task<bool> IsFileExistAsync(string fileName, IFolder folder)
        {
            return await folder.CheckExistsAsync(fileName) == ExistenceCheckResult.FileExists;
        }
    }
}
