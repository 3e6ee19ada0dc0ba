/*
 * Decides whether to offer an update, then hands the actual check to the shared Sparkle updater.
 * Both public entry points first clear ForceUpdate and probe the feed with
 * IsNewerVersionAvailable. If a newer version exists but the upgrade code is invalid, they ask the
 * user, and a No turns off startup checks and stops. ConfigureAndCheckForUpdates also picks the
 * updater's feed URL and runs a foreground check behind a reentrancy flag.
 * RunBackgroundUpdateCheck starts a background check instead.
 */
using Daldevel.Resources;
using System;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.Utils;
using Foundation;
using AppKit;
using System.IO;
using Daldevel.Sparkle;
using System.Windows.Forms;

namespace BatchActions
{
    public static class UpdateChecker
    {
        /// <summary>
        /// Set only while CheckForUpdatesOnce runs, so a nested call during the updater's check
        /// returns at once.
        /// </summary>
        private static bool _isChecking = false;

        public static void CheckForUpdatesOnce()
        {
            if (_isChecking)
                return;

            _isChecking = true;
            try
            {
                _CheckForUpdates();
            }
            finally
            {
                // Cleared in finally so the flag cannot stay set if the call throws and block
                // every later check.
                _isChecking = false;
            }
        }

        public static void ConfigureAndCheckForUpdates()
        {
            // Any one of the three settings selects the prerelease feed; e.g. a beta license with
            // default options still gets SPARKLE_URL.
            var sparkle = HostServices.Options.UsePrereleaseUpdates ||
                          HostServices.License.IsBeta ||
                          HostServices.Options.AutoUpdate == Daldevel.RemoteDesktopManager.AutoUpdateType.WithPrereleaseAndDev;

            SUUpdater.SharedUpdater.FeedURL = new NSUrl(sparkle ? FeedUrls.Mac.SPARKLE_URL : FeedUrls.Mac.REXEX_URL);

            ApplicationOptions.UpdaterPreferences.ForceUpdate = false;
            // The probe reads REXEX_URL directly, independent of the feed just assigned to the
            // updater.
            if (IsNewerVersionAvailable())
            {
                if (!HostServices.License.IsUpgradeCodeValid())
                {
                    if (!HostServices.DialogService.ShowYesNo(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnUpdateWasFoundBuYourFreeUpgradePeriodIsExpiredDo, false, MessageBoxIcon.Question))
                    {
                        // Declining disables startup checks and skips the updater; a valid upgrade
                        // code or a Yes falls through to the check.
                        ApplicationOptions.UpdaterPreferences.CheckForUpdateAtStartup = false;
                        return;
                    }
                }
            }
            CheckForUpdatesOnce();
        }

        public static void RunBackgroundUpdateCheck()
        {
            ApplicationOptions.UpdaterPreferences.ForceUpdate = false;
            if (IsNewerVersionAvailable())
            {
                if (!HostServices.License.IsUpgradeCodeValid())
                {
                    if (!HostServices.DialogService.ShowYesNo(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnUpdateWasFoundBuYourFreeUpgradePeriodIsExpiredDo, false, MessageBoxIcon.Question))
                    {
                        ApplicationOptions.UpdaterPreferences.CheckForUpdateAtStartup = false;
                        return;
                    }
                }
            }

            _CheckForUpdatesInBackground();
        }

        public static bool IsNewerVersionAvailable()
        {
            try
            {
                var request = (HttpWebRequest)HttpWebRequest.Create(new Uri(FeedUrls.Mac.REXEX_URL));

                request.KeepAlive = false;
                // Timeout is in milliseconds, so a request that gets no response is abandoned
                // after five seconds.
                request.Timeout = 5000;
                if (!UpdateFeatures.EnableNetworkFeatures)
                    return false;
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        if (responseStream != null)
                        {
                            var xmlReader = XmlReader.Create(responseStream);

                            // Advances to the channel element; if the document ends without one,
                            // no update is reported.
                            while (xmlReader.LocalName != "channel")
                            {
                                if (!xmlReader.Read())
                                    return false;
                            }

                            // Sets a static used by Appcast serialization so the sparkle prefix in
                            // the feed resolves.
                            Appcast.XmlSerializerNamespaces = new XmlSerializerNamespaces(new[] { new XmlQualifiedName("sparkle", "http://www.andymatuschak.org/xml-namespaces/sparkle") });

                            var serializer = XmlSerializerFactory.GetSerializer(typeof(Appcast), null);

                            var result = serializer.Deserialize(xmlReader.ReadSubtree()) as Appcast;
                            // PushedVersion must parse as a Version; a malformed string throws and
                            // ends up in the catch, returning false.
                            var version = new Version(HostServices.AppInfo.PushedVersion);

                            // With installed version 2.1.0, posts 2.0.5 and 2.2.0 leave one match,
                            // so the method returns true.
                            var updates = result.UpdatePosts.Where(x => x.Detail.Version > version).ToArray();
                            return !ArrayUtils.IsNullOrEmpty(updates);
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Network, parse and version errors are all logged and reported as no update
                // available.
                HostServices.ErrorPresenter.LogError(ex);
                return false;
            }
        }

        static void _CheckForUpdates()
        {
            try
            {
                // The NSObject fills the sender argument that the updater's check action takes.
                SUUpdater.SharedUpdater.CheckForUpdates(new NSObject());
            }
            catch (Exception ex)
            {
                // Logged without rethrowing, so a failed check does not reach
                // CheckForUpdatesOnce's caller.
                ErrorLogger.LogError(ex, false);
            }
        }

        static void _CheckForUpdatesInBackground()
        {
            // Not wrapped in the _isChecking flag, so it runs independently of
            // CheckForUpdatesOnce.
            SUUpdater.SharedUpdater.CheckForUpdatesInBackground();
        }
    }
}
