// Stand-in for the Mac platform binding's Foundation.NSObject: the base object that the Sparkle
// updater's calls take as their sender. It holds nothing.
namespace Foundation
{
    public class NSObject
    {
    }
}
