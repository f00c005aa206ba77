// Stand-in for SignaturePad.Forms' SignaturePadView: there is no touch screen, so the strokes are
// handed in through Strokes or Points (by the phone stand-in or a test); GetImageStreamAsync draws
// them, in StrokeColor and StrokeWidth on white, into a PNG image, or answers null while the pad is
// blank. The prompt shows as a label while nothing is signed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using StandIn.Imaging;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// The image formats a signature can be given out in.
    /// </summary>
    public enum SignatureImageFormat
    {
        Png,
        Jpeg
    }

    /// <summary>
    /// A pad to sign on.
    /// </summary>
    public class SignaturePadView : ContentView
    {
        private const int ImageMargin = 10;

        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(SignaturePadView), 2d);

        public static readonly BindableProperty PromptTextProperty =
            BindableProperty.Create(nameof(PromptText), typeof(string), typeof(SignaturePadView), string.Empty);

        public static readonly BindableProperty PromptTextColorProperty =
            BindableProperty.Create(nameof(PromptTextColor), typeof(Color), typeof(SignaturePadView), Color.Gray);

        private readonly List<Point[]> _strokes = new List<Point[]>();
        private readonly Label _promptLabel;

        public SignaturePadView()
        {
            _promptLabel = new Label { VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Center };
            _promptLabel.SetBinding(Label.TextProperty, new Binding(nameof(PromptText), source: this));
            _promptLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(PromptTextColor), source: this));
            Content = _promptLabel;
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

        /// <summary>
        /// The strokes signed, each a line through its points in pad coordinates.
        /// </summary>
        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get => _strokes.Select(stroke => (IEnumerable<Point>)stroke).ToList();
            set
            {
                _strokes.Clear();
                foreach (var stroke in value ?? Enumerable.Empty<IEnumerable<Point>>())
                {
                    var points = stroke?.ToArray() ?? Array.Empty<Point>();
                    if (points.Length > 0)
                    {
                        _strokes.Add(points);
                    }
                }

                _promptLabel.IsVisible = IsBlank;
            }
        }

        /// <summary>
        /// All points signed; setting it signs them as one stroke.
        /// </summary>
        public IEnumerable<Point> Points
        {
            get => _strokes.SelectMany(stroke => stroke).ToList();
            set => Strokes = value == null ? null : new[] { value };
        }

        public bool IsBlank => _strokes.Count == 0;

        /// <summary>
        /// Wipes the pad.
        /// </summary>
        public void Clear()
        {
            Strokes = null;
        }

        /// <summary>
        /// The signature as a PNG image, or null while the pad is blank.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat imageFormat)
        {
            if (imageFormat != SignatureImageFormat.Png)
            {
                throw new NotSupportedException("The stand-in signature pad gives out PNG images only.");
            }

            if (IsBlank)
            {
                return Task.FromResult<Stream>(null);
            }

            return Task.FromResult<Stream>(new MemoryStream(DrawPng()));
        }

        private byte[] DrawPng()
        {
            var allPoints = _strokes.SelectMany(stroke => stroke).ToList();
            double radius = Math.Max(0.5, StrokeWidth / 2);
            double left = allPoints.Min(point => point.X) - radius - ImageMargin;
            double top = allPoints.Min(point => point.Y) - radius - ImageMargin;
            int width = Math.Min(2000, (int)Math.Ceiling(allPoints.Max(point => point.X) + radius + ImageMargin - left) + 1);
            int height = Math.Min(2000, (int)Math.Ceiling(allPoints.Max(point => point.Y) + radius + ImageMargin - top) + 1);

            var rgb = Enumerable.Repeat((byte)255, width * height * 3).ToArray();
            var strokeColor = StrokeColor.IsDefault ? Color.Black : StrokeColor;
            var ink = new[] { (byte)(strokeColor.R * 255), (byte)(strokeColor.G * 255), (byte)(strokeColor.B * 255) };

            foreach (var stroke in _strokes)
            {
                for (int index = 0; index < stroke.Length; index++)
                {
                    var from = stroke[index];
                    var to = index + 1 < stroke.Length ? stroke[index + 1] : from;
                    double length = Math.Max(Math.Abs(to.X - from.X), Math.Abs(to.Y - from.Y));
                    int steps = Math.Max(1, (int)Math.Ceiling(length));
                    for (int step = 0; step <= steps; step++)
                    {
                        double x = from.X + (to.X - from.X) * step / steps - left;
                        double y = from.Y + (to.Y - from.Y) * step / steps - top;
                        StampDisc(rgb, width, height, x, y, radius, ink);
                    }
                }
            }

            return PngImageWriter.WriteRgb(width, height, rgb);
        }

        private static void StampDisc(byte[] rgb, int width, int height, double centreX, double centreY, double radius, byte[] ink)
        {
            int firstX = Math.Max(0, (int)Math.Floor(centreX - radius));
            int lastX = Math.Min(width - 1, (int)Math.Ceiling(centreX + radius));
            int firstY = Math.Max(0, (int)Math.Floor(centreY - radius));
            int lastY = Math.Min(height - 1, (int)Math.Ceiling(centreY + radius));
            for (int y = firstY; y <= lastY; y++)
            {
                for (int x = firstX; x <= lastX; x++)
                {
                    double dx = x + 0.5 - centreX;
                    double dy = y + 0.5 - centreY;
                    if (dx * dx + dy * dy <= radius * radius)
                    {
                        int offset = (y * width + x) * 3;
                        rgb[offset] = ink[0];
                        rgb[offset + 1] = ink[1];
                        rgb[offset + 2] = ink[2];
                    }
                }
            }
        }
    }
}
