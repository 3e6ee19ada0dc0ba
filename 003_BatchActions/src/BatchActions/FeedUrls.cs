using Daldevel.Utils;

namespace BatchActions
{
    /// <summary>
    /// The addresses the program reads, and the language of its pages, from the settings file
    /// (elements Language, SparkleUrl and RexexUrl). No address is built in.
    /// </summary>
    public class FeedUrls
    {
        public static FeedUrls Instance { get; } = ApplicationOptions.Load<FeedUrls>();

        public string Language { get; set; } = "en";
    }
}
