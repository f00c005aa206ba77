// Stand-in for Prism.Forms' DialogLayout: the XAML properties a dialog view sets on its root.
using Xamarin.Forms;

namespace Prism.Services.Dialogs
{
    /// <summary>
    /// Size of the dialog relative to the screen, and whether a tap beside it closes it. Without a screen
    /// these are settings only.
    /// </summary>
    public static class DialogLayout
    {
        public static readonly BindableProperty RelativeWidthRequestProperty =
            BindableProperty.CreateAttached("RelativeWidthRequest", typeof(double), typeof(DialogLayout), 0d);

        public static readonly BindableProperty RelativeHeightRequestProperty =
            BindableProperty.CreateAttached("RelativeHeightRequest", typeof(double), typeof(DialogLayout), 0d);

        public static readonly BindableProperty CloseOnBackgroundTappedProperty =
            BindableProperty.CreateAttached("CloseOnBackgroundTapped", typeof(bool), typeof(DialogLayout), false);

        public static double GetRelativeWidthRequest(BindableObject bindable)
        {
            return (double)bindable.GetValue(RelativeWidthRequestProperty);
        }

        public static void SetRelativeWidthRequest(BindableObject bindable, double value)
        {
            bindable.SetValue(RelativeWidthRequestProperty, value);
        }

        public static double GetRelativeHeightRequest(BindableObject bindable)
        {
            return (double)bindable.GetValue(RelativeHeightRequestProperty);
        }

        public static void SetRelativeHeightRequest(BindableObject bindable, double value)
        {
            bindable.SetValue(RelativeHeightRequestProperty, value);
        }

        public static bool GetCloseOnBackgroundTapped(BindableObject bindable)
        {
            return (bool)bindable.GetValue(CloseOnBackgroundTappedProperty);
        }

        public static void SetCloseOnBackgroundTapped(BindableObject bindable, bool value)
        {
            bindable.SetValue(CloseOnBackgroundTappedProperty, value);
        }
    }
}
