/*
 * Represents one media attachment in a message thread. The caller sets the type flags and paths,
 * then calls LoadMedia. It downloads the bytes from MediaPath, reports progress into ProgressValue
 * and saves the file at MediaPathLocal. It then builds Image for images, or a Thumbnail for videos
 * through IMediaService. Loading stays true while this runs. Changes to Loading, ProgressValue,
 * Image, Thumbnail and ShowVideo raise PropertyChanged for bound views.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Threading.Tasks;

    using Xamarin.Essentials;
    using Xamarin.Forms;

    using SydaRel.Infopoint.Base;
    using SydaRel.Infopoint.Mobile.Core;
    using SydaRel.Infopoint.Mobile.Interfaces;

    public class MessageMediaViewModel : INotifyPropertyChanged
    {
        private bool _loading;

        private bool _showVideo;

        private double _progressValue;

        private ImageSource _image;

        private ImageSource _thumbnail;

        public bool IsAudio { get; set; }

        public bool IsDocument { get; set; }

        public bool IsImage { get; set; }

        public bool IsVideo { get; set; }

        public string MessageId { get; set; }

        public string MediaInfo { get; set; }

        public int MediaId { get; set; }

        public string MediaPath { get; set; }

        public string MediaPathLocal { get; set; }

        public double MediaHeight { get; set; }

        public double MediaWidth { get; set; }

        public double MediaWidthScaled { get; set; }

        public byte[] MediaBytes { get; set; }

        public byte[] ThumbnailBytes { get; set; }

        /// <summary>
        /// MediaPath and MediaPathLocal must be set beforehand. Progress&lt;double&gt; posts each
        /// report to the context it was created on, so ProgressValue updates reach the view from
        /// the calling thread.
        /// </summary>
        public async Task LoadMedia(IMediaService mediaService)
        {
            Loading = true;

            var client = new ServiceClient();
            var progress = new Progress<double>(percent =>
            {
                ProgressValue = percent;
            });
            var bytes = await client.GetMediaAsync(MediaPath,
                progress);

            this.MediaBytes = bytes;
            if (this.MediaBytes != null)
            {
                // Writes the file only when the download returned bytes. The video branch reads
                // this local file, so the write must come before GetVideoInfo.
                File.WriteAllBytes(MediaPathLocal, MediaBytes);
            }

            if (IsImage)
            {
                // The factory builds a fresh stream each time the image source is read, so the
                // image can be loaded more than once.
                Image = ImageSource.FromStream(() =>
                {
                    var ms = new MemoryStream(MediaBytes);
                    ms.Seek(0,
                        SeekOrigin.Begin);
                    return ms;
                });
            }
            else if (IsVideo)
            {
                // Thumbnail is set only when the media service returns a non-empty thumbnail.
                // Otherwise Thumbnail and ThumbnailBytes keep their earlier values.
                var info = mediaService.GetVideoInfo(MediaPathLocal);
                if (info?.Thumbnail?.Length > 0)
                {
                    this.ThumbnailBytes = info.Thumbnail;
                    Thumbnail = ImageSource.FromStream(() =>
                    {
                        var ms = new MemoryStream(info.Thumbnail);
                        ms.Seek(0,
                            SeekOrigin.Begin);
                        return ms;
                    });
                }
            }

            Loading = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ShowVideo
        {
            get
            {
                return this._showVideo;
            }
            set
            {
                _showVideo = value;
                NotifyPropertyChanged("ShowVideo");
            }
        }

        public bool Loading
        {
            get
            {
                return this._loading;
            }
            set
            {
                _loading = value;
                NotifyPropertyChanged("Loading");
            }
        }

        public double ProgressValue
        {
            get
            {
                return this._progressValue;
            }
            set
            {
                _progressValue = value;
                NotifyPropertyChanged("ProgressValue");
            }
        }

        public ImageSource Image
        {
            get
            {
                return this._image;
            }
            set
            {
                _image = value;
                NotifyPropertyChanged("Image");
            }
        }

        public ImageSource Thumbnail
        {
            get
            {
                return this._thumbnail;
            }
            set
            {
                _thumbnail = value;
                NotifyPropertyChanged("Thumbnail");
            }
        }

        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }
    }
}
