/*
 * Saves a stream or byte array to local storage under a file name, and checks whether a named file
 * exists.
 */
using System.IO;
using System.Threading.Tasks;

namespace RalroLin.Interfaces
{
    public interface ILocalFileProvider
    {
        Task<string> SaveFileToDisk(Stream stream, string fileName);

        Task<string> SaveFileToDisk(byte[] fileBytes, string fileName);

        Task<(bool doesExist, string fileName)> FileExists(string fileName);
    }
}
