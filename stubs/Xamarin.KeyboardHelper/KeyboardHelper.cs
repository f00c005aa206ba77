// Stand-in for Xamarin.KeyboardHelper's KeyboardHelper: keeps the app's choice of whether a tap
// outside an entry hides the keyboard; with no on-screen keyboard there is nothing more to do.
namespace Xamarin.KeyboardHelper
{
    public static class KeyboardHelper
    {
        /// <summary>
        /// Whether a tap outside an entry hides the keyboard.
        /// </summary>
        public static bool HideKeyboardOnTapEnabled { get; set; } = true;
    }
}
