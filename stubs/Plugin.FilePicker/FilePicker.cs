// Stand-in for Xamarin.Plugin.FilePicker: CrossFilePicker. Picking a file gives the newest file in the phone's
// files folder (PhoneSettings.FilesFolder), or null when there is none, as when the user cancels.
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;
using Xamarin.Essentials;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string fileName, byte[] dataArray)
        {
            FileName = fileName;
            DataArray = dataArray;
        }

        public string FileName { get; }

        public byte[] DataArray { get; }
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new FilesFolderPicker();
    }

    internal sealed class FilesFolderPicker : IFilePicker
    {
        /// <summary>
        /// The allowed types are the phone's document type names; the stand-in offers whatever the folder holds.
        /// </summary>
        public async Task<FileData> PickFile(string[] allowedTypes = null)
        {
            var newest = PhoneSettings.NewestFile(PhoneSettings.FilesFolder);
            if (newest == null)
            {
                return null;
            }
            return new FileData(newest.Name, await File.ReadAllBytesAsync(newest.FullName));
        }
    }
}
