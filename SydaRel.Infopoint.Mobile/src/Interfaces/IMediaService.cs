/*
 * Platform media contract for previewing and saving byte content and for reading image dimensions
 * and video details.
 */
using Xamarin.Forms;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Mobile.Interfaces
{
    public interface IMediaService
    {
        string PreviewDocument(byte[] documentBytes, string fileName, string localFilePath);

        string SaveMedia(byte[] media, string filename);

        Size GetImageDimensions(byte[] image);

        VideoInfo GetVideoInfo(string path);
    }
}
