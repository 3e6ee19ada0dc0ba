/*
 * Holds the program's shared images as static read-only fields, each made once when the class is
 * first used, so every caller gets the same instance. The fields come in Small and Large pairs
 * that registries and add-ons take together: ServiceLocator pairs GroupFolderSmall with
 * GroupFolderLarge for groups, and the VMRC add-on returns the SessionVMwareVmrcConsole pair as
 * its own images.
 */
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The program's images. The art is not part of these sources: each is a blank placeholder
    /// (16 by 16 pixels for a small image, 32 by 32 for a large one).
    /// </summary>
    public static class ImageResources
    {
        public static readonly IImage BatchActionConvertPuttyRebexToDaldevelTerminalLarge = DImage.Blank(32, 32);

        public static readonly IImage BatchActionConvertPuttyRebexToDaldevelTerminalSmall = DImage.Blank(16, 16);

        public static readonly IImage ContactDefaultLarge = DImage.Blank(32, 32);

        public static readonly IImage ContactDefaultSmall = DImage.Blank(16, 16);

        public static readonly IImage CredentialDefaultLarge = DImage.Blank(32, 32);

        public static readonly IImage CredentialDefaultSmall = DImage.Blank(16, 16);

        public static readonly IImage DashboardSessionLarge = DImage.Blank(32, 32);

        public static readonly IImage DashboardSessionSmall = DImage.Blank(16, 16);

        /// <summary>
        /// Shared by the DataEntry connection type and the Account data entry descriptor in
        /// ServiceLocator, so both show the same image.
        /// </summary>
        public static readonly IImage DataEntryAccountLarge = DImage.Blank(32, 32);

        public static readonly IImage DataEntryAccountSmall = DImage.Blank(16, 16);

        public static readonly IImage DocumentDefaultLarge = DImage.Blank(32, 32);

        public static readonly IImage DocumentDefaultSmall = DImage.Blank(16, 16);

        public static readonly IImage DocumentVisioLarge = DImage.Blank(32, 32);

        public static readonly IImage DocumentVisioSmall = DImage.Blank(16, 16);

        /// <summary>
        /// Shared by ConnectionType.Group and GroupConnectionType.Folder in ServiceLocator.
        /// </summary>
        public static readonly IImage GroupFolderLarge = DImage.Blank(32, 32);

        public static readonly IImage GroupFolderSmall = DImage.Blank(16, 16);

        public static readonly IImage GroupRootLarge = DImage.Blank(32, 32);

        public static readonly IImage GroupRootSmall = DImage.Blank(16, 16);

        public static readonly IImage MacroScriptSessionToolLarge = DImage.Blank(32, 32);

        public static readonly IImage MacroScriptSessionToolSmall = DImage.Blank(16, 16);

        public static readonly IImage RibbonTemplateGroupLarge = DImage.Blank(32, 32);

        public static readonly IImage RibbonTemplateGroupSmall = DImage.Blank(16, 16);

        public static readonly IImage SessionAddOnLarge = DImage.Blank(32, 32);

        public static readonly IImage SessionAddOnSmall = DImage.Blank(16, 16);

        /// <summary>
        /// Has no Small partner; the VMRC add-on shows it on its own in the login dialog of
        /// ConnectExternal.
        /// </summary>
        public static readonly IImage SessionVMWareConsoleLarge = DImage.Blank(32, 32);

        public static readonly IImage SessionVMwareVmrcConsoleLarge = DImage.Blank(32, 32);

        public static readonly IImage SessionVMwareVmrcConsoleSmall = DImage.Blank(16, 16);

        public static readonly IImage StatusConnectedLarge = DImage.Blank(32, 32);

        public static readonly IImage StatusConnectedSmall = DImage.Blank(16, 16);

        /// <summary>
        /// Used by ServiceLocator for ConnectionType.VPN, separately from the images that VPN
        /// add-ons supply for their own entries.
        /// </summary>
        public static readonly IImage VPNCustomLarge = DImage.Blank(32, 32);

        public static readonly IImage VPNCustomSmall = DImage.Blank(16, 16);
    }
}
