// Stand-in for the Sparkle updater framework's SUUpdater (its Mac binding, Daldevel.Sparkle): the
// shared updater keeps the feed URL it is given and records each check asked of it, in order,
// instead of reading the feed and installing an update.
using System;
using System.Collections.Generic;
using Foundation;

namespace Daldevel.Sparkle
{
    public class SUUpdater
    {
        public static SUUpdater SharedUpdater { get; } = new SUUpdater();

        /// <summary>
        /// Raised as a check is asked, after it is recorded, with the check's name.
        /// </summary>
        public event Action<string> CheckRequested;

        /// <summary>
        /// The checks asked so far: "CheckForUpdates" or "CheckForUpdatesInBackground", each
        /// followed by a space and the feed URL it was asked with.
        /// </summary>
        public List<string> Checks { get; } = new List<string>();

        public NSUrl FeedURL { get; set; }

        public void CheckForUpdates(NSObject sender)
        {
            this.Record(nameof(this.CheckForUpdates));
        }

        public void CheckForUpdatesInBackground()
        {
            this.Record(nameof(this.CheckForUpdatesInBackground));
        }

        private void Record(string check)
        {
            this.Checks.Add(check + " " + this.FeedURL);
            this.CheckRequested?.Invoke(check);
        }
    }
}
