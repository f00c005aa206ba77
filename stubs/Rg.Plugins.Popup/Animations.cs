// Stand-in for Rg.Plugins.Popup's animations: the settings a popup page's XAML gives (there is no screen to animate).
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom,
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>Durations (milliseconds) and easings of a popup's appearance and disappearance.</summary>
    public abstract class BaseAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;

        public uint DurationOut { get; set; } = 200;

        [TypeConverter(typeof(EasingTypeConverter))]
        public Easing EasingIn { get; set; } = Easing.Linear;

        [TypeConverter(typeof(EasingTypeConverter))]
        public Easing EasingOut { get; set; } = Easing.Linear;

        public bool HasBackgroundAnimation { get; set; } = true;
    }

    /// <summary>A popup that grows from <see cref="ScaleIn"/> and shrinks to <see cref="ScaleOut"/>.</summary>
    public class ScaleAnimation : BaseAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Center;

        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Center;

        public double ScaleIn { get; set; } = 0.8;

        public double ScaleOut { get; set; } = 0.8;
    }
}
