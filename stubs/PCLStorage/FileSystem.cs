// Stand-in for PCLStorage (FileSystem.Current.LocalStorage, IFolder, IFile): real folders and files
// under files/ in the device's data folder.
using System;
using System.IO;
using System.Threading.Tasks;
using IO = System.IO;

namespace PCLStorage
{
    /// <summary>
    /// Only ReplaceExisting exists here, unlike PCLStorage, which also has GenerateUniqueName,
    /// FailIfExists and OpenIfExists, so the create methods below ignore the option and always
    /// replace.
    /// </summary>
    public enum CreationCollisionOption { ReplaceExisting }
    public enum ExistenceCheckResult { NotFound, FileExists, FolderExists }
    public enum FileAccess { ReadAndWrite }

    public interface IFile
    {
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
    }

    public interface IFolder
    {
        string Path { get; }
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFolder> GetFolderAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
    }

    public sealed class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage
        {
            get
            {
                var data = Environment.GetEnvironmentVariable("DEVICE_DATA_DIR") is { Length: > 0 } d ? d
                    : IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalroLinDevice");
                return new DiskFolder(Directory.CreateDirectory(IO.Path.Combine(data, "files")).FullName);
            }
        }
    }

    sealed class DiskFile : IFile
    {
        public DiskFile(string path) => Path = path;
        public string Path { get; }

        /// <summary>
        /// The fileAccess argument is ignored and every stream opens for reading and writing, while
        /// PCLStorage's FileAccess also has Read.
        /// </summary>
        public Task<Stream> OpenAsync(FileAccess fileAccess) => Task.FromResult<Stream>(new FileStream(Path, FileMode.Open, IO.FileAccess.ReadWrite));
    }

    sealed class DiskFolder : IFolder
    {
        public DiskFolder(string path) => Path = path;
        public string Path { get; }
        string Child(string name) => IO.Path.Combine(Path, name);

        public Task<ExistenceCheckResult> CheckExistsAsync(string name) => Task.FromResult(
            File.Exists(Child(name)) ? ExistenceCheckResult.FileExists
            : Directory.Exists(Child(name)) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = Child(desiredName);
            if (Directory.Exists(path)) Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new DiskFolder(path));
        }

        public Task<IFolder> GetFolderAsync(string name) => Directory.Exists(Child(name))
            ? Task.FromResult<IFolder>(new DiskFolder(Child(name)))
            : Task.FromException<IFolder>(new DirectoryNotFoundException($"Directory does not exist: {Child(name)}"));

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = Child(desiredName);
            File.Create(path).Dispose();
            return Task.FromResult<IFile>(new DiskFile(path));
        }

        public Task<IFile> GetFileAsync(string name) => File.Exists(Child(name))
            ? Task.FromResult<IFile>(new DiskFile(Child(name)))
            : Task.FromException<IFile>(new FileNotFoundException($"File does not exist: {Child(name)}"));
    }
}
