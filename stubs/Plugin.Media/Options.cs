// Stand-in for Xam.Plugin.Media: the options of taking and picking photos and videos. The stand-in camera keeps
// the files as they are in the phone's camera folder, so these only carry what the app asks for.
namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full
    }

    public enum CameraDevice
    {
        Rear,
        Front
    }

    public enum MediaPickerModalPresentationStyle
    {
        FullScreen
    }

    public enum VideoQuality
    {
        High
    }

    public class PickMediaOptions
    {
        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }

        public PhotoSize PhotoSize { get; set; }

        public int CompressionQuality { get; set; } = 100;

        public bool RotateImage { get; set; }

        public bool SaveMetaData { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        public bool AllowCropping { get; set; }

        public bool SaveToAlbum { get; set; }

        public CameraDevice DefaultCamera { get; set; }

        public bool SaveMetaData { get; set; }

        public int CompressionQuality { get; set; } = 100;

        public PhotoSize PhotoSize { get; set; }

        public bool RotateImage { get; set; }
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public VideoQuality Quality { get; set; }
    }
}
