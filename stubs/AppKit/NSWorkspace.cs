// Stand-in for the Mac platform binding's AppKit.NSWorkspace: the icons of file types are the
// operating system's art, so each icon is a blank 32 by 32 image.
using System.Drawing;

namespace AppKit
{
    public class NSWorkspace
    {
        public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();

        public NSImage IconForFile(string fullPath)
        {
            return new NSImage(new Bitmap(32, 32));
        }
    }
}
