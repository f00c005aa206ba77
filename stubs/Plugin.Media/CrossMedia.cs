// Stand-in for Xam.Plugin.Media: CrossMedia and its camera and gallery. Taking or picking returns the newest file
// in the phone's camera folder (PhoneSettings.CameraFolder), or null when there is none, as when the user cancels.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsPickPhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);

        Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null);

        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);

        Task<MediaFile> PickVideoAsync();
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new CameraFolderMedia();
    }

    internal sealed class CameraFolderMedia : IMedia
    {
        public bool IsCameraAvailable => true;

        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult(NewestFile());
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return Task.FromResult(NewestFile());
        }

        /// <summary>
        /// The newest file as the only one picked, or null when the folder is empty.
        /// </summary>
        public Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null)
        {
            var file = NewestFile();
            return Task.FromResult(file == null ? null : new List<MediaFile> { file });
        }

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options)
        {
            return Task.FromResult(NewestFile());
        }

        public Task<MediaFile> PickVideoAsync()
        {
            return Task.FromResult(NewestFile());
        }

        private static MediaFile NewestFile()
        {
            var newest = PhoneSettings.NewestFile(PhoneSettings.CameraFolder);
            return newest == null ? null : new MediaFile(newest.FullName);
        }
    }
}
