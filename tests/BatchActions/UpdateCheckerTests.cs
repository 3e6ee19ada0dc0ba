using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using BatchActions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;
using Daldevel.Sparkle;
using Daldevel.Utils;
using Xunit;

namespace Tests.BatchActions
{
    /// <summary>
    /// The update check, against appcasts served from 127.0.0.1 and the updater stand-in.
    /// </summary>
    public sealed class UpdateCheckerTests : IDisposable
    {
        /// <summary>
        /// Captured when the instance is created, before the constructor replaces the presenter.
        /// </summary>
        private readonly IErrorPresenter previousErrors = HostServices.ErrorPresenter;

        private readonly IOptions previousOptions = HostServices.Options;

        private readonly RecordedErrors errors = new RecordedErrors();

        /// <summary>
        /// Set by Serve; tests that never serve leave it null, hence the null check in Dispose.
        /// </summary>
        private LocalFeed feed;

        public UpdateCheckerTests()
        {
            HostServices.ErrorPresenter = this.errors;
        }

        private static SUUpdater Updater => SUUpdater.SharedUpdater;

        private static string NextVersion
        {
            get
            {
                // The running version with its build number raised by one, so "1.2.3" becomes
                // "1.2.4"; any revision part is dropped.
                var running = new Version(HostServices.AppInfo.PushedVersion);
                return new Version(running.Major, running.Minor, running.Build + 1).ToString();
            }
        }

        public void Dispose()
        {
            this.feed?.Dispose();
            HostServices.ErrorPresenter = this.previousErrors;
            HostServices.Options = this.previousOptions;
            UpdateFeatures.EnableNetworkFeatures = true;
            // Both feed URLs are cleared so the next test starts with no feed set.
            FeedUrls.Instance.RexexUrl = FeedUrls.Instance.SparkleUrl = string.Empty;
            ApplicationOptions.UpdaterPreferences.CheckForUpdateAtStartup = true;
        }

        [Fact]
        public void ANewerPostIsFoundAndTheUserIsAskedBeforeTheCheck()
        {
            // Two posts: an older one and one that is one build ahead of the running version.
            string url = this.Serve(Appcast("0.9", NextVersion));

            Assert.True(UpdateChecker.IsNewerVersionAvailable());

            int before = Updater.Checks.Count;
            // The scripted answer true agrees to the single yes/no question.
            using (var dialogs = new ScriptedDialogService(true))
            {
                UpdateChecker.ConfigureAndCheckForUpdates();
                Assert.Equal(new[] { "ShowYesNo: " + MsgResources.AnUpdateWasFoundBuYourFreeUpgradePeriodIsExpiredDo }, dialogs.Calls);
            }

            // Exactly one check was requested after the question, and it went to the served
            // release feed.
            Assert.Equal(new[] { "CheckForUpdates " + url }, Updater.Checks.Skip(before));
            Assert.Empty(this.errors.Logged);
        }

        [Fact]
        public void NoPostNewerThanTheRunningVersionGivesFalse()
        {
            // A post equal to the running version does not count as newer.
            this.Serve(Appcast("0.9", HostServices.AppInfo.PushedVersion));

            Assert.False(UpdateChecker.IsNewerVersionAvailable());
            Assert.Empty(this.errors.Logged);
        }

        [Fact]
        public void WithNetworkFeaturesOffTheFeedIsNotRead()
        {
            this.Serve(Appcast(NextVersion));
            UpdateFeatures.EnableNetworkFeatures = false;

            Assert.False(UpdateChecker.IsNewerVersionAvailable());
            // With network features off, no request ever reaches the feed.
            Assert.Equal(0, this.feed.Requests);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("next")]
        public void AnUnreachableOrMalformedFeedGivesFalseAndIsLogged(string version)
        {
            if (version == null)
            {
                // A free port with nothing listening makes the feed unreachable, while "next" is a
                // version string that is not a number.
                FeedUrls.Instance.RexexUrl = "http://127.0.0.1:" + FreePort() + "/";
            }
            else
            {
                this.Serve(Appcast(version));
            }

            Assert.False(UpdateChecker.IsNewerVersionAvailable());
            // Either failure gives false and logs exactly one error.
            Assert.Single(this.errors.Logged);
        }

        [Fact]
        public void DecliningTurnsTheStartupCheckOffAndChecksNothing()
        {
            this.Serve(Appcast(NextVersion));
            int before = Updater.Checks.Count;

            // Answering false declines the update.
            using (var dialogs = new ScriptedDialogService(false))
            {
                UpdateChecker.ConfigureAndCheckForUpdates();
                Assert.Single(dialogs.Calls);
            }

            // Declining turns off the check at startup and requests no check.
            Assert.False(ApplicationOptions.UpdaterPreferences.CheckForUpdateAtStartup);
            Assert.Equal(before, Updater.Checks.Count);
        }

        [Theory]
        [InlineData(false, AutoUpdateType.WithPrerelease, false)]
        [InlineData(true, AutoUpdateType.Release, true)]
        [InlineData(false, AutoUpdateType.WithPrereleaseAndDev, true)]
        public void ThePrereleaseOptionsPickTheSparkleFeed(bool usePrerelease, AutoUpdateType autoUpdate, bool sparkle)
        {
            // The release feed is the served URL and the prerelease feed is a path under it.
            string url = this.Serve(Appcast());
            FeedUrls.Instance.SparkleUrl = url + "prerelease";
            HostServices.Options = new Options { UsePrereleaseUpdates = usePrerelease, AutoUpdate = autoUpdate };

            using (new ScriptedDialogService())
            {
                UpdateChecker.ConfigureAndCheckForUpdates();
            }

            // Turning prerelease updates on, or choosing automatic updates that include dev
            // builds, selects the prerelease feed; WithPrerelease alone, with the option off,
            // keeps the release feed.
            Assert.Equal(sparkle ? url + "prerelease" : url, Updater.FeedURL.AbsoluteString);
        }

        [Fact]
        public void ACheckDoesNotReEnterAndLeavesTheNextOneFree()
        {
            int before = Updater.Checks.Count, nested = 0;
            // The handler calls CheckForUpdatesOnce again from inside the first check request, and
            // only the first time it runs.
            Action<string> again = check =>
            {
                if (nested++ == 0)
                {
                    UpdateChecker.CheckForUpdatesOnce();
                }
            };

            Updater.CheckRequested += again;
            try
            {
                UpdateChecker.CheckForUpdatesOnce();
                UpdateChecker.CheckForUpdatesOnce();
            }
            finally
            {
                Updater.CheckRequested -= again;
            }

            // The nested call adds no check while the second top-level call does, so exactly two
            // checks are recorded.
            Assert.Equal(2, Updater.Checks.Count - before);
        }

        [Fact]
        public void TheBackgroundCheckAsksTheUpdaterForABackgroundCheck()
        {
            this.Serve(Appcast("0.9"));
            int before = Updater.Checks.Count;

            UpdateChecker.RunBackgroundUpdateCheck();

            // The one recorded check is of the background kind.
            Assert.StartsWith("CheckForUpdatesInBackground", Assert.Single(Updater.Checks.Skip(before)));
        }

        private static string Appcast(params string[] versions)
        {
            // One RSS item per version, each with an enclosure carrying its sparkle:version; with
            // no versions the channel is empty.
            return "<?xml version=\"1.0\"?><rss version=\"2.0\" xmlns:sparkle=\"http://www.andymatuschak.org/xml-namespaces/sparkle\"><channel><title>Updates</title>"
                + string.Concat(versions.Select(v => "<item><enclosure url=\"update.zip\" sparkle:version=\"" + v + "\" /></item>"))
                + "</channel></rss>";
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port, which is read back and then
            // released.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Serves the appcast and points the release feed setting at it; returns its URL.
        /// </summary>
        private string Serve(string appcast)
        {
            this.feed = new LocalFeed(appcast);
            // The assignment's value is the URL, so the URL is both stored and returned.
            return FeedUrls.Instance.RexexUrl = this.feed.Url;
        }

        private sealed class RecordedErrors : IErrorPresenter
        {
            public List<Exception> Logged { get; } = new List<Exception>();

            /// <summary>
            /// LogError and ShowDetailed both add to Logged, so a test counts an error whichever
            /// way it was reported.
            /// </summary>
            public void LogError(Exception exception) => this.Logged.Add(exception);

            public void ShowDetailed(Exception exception) => this.Logged.Add(exception);
        }

        /// <summary>
        /// One text served over HTTP on 127.0.0.1, at a free port, until disposed.
        /// </summary>
        private sealed class LocalFeed : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            private readonly byte[] body;

            public LocalFeed(string text)
            {
                // The text is encoded once, and the same bytes answer every request.
                this.body = Encoding.UTF8.GetBytes(text);
                this.Url = "http://127.0.0.1:" + FreePort() + "/";
                this.listener.Prefixes.Add(this.Url);
                this.listener.Start();
                // The first accept is started here; each answer starts the next one.
                this.listener.BeginGetContext(this.Answer, null);
            }

            public string Url { get; }

            public int Requests { get; private set; }

            public void Dispose() => this.listener.Close();

            private void Answer(IAsyncResult result)
            {
                HttpListenerContext context;
                try
                {
                    // The next accept is started before the response is written, so the listener
                    // can take another request in the meantime; once Close has been called these
                    // calls throw, which ends the loop.
                    context = this.listener.EndGetContext(result);
                    this.listener.BeginGetContext(this.Answer, null);
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }

                // Counted on the listener's thread, before the body is sent.
                this.Requests++;
                context.Response.ContentType = "application/rss+xml";
                // The length is set before writing, so the body is sent with a content length.
                context.Response.ContentLength64 = this.body.Length;
                context.Response.OutputStream.Write(this.body, 0, this.body.Length);
                context.Response.Close();
            }
        }
    }
}
