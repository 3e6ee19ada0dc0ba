// Stand-in for the Mac platform binding's CoreGraphics.CGSize: a width and a height.
namespace CoreGraphics
{
    public struct CGSize
    {
        public CGSize(double width, double height)
        {
            this.Width = width;
            this.Height = height;
        }

        public double Height { get; }

        public double Width { get; }
    }
}
