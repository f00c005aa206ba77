// Stand-in for the CoreGraphics namespace of the iOS platform SDK: the rectangle that 004's message
// trampolines pass by value (four floating-point fields, as on a 64-bit device).
namespace CoreGraphics
{
    /// <summary>
    /// A rectangle given by its origin and size.
    /// </summary>
    public struct CGRect
    {
        public CGRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
