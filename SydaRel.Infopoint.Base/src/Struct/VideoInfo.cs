/*
 * Holds a video's thumbnail bytes along with its height and width.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    public class VideoInfo
    {
        public byte[] Thumbnail { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }
    }
}
