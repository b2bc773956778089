using PCLStorage;
using RalroLin.Helpers;
using RalroLin.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RalroLin.Services
{
    /// <summary>
    /// Stores PDFs in one per-user folder under PCLStorage local storage. The folder name is fixed
    /// when the service is constructed.
    /// </summary>
    public class NetStandardFileProviderService : ILocalFileProvider
    {
        private readonly string _pdfFolderName;

        public NetStandardFileProviderService()
        {
            // Uses the stored user_id, or "vault" when none is stored. It is read only once, so
            // after another user signs in this instance keeps the old folder until a new one is
            // created.
            _pdfFolderName = Preferences.Get(Constants.UserId, "vault");
        }

        /// <summary>
        /// Save incoming stream to disk
        /// </summary>
        /// <param name="stream"> the stream data object</param>
        /// <param name="fileName">the file name to save this as</param>
        /// <returns></returns>
        public async Task<string> SaveFileToDisk(Stream stream, string fileName)
        {
            IFolder pdfFolder;
            // The folder is created on the first save for this user. Later saves reuse it.
            if (!await StorageHelper.IsFolderExistAsync(_pdfFolderName))
            {
                //create folder
                pdfFolder = await StorageHelper.CreateFolder(_pdfFolderName);                
            }
            else
            {
                //get folder
                pdfFolder = await FileSystem.Current.LocalStorage.GetFolderAsync(_pdfFolderName);
            }


            IFile file;

            // The whole stream is buffered in memory because SavePDF takes a byte array, so memory
            // use grows with the file size.
            using (MemoryStream ms = new MemoryStream())
            {
                await stream.CopyToAsync(ms);
                file = await StorageHelper.SavePDF(ms.ToArray(), fileName, pdfFolder);
            }


            return file.Path;
        }

        /// <summary>
        /// Save incoming byte[] to disk
        /// </summary>
        /// <param name="fileBytes">Incoming data in bytes</param>
        /// <param name="fileName">Name of the file being saved</param>
        /// <returns></returns>
        public async Task<string> SaveFileToDisk(byte[] fileBytes, string fileName)
        {
            IFolder pdfFolder;
            if (!await StorageHelper.IsFolderExistAsync(_pdfFolderName))
            {
                //create folder
                pdfFolder = await StorageHelper.CreateFolder(_pdfFolderName);
            }
            else
            {
                //get folder
                pdfFolder = await FileSystem.Current.LocalStorage.GetFolderAsync(_pdfFolderName);
            }

            var file = await StorageHelper.SavePDF(fileBytes, fileName, pdfFolder);

            return file.Path;
        }
       
        /// <summary>
        /// check to see if file exist
        /// </summary>
        /// <param name="fileName">the name of the file in question</param>
        /// <returns></returns>
        public async Task<(bool doesExist, string fileName)> FileExists(string fileName)
        {
            //check to see if pdf folder exist
            if (!await StorageHelper.IsFolderExistAsync(_pdfFolderName))
            {
               // With no folder there can be no saved file. The path is empty, not null.
               return await Task.FromResult((false, string.Empty));
            }


            var pdfFolder = await FileSystem.Current.LocalStorage.GetFolderAsync(_pdfFolderName);
            var fileExist = await StorageHelper.IsFileExistAsync(fileName, pdfFolder);

            var path = string.Empty;

            // Whenever doesExist is false, callers get an empty path.
            if(!fileExist)
                return await Task.FromResult((false, path));

            var file = await pdfFolder.GetFileAsync(fileName);
            path = file.Path;

            return await Task.FromResult((true, path));
        }
    }
}
