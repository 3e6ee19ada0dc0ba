using System.Collections.ObjectModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A keyword tag, and whether it was found in the text being edited.
    /// </summary>
    public class KeywordTag
    {
        public KeywordTag(string tag, bool inText)
        {
            this.Tag = tag;
            this.InText = inText;
        }

        public bool InText { get; }

        public string Tag { get; }
    }

    public class TagCollection<T> : Collection<T>
    {
    }
}
