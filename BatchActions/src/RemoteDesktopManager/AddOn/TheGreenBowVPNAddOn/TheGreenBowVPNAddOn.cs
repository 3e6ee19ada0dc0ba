/*
 * Registers TheGreenBow VPN as a VPN add-on, supplying its name, description, ID and images from
 * resources. The path properties always return an empty string, and GetConnections always returns
 * a new empty list whatever its arguments. Nothing here locates the client, reads its connections
 * or starts a VPN.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;
using Core.Graphics;

namespace RemoteDesktopManager.AddOn.TheGreenBowVPNAddOn
{
    public class TheGreenBowVPNAddOn : BaseVPNAddOn3
    {
        public static string ADDON_ID = "49E6BA24-6BAE-41CD-A015-5D5A05711C7B";
        static string APPLICATION_NAME = "TheGreenBow VPN";

        #region Configuration

        /// <summary>
        /// This property and the three path properties below are constants: callers always receive
        /// string.Empty, never null.
        /// </summary>
        public static string ApplicationPath
        {
            get
            {
                return string.Empty;
            }
        }

        public static string InstallationPath
        {
            get
            {
                return string.Empty;
            }
        }

        public static string TempConnectionPath
        {
            get
            {
                return string.Empty;
            }
        }

        public static string TempFileName
        {
            get
            {
                return string.Empty;
            }
        }

        public override string AddOnDescription
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Properties.MsgResources.TheGreenBowVPNAddOnDescription;
            }
        }

        public override Guid AddOnID
        {
            // Built anew from a fixed string on each access, so every call yields an equal Guid.
            get { return new Guid("c4ec0b8d-6555-4101-8309-ab4f18ba4e60"); }
        }

        public override IImage LargeImage
        {
            get
            {
                return Resources.VPNTheGreenBowVPNLarge;
            }
        }

        public override string Name
        {
            get { return Daldevel.RemoteDesktopManager.Properties.MsgResources.TheGreenBowVPNAddOnName; }
        }

        public override IImage SmallImage
        {
            get
            {
                return Resources.VPNTheGreenBowVPNSmall;
            }
        }
        #endregion

        #region VPN Configuration

        /// <summary>
        /// Ignores both encryptedPassword and forceRefresh. Each call allocates a fresh empty list,
        /// so a caller that adds to the result does not affect later calls.
        /// </summary>
        public static List<string> GetConnections(string encryptedPassword, bool forceRefresh)
        {
            return new List<string>();
        }

        #endregion
    }
}
