/*
 * Tests keyword tag extraction, country lookup by name and code, help URL building and opening,
 * and sending keys by their labels. The URL test puts a ScriptedDialogService in place to capture
 * the failure message. The key tests count CGEvent.Posted before each call, so only their own
 * events are checked. Unmapped keys are checked in the error log file.
 */
using System.IO;
using System.Linq;
using BatchActions;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Xunit;

namespace Tests.BatchActions
{
    /// <summary>
    /// Keywords, countries, help URLs and key sending.
    /// </summary>
    public class UtilityJobTests
    {
        /// <summary>
        /// Builds an entry with nothing set but its keywords text, which is all the tag tests read.
        /// </summary>
        private static Connection Entry(string keywords) => new Connection { MetaInformation = { Keywords = keywords } };

        [Fact]
        public void ExtractsKeywordTagsFromText()
        {
            // A lone trailing '#' still yields a tag, with empty text.
            KeywordTag[] tags = KeywordExtractor.ExtractTags("#web server #db-1 #");

            Assert.Equal(new[] { "web", "db-1", string.Empty }, tags.Select(t => t.Tag).ToArray());
            Assert.All(tags, t => Assert.True(t.InText));
        }

        [Fact]
        public void TagsForEntriesComeFirstWithoutCaseDuplicatesAndAreMarkedOnlyWhenInTheText()
        {
            // The null entry in the middle is skipped and adds no tags.
            var tags = KeywordExtractor.ExtractTagsForConnections("#Web #new", new[] { Entry("#web #db"), null, Entry("#DB #linux") });

            // Entry tags come first in the order they are met. '#DB' adds nothing after '#db', and
            // the text's '#Web' adds nothing after 'web', so only 'new' is appended.
            Assert.Equal(new[] { "web", "db", "linux", "new" }, tags.Select(t => t.Tag).ToArray());
            // 'web' also appears in the text but stays false, because the entry's tag is kept
            // instead of the text's.
            Assert.Equal(new[] { false, false, false, true }, tags.Select(t => t.InText).ToArray());
        }

        [Fact]
        public void LooksUpCountriesByNameAndByCode()
        {
            string code = CountryCatalog.GetCodeByName(BusinessResources.CountryCanada);

            // The expected code comes from the string table, not from a written literal.
            Assert.Equal(StringTable.GetString(925134), code);
            Assert.Equal(BusinessResources.CountryCanada, CountryCatalog.GetNameByCode(code));
            // A lowercased name gives the same code, so lookup by name ignores case.
            Assert.Equal(code, CountryCatalog.GetCodeByName(BusinessResources.CountryCanada.ToLower()));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("Atlantis")]
        public void UnknownCountriesGiveEmptyText(string input)
        {
            // Null, empty and unknown input all give an empty string rather than null.
            Assert.Equal(string.Empty, CountryCatalog.GetCodeByName(input));
            Assert.Equal(string.Empty, CountryCatalog.GetNameByCode(input));
        }

        [Fact]
        public void BuildsHelpUrlsFromTheTable()
        {
            // The URL pattern is a hidden string, so the URL shows its id.
            Assert.Equal(StringTable.GetString(924769), UrlLauncher.BuildUrl("topic"));
        }

        [Fact]
        public void OpeningNoUrlDoesNothingAndAFailedOpenIsReported()
        {
            using (var dialogs = new ScriptedDialogService())
            {
                UrlLauncher.OpenUrl(string.Empty);
                Assert.Empty(dialogs.Calls);

                UrlLauncher.OpenUrl("topic");
                // 'topic' fails to open, and the reported message ends with the URL built from the
                // table rather than with 'topic' itself.
                Assert.Equal(new[] { "Show: " + MsgResources.UnableToOpenTheUrl + StringTable.GetString(924769) }, dialogs.Calls);
            }
        }

        [Fact]
        public void SendsAKeyByItsLabel()
        {
            // CGEvent.Posted is shared by all tests, so only the events after this count are
            // examined.
            int before = CGEvent.Posted.Count;

            KeySequenceSender.SendKeys("{down}");
            KeySequenceSender.SendKeys("DOWN");
            KeySequenceSender.SendKeys("Spacebar");

            // Only key-down events are kept, so any key-up events do not double the list.
            var keys = CGEvent.Posted.Skip(before).Where(e => e.KeyDown).Select(e => (VirtualKeyCode)e.VirtualKey).ToArray();
            // Braces and case are ignored, and 'Spacebar' maps to SPACE.
            Assert.Equal(new[] { VirtualKeyCode.DOWN, VirtualKeyCode.DOWN, VirtualKeyCode.SPACE }, keys);
        }

        [Fact]
        public void UnmappedLabelsAreLoggedAsGiven()
        {
            int before = CGEvent.Posted.Count;

            KeySequenceSender.SendKeys("{f17}");
            KeySequenceSender.SendKeys("Hyper");

            // Unmapped labels post no event at all.
            Assert.Equal(before, CGEvent.Posted.Count);
            string log = File.ReadAllText(ErrorLogger.LogFilePath);
            // The log keeps the label exactly as passed, braces included.
            Assert.Contains("Key Not Mapped:  {f17}", log);
            Assert.Contains("Key Not Mapped:  Hyper", log);
        }
    }
}
