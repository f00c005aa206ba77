// Stand-in for Xam.Plugin.Media: MediaFile, a photo or video the stand-in camera took or the gallery gave.
using System;
using System.IO;

namespace Plugin.Media.Abstractions
{
    public sealed class MediaFile : IDisposable
    {
        private bool _disposed;

        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// A new stream over the file, read from the start; the caller disposes it.
        /// </summary>
        public Stream GetStream()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(MediaFile));
            }
            return new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }
}
