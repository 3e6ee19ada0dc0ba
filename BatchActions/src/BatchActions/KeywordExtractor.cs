/*
 * Parses hashtag keywords into KeywordTag values. The pattern "#" followed by word characters or
 * hyphens matches each tag, and removing "#" leaves the bare name. A lone "#" therefore yields an
 * empty name. ExtractTags flags every parsed tag. ExtractTagsForConnections merges the input tags
 * with the tags already on the given entries, keeping each name once, compared without regard to
 * case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;

namespace BatchActions
{
    public static class KeywordExtractor
    {
        public static KeywordTag[] ExtractTags(string keywords)
        {
            string[] tagsArray = Regex.Matches(keywords, @"#[\w-]*")
                .Cast<Match>()
                .Select(t => t.Value.Replace("#", string.Empty))
                .ToArray();

            var keywordTags = new List<KeywordTag>();

            foreach (var tag in tagsArray)
            {
                keywordTags.Add(new KeywordTag(tag, true));
            }

            return keywordTags.ToArray();
        }

        public static TagCollection<KeywordTag> ExtractTagsForConnections(string keywords, Connection[] connections)
        {
            // A null keywords string makes Regex.Matches throw ArgumentNullException.
            string[] tags = Regex.Matches(keywords, @"#[\w-]*")
                .Cast<Match>()
                .Select(t => t.Value.Replace("#", string.Empty))
                .ToArray();

            var tagNames = new List<string>();

            var keywordTags = new TagCollection<KeywordTag>();

            // Null entries are skipped. The first spelling seen of a name is the one kept.
            foreach (var conn in connections)
            {
                if (conn == null)
                    continue;

                string[] connectionTags = Regex.Matches(conn.MetaInformation.Keywords, @"#[\w-]*")
                    .Cast<Match>()
                    .Select(t => t.Value.Replace("#", string.Empty))
                    .ToArray();

                foreach (var connectionTag in connectionTags)
                {
                    if (!tagNames.Contains(connectionTag, System.StringComparer.InvariantCultureIgnoreCase))
                    {
                        tagNames.Add(connectionTag);
                    }
                }
            }
          
            // Input tags are added after the existing ones, so existing tags come first in the
            // result.
            foreach (var tag in tags)
            {
                if (!tagNames.Contains(tag, System.StringComparer.InvariantCultureIgnoreCase))
                {
                    tagNames.Add(tag);
                }
            }

            foreach (var tag in tagNames)
            {
                // The flag is whether the name is among the parsed input tags, using the default
                // case-sensitive string comparison.
                keywordTags.Add(new KeywordTag(tag, tags.Contains(tag)));
            }

          
            return keywordTags;
        }
    }
}
