namespace Core.Graphics
{
    /// <summary>
    /// An image of the program, whatever the platform keeps its pixels in.
    /// </summary>
    public interface IImage
    {
        int Height { get; }

        string ImageName { get; set; }

        int Width { get; }

        IImage Copy();
    }
}
