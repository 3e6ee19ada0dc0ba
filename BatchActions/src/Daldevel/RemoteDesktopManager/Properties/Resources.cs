using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The program's images. The art is not part of these sources: each is a blank placeholder
    /// (16 by 16 pixels for a small image, 32 by 32 for a large one).
    /// </summary>
    public static class Resources
    {
        public static readonly IImage AddOnMissingLarge = DImage.Blank(32, 32);

        public static readonly IImage AddOnMissingSmall = DImage.Blank(16, 16);

        public static readonly IImage DataEntrySmall = DImage.Blank(16, 16);

        public static readonly IImage GroupLarge = DImage.Blank(32, 32);

        public static readonly IImage GroupSmall = DImage.Blank(16, 16);

        public static readonly IImage SecureCRTLarge = DImage.Blank(32, 32);

        public static readonly IImage SecureCRTSmall = DImage.Blank(16, 16);

        public static readonly IImage VMRCTemplate = DImage.Blank(32, 32);

        public static readonly IImage VPNTheGreenBowVPNLarge = DImage.Blank(32, 32);

        public static readonly IImage VPNTheGreenBowVPNSmall = DImage.Blank(16, 16);
    }
}
