// Stand-in for ZXing.Net.Mobile.Forms' ZXingDefaultOverlay: the scanner's overlay as plain
// Xamarin.Forms views (its two texts as labels and the flash button as a button), so it shows and
// taps without a renderer.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Texts above and below the scanning area and an optional flash button.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty TopTextProperty =
            BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public static readonly BindableProperty BottomTextProperty =
            BindableProperty.Create(nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public static readonly BindableProperty ShowFlashButtonProperty =
            BindableProperty.Create(nameof(ShowFlashButton), typeof(bool), typeof(ZXingDefaultOverlay), false);

        public ZXingDefaultOverlay()
        {
            var topLabel = new Label { VerticalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Center };
            topLabel.SetBinding(Label.TextProperty, new Binding(nameof(TopText), source: this));

            var bottomLabel = new Label { VerticalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.Center };
            bottomLabel.SetBinding(Label.TextProperty, new Binding(nameof(BottomText), source: this));

            var flashButton = new Button { Text = "Flash", HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };
            flashButton.SetBinding(IsVisibleProperty, new Binding(nameof(ShowFlashButton), source: this));
            flashButton.Clicked += (sender, e) => FlashButtonClicked?.Invoke(flashButton, e);

            // All three views share the grid's one cell here, with no rows and none of the shaded
            // boxes the library's overlay draws around the scanning area; the texts and the button
            // still bind and raise the event as there.
            Children.Add(topLabel);
            Children.Add(bottomLabel);
            Children.Add(flashButton);
        }

        public event EventHandler FlashButtonClicked;

        public string TopText
        {
            get => (string)GetValue(TopTextProperty);
            set => SetValue(TopTextProperty, value);
        }

        public string BottomText
        {
            get => (string)GetValue(BottomTextProperty);
            set => SetValue(BottomTextProperty, value);
        }

        public bool ShowFlashButton
        {
            get => (bool)GetValue(ShowFlashButtonProperty);
            set => SetValue(ShowFlashButtonProperty, value);
        }
    }
}
