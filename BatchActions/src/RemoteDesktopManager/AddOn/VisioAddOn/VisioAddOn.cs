/*
 * Declares a document-category session add-on for Visio files. It gives the host its name,
 * description, ID, search keywords and images, and reports that both embedded and external opening
 * are supported. The class holds only these metadata overrides and defines no connection or launch
 * method of its own.
 */
using System;
using System.Xml.Serialization;


using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using Foundation;
using Daldevel.Native;
using System.Security.Principal;
using Daldevel.RemoteDesktopManager.Managers;
using Core.Graphics;

namespace RemoteDesktopManager.AddOn.VisioAddOn
{
	public class VisioAddOn : BaseSessionAddOn3
	{
        public static string ADDON_ID = "4EBE8603-5FD8-4601-A829-7CB24667F191";

		#region Configuration
		public override string AddOnDescription
		{
			get
			{
				return Daldevel.RemoteDesktopManager.Properties.MsgResources.VisioAddOnDescription;
			}
		}

        public override Guid AddOnID
		{
			get { return new Guid("a72782a4-8359-4b9f-956b-e88a7bb9143f"); }
		}

        /// <summary>
        /// A new array is returned on each access, so a caller that changes it does not affect
        /// later reads; both keywords are lower case.
        /// </summary>
        public override string[] Keywords
        {
            get
            {
                return new[] { "visio", "document" };
            }
        }

        public override SessionAddOnConnectionCategory ConnectionCategory
        {
            get
            {
                return SessionAddOnConnectionCategory.Documents;
            }
        }

        public override IImage LargeImage
		{
			get
			{
                return ImageResources.DocumentVisioLarge;
            }
		}

        public override string Name
		{
			get { return Daldevel.RemoteDesktopManager.Properties.MsgResources.VisioAddOnName; }
		}

        public override IImage SmallImage
		{
			get
			{
                return ImageResources.DocumentVisioSmall;
            }
		}

        /// <summary>
        /// SupportEmbedded and SupportExternal both return true, so either way of opening is
        /// offered for this add-on.
        /// </summary>
        public override bool SupportEmbedded
        {
            get
            {
                return true;
            }
        }

		public override bool SupportExternal
		{
			get
			{
				return true;
			}
		}
		#endregion
	}
}
