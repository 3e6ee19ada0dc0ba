using System;
using System.Text;

using Daldevel.RemoteDesktopManager.Properties;
using System.Resources;

#if __MACOS__
    using AppKit;
    using Foundation;
#endif

namespace BatchActions
{
    public static class UrlLauncher
    {
        public static readonly string LookupText01 = StringTable.GetString(924882);
        public static readonly string LookupText02 = StringTable.GetString(924893);
        public static readonly string DefaultTarget = StringTable.GetString(924916);
        public static readonly string LookupText04 = StringTable.GetString(924931);
        public static readonly string LookupText05 = StringTable.GetString(924960);
        public static readonly string LookupText06 = StringTable.GetString(924969);
        public static readonly string LookupText07 = StringTable.GetString(924978);
        public static readonly string LookupText08 = StringTable.GetString(924987);
        public static readonly string LookupText09 = StringTable.GetString(924996);
        public static readonly string LookupText10 = StringTable.GetString(925021);
        public static readonly string LookupText11 = StringTable.GetString(925046);
        public static readonly string LookupText12 = StringTable.GetString(925095);

        public static string BuildUrl(string url)
        {
            return BuildUrl(url, DefaultTarget);
        }

        public static string BuildUrl(string url, string relativePathId) 
        {
            if (relativePathId == null) {
                relativePathId = DefaultTarget;
			}
        
            string id = url;
            string path = string.Empty;

            if (url.Contains(StringTable.GetString(9801))) {
                var parts = url.Split(new string[] { StringTable.GetString(9801) }, 2, StringSplitOptions.None);
                id = parts[0];
                path = StringTable.GetString(9801) + parts[1];
            }
            
            return string.Format(StringTable.GetString(924769), id, relativePathId, FeedUrls.Instance.Language, path);
        }
        
        public static void OpenUrl(string url) {
            OpenUrl(url, null);
        }

        public static void OpenUrl(string url, string relativePathId) 
        {
            if (string.IsNullOrEmpty(url)) {
                return;
            }
                
            url = BuildUrl(url, relativePathId);

            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception e)
            {
                ErrorLogger.AddManagedExceptionIfNotLoaded(e);
                HostServices.DialogService.Show(MsgResources.UnableToOpenTheUrl + url, false);
            }
        }
    }
}
