using System;
using System.IO;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Phone;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Start
{
    /// <summary>
    /// The platform's media service on the stand-in phone: the gallery and the document viewer are
    /// folders in the phone's data folder, and image sizes are read from the image's header.
    /// </summary>
    public class MediaService : IMediaService
    {
        /// <summary>
        /// Opens the document in the phone's viewer: its bytes are written to the given local path
        /// (or to the phone's documents folder) and the viewer prints a line. Answers an error
        /// message, or null when the document was shown.
        /// </summary>
        public string PreviewDocument(byte[] documentBytes, string fileName, string localFilePath)
        {
            try
            {
                var path = string.IsNullOrWhiteSpace(localFilePath)
                    ? Path.Combine(PhoneSettings.DataFolder, "documents", Path.GetFileName(fileName ?? "document"))
                    : localFilePath;
                if (documentBytes != null && documentBytes.Length > 0)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, documentBytes);
                }

                if (!File.Exists(path))
                {
                    return $"The document {fileName} is not on this phone.";
                }

                StandInPhone.Current?.Print($"[document] {fileName}: {path}");
                return null;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return exception.Message;
            }
        }

        /// <summary>
        /// Saves the picture to the phone's gallery (the <c>gallery</c> folder of its data folder).
        /// Answers an error message, or null when it was saved.
        /// </summary>
        public string SaveMedia(byte[] media, string filename)
        {
            if (media == null || media.Length == 0 || string.IsNullOrWhiteSpace(filename))
            {
                return "There is nothing to save.";
            }

            try
            {
                var gallery = Directory.CreateDirectory(Path.Combine(PhoneSettings.DataFolder, "gallery")).FullName;
                var path = Path.Combine(gallery, Path.GetFileName(filename));
                File.WriteAllBytes(path, media);
                StandInPhone.Current?.Print($"[gallery] saved {Path.GetFileName(path)}");
                return null;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return exception.Message;
            }
        }

        /// <summary>
        /// The width and height written in a PNG, GIF, BMP or JPEG header; an empty size for
        /// anything else.
        /// </summary>
        public Size GetImageDimensions(byte[] image)
        {
            if (image == null || image.Length < 26)
            {
                return Size.Zero;
            }

            if (image[0] == 0x89 && image[1] == (byte)'P' && image[2] == (byte)'N' && image[3] == (byte)'G')
            {
                return new Size(BigEndian(image, 16, 4), BigEndian(image, 20, 4));
            }

            if (image[0] == (byte)'G' && image[1] == (byte)'I' && image[2] == (byte)'F')
            {
                return new Size(image[6] | image[7] << 8, image[8] | image[9] << 8);
            }

            if (image[0] == (byte)'B' && image[1] == (byte)'M')
            {
                return new Size(BitConverter.ToInt32(image, 18), Math.Abs(BitConverter.ToInt32(image, 22)));
            }

            if (image[0] == 0xFF && image[1] == 0xD8)
            {
                return JpegDimensions(image);
            }

            return Size.Zero;
        }

        /// <summary>
        /// The phone has no video decoder: a video that is there gets no thumbnail and no size;
        /// one that is not there gets nothing.
        /// </summary>
        public VideoInfo GetVideoInfo(string path)
        {
            return !string.IsNullOrWhiteSpace(path) && File.Exists(path) ? new VideoInfo() : null;
        }

        /// <summary>
        /// Walks the JPEG segments to the first start-of-frame segment, which holds the height and
        /// the width.
        /// </summary>
        private static Size JpegDimensions(byte[] image)
        {
            var position = 2;
            while (position + 9 < image.Length)
            {
                if (image[position] != 0xFF)
                {
                    return Size.Zero;
                }

                var marker = image[position + 1];
                var isStartOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (isStartOfFrame)
                {
                    return new Size(BigEndian(image, position + 7, 2), BigEndian(image, position + 5, 2));
                }

                position += 2 + BigEndian(image, position + 2, 2);
            }

            return Size.Zero;
        }

        private static int BigEndian(byte[] bytes, int offset, int length)
        {
            var value = 0;
            for (var i = 0; i < length; i++)
            {
                value = value << 8 | bytes[offset + i];
            }

            return value;
        }
    }
}
