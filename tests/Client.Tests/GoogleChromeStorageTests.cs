/*
 * Tests GoolgeChromeStorage on a Bookmarks JSON file written into the sandbox's Chrome profile.
 * Reading must give the three roots with nested folders and dates converted from Chrome's
 * microsecond timestamps. An unknown entry type must be refused. Apply must write the tree back
 * without deleted entries and keep the previous file as a backup.
 */
using System;
using System.IO;
using System.Linq;
using VALMEBEX.Client.Adapters;
using VALMEBEX.Client.Data;
using VALMEBEX.Client.Model;
using Newtonsoft.Json.Linq;
using Xunit;
using static VALMEBEX.Client.Tests.Sandbox;

namespace VALMEBEX.Client.Tests
{
    public class GoogleChromeStorageTests
    {
        /// <summary>
        /// Single quotes stand for double quotes; WriteChromeBookmarks swaps them before writing.
        /// The checksum starts empty.
        /// </summary>
        private const string BookmarksJson = @"{ 'checksum': '', 'roots': {
            'bookmark_bar': { 'children': [
                { 'date_added': '13000000000000000', 'id': '4', 'name': 'News', 'type': 'url', 'url': 'http://example.org/news' },
                { 'children': [ { 'date_added': '0', 'id': '6', 'name': 'Deep', 'type': 'url', 'url': 'http://example.org/deep' } ],
                  'date_added': '0', 'date_modified': '13000000001000000', 'id': '5', 'name': 'Work', 'type': 'folder' } ],
              'date_added': '0', 'date_modified': '0', 'id': '1', 'name': 'Bookmarks bar', 'type': 'folder' },
            'other': { 'children': [], 'date_added': '0', 'date_modified': '0', 'id': '2', 'name': 'Other bookmarks', 'type': 'folder' },
            'synced': { 'children': [], 'date_added': '0', 'date_modified': '0', 'id': '3', 'name': 'Mobile bookmarks', 'type': 'folder' } },
          'version': 1 }";

        /// <summary>
        /// Chrome dates count microseconds from this day.
        /// </summary>
        private static readonly DateTime ChromeEpoch = new DateTime(1601, 1, 1);

        [Fact]
        public void GetBookmarks_ReadsTheThreeRootsNestedFoldersAndDates()
        {
            WriteChromeBookmarks(BookmarksJson);

            var roots = new GoolgeChromeStorage().GetBookmarks().Cast<Folder>().ToList();

            Assert.Equal(new[] { "Bookmarks bar", "Other bookmarks", "Mobile bookmarks" }, roots.Select(r => r.Name));
            var news = (Bookmark)roots[0].Children[0];
            Assert.Equal("http://example.org/news", news.Url);
            // 13000000000000000 microseconds divided by 1,000,000 gives 13000000000 seconds after
            // 1601-01-01.
            Assert.Equal(ChromeEpoch.AddSeconds(13000000000), news.Added);
            var work = (Folder)roots[0].Children[1];
            // A date_added of "0" must read as no date at all rather than as the epoch itself.
            Assert.Null(work.Added);
            Assert.Equal("Deep", work.Children.Single().Name);
            Assert.Null(work.Children.Single().Added);
        }

        [Fact]
        public void GetBookmarks_RejectsAnEntryOfUnknownType()
        {
            // Only News's type is changed, so the whole read must fail because of a single bad
            // entry.
            WriteChromeBookmarks(BookmarksJson.Replace("'name': 'News', 'type': 'url'", "'name': 'News', 'type': 'separator'"));

            var error = Assert.Throws<InvalidChromeBookmarkTypeException>(() => new GoolgeChromeStorage().GetBookmarks());
            Assert.Contains("separator", error.Message);
        }

        [Fact]
        public void Apply_WritesTheTreeWithoutDeletedBookmarksAndKeepsABackup()
        {
            var path = WriteChromeBookmarks(BookmarksJson);
            var original = File.ReadAllText(path);
            var storage = new GoolgeChromeStorage();
            var roots = storage.GetBookmarks().ToList();
            ((Folder)roots[0]).Children[0].Delete();

            storage.Apply(roots);

            // ChangeExtension turns "Bookmarks" into "Bookmarks.ab.bak", which must hold the file
            // exactly as it was before Apply.
            Assert.Equal(original, File.ReadAllText(Path.ChangeExtension(path, "ab.bak")));
            var written = JObject.Parse(File.ReadAllText(path));
            var bar = written["roots"]["bookmark_bar"];
            Assert.Equal(new[] { "Work" }, bar["children"].Select(c => (string)c["name"]));
            // Work's date_modified must be written back unchanged even though its parent's
            // children changed.
            Assert.Equal("13000000001000000", (string)bar["children"][0]["date_modified"]);
            // The checksum, empty in the input, must now be filled with a 32-character value.
            Assert.Equal(32, ((string)written["checksum"]).Length);
            // A fresh storage must read the written file back into three roots.
            Assert.Equal(3, new GoolgeChromeStorage().GetBookmarks().Count());
        }
    }
}
