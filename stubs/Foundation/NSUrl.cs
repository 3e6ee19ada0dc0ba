// Stand-in for the Mac platform binding's Foundation.NSUrl: a URL, kept as the text it was made
// from.
namespace Foundation
{
    public class NSUrl
    {
        public NSUrl(string urlString)
        {
            this.AbsoluteString = urlString;
        }

        public string AbsoluteString { get; }

        public override string ToString() => this.AbsoluteString;
    }
}
