using Core.Graphics;
using Daldevel.Utils;

namespace BatchActions
{
    /// <summary>
    /// The addresses the program reads, and the language of its pages, from the settings file
    /// (elements Language, SparkleUrl and RexexUrl). No address is built in.
    /// </summary>
    public class FeedUrls
    {
        public static DefaultImages Default { get; } = new DefaultImages();

        public static FeedUrls Instance { get; } = ApplicationOptions.Load<FeedUrls>();

        public string Language { get; set; } = "en";

        /// <summary>
        /// The update feed (a Sparkle appcast) of releases; empty until the settings name one.
        /// </summary>
        public string RexexUrl { get; set; } = string.Empty;

        /// <summary>
        /// The update feed that also carries prereleases; empty until the settings name one.
        /// </summary>
        public string SparkleUrl { get; set; } = string.Empty;

        /// <summary>
        /// The update feeds of the Mac program.
        /// </summary>
        public static class Mac
        {
            public static string REXEX_URL => Instance.RexexUrl;

            public static string SPARKLE_URL => Instance.SparkleUrl;
        }
    }

    /// <summary>
    /// The images shown for an entry whose own image cannot be had; blank placeholders, as the
    /// art is not part of these sources.
    /// </summary>
    public class DefaultImages
    {
        public IImage CustomImageFallback { get; } = DImage.Blank(16, 16);

        public IImage PlaceholderImage { get; } = DImage.Blank(16, 16);

        public IImage UnknownImage { get; } = DImage.Blank(16, 16);
    }
}
