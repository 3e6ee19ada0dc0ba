using System;
using Foundation;

namespace Daldevel.Utils
{
	/// <summary>
	/// Framework Utilities
	/// </summary>
	public static class ApplicationUtils
	{
		/// <summary>
		/// Cache for the process; null until first read, after which preferences are not queried
		/// again.
		/// </summary>
		private static Guid? applicationInstallUniqueID;
		
		public static Guid ApplicationInstallUniqueID
		{
			get
			{
				if (!applicationInstallUniqueID.HasValue) {
					// On Mac, ApplicationInstallUniqueID should be permanent once it has been generated, it shouldn't be regenerated between every run.
					string installId = NSUserDefaults.StandardUserDefaults.StringForKey("DaldevelInstallID");
					if (installId == null) {
						installId = Guid.NewGuid().ToString().ToLower();
						NSUserDefaults.StandardUserDefaults.SetString(installId, "DaldevelInstallID");
					}
					// new Guid throws FormatException if the stored string is not a valid GUID,
					// and nothing catches it.
					applicationInstallUniqueID = new Guid(installId);
				}
				return applicationInstallUniqueID.Value;
			}
		}
	}
}
