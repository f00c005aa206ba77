// Stand-in for SignaturePad.Forms' SignaturePadView: a pad to sign on, with its stroke settings. There is no touch
// screen, so nothing is ever signed: the pad shows its prompt.
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// A pad to sign on.
    /// </summary>
    public class SignaturePadView : ContentView
    {
        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(SignaturePadView), 2d);

        public static readonly BindableProperty PromptTextProperty =
            BindableProperty.Create(nameof(PromptText), typeof(string), typeof(SignaturePadView), string.Empty);

        public static readonly BindableProperty PromptTextColorProperty =
            BindableProperty.Create(nameof(PromptTextColor), typeof(Color), typeof(SignaturePadView), Color.Gray);

        public SignaturePadView()
        {
            var promptLabel = new Label { VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Center };
            promptLabel.SetBinding(Label.TextProperty, new Binding(nameof(PromptText), source: this));
            promptLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(PromptTextColor), source: this));
            Content = promptLabel;
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public double StrokeWidth
        {
            get => (double)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        /// <summary>
        /// Shown while nothing is signed.
        /// </summary>
        public string PromptText
        {
            get => (string)GetValue(PromptTextProperty);
            set => SetValue(PromptTextProperty, value);
        }

        public Color PromptTextColor
        {
            get => (Color)GetValue(PromptTextColorProperty);
            set => SetValue(PromptTextColorProperty, value);
        }
    }
}
