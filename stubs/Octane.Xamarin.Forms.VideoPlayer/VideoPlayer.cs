// Stand-in for Octane.Xamarin.Forms.VideoPlayer's VideoPlayer, VideoSource and FillMode: a view that
// keeps its source and playing options. Nothing is decoded or played; the source's address is what a
// screen (the phone stand-in) can show.
using global::Xamarin.Forms;

namespace Octane.Xamarin.Forms.VideoPlayer
{
    /// <summary>
    /// How the video fills the view.
    /// </summary>
    public enum FillMode
    {
        Resize,
        ResizeAspect,
        ResizeAspectFill
    }

    /// <summary>
    /// Where a video comes from.
    /// </summary>
    public abstract class VideoSource
    {
        /// <summary>
        /// A video in a file, or at an address.
        /// </summary>
        public static VideoSource FromFile(string file)
        {
            return new FileVideoSource(file);
        }
    }

    /// <summary>
    /// A video in a file, or at an address.
    /// </summary>
    public sealed class FileVideoSource : VideoSource
    {
        public FileVideoSource(string file)
        {
            File = file;
        }

        public string File { get; }

        public override string ToString()
        {
            return File;
        }
    }

    /// <summary>
    /// A view that plays a video.
    /// </summary>
    public class VideoPlayer : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null);

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), false);

        public static readonly BindableProperty DisplayControlsProperty =
            BindableProperty.Create(nameof(DisplayControls), typeof(bool), typeof(VideoPlayer), true);

        public static readonly BindableProperty FillModeProperty =
            BindableProperty.Create(nameof(FillMode), typeof(FillMode), typeof(VideoPlayer), FillMode.ResizeAspect);

        public VideoSource Source
        {
            get => (VideoSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Whether playing starts as soon as the source is set.
        /// </summary>
        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool DisplayControls
        {
            get => (bool)GetValue(DisplayControlsProperty);
            set => SetValue(DisplayControlsProperty, value);
        }

        public FillMode FillMode
        {
            get => (FillMode)GetValue(FillModeProperty);
            set => SetValue(FillModeProperty, value);
        }
    }
}
