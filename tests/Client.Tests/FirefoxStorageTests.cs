/*
 * Tests FirefoxStorage against a places.sqlite that Sandbox builds in a temporary profile. The
 * tests cover how the root folders and their children are read, how a folder's Children list keeps
 * Parent links in step, how Apply deletes marked rows, and the error raised when the schema does
 * not match. Each test rebuilds the profile, so no state carries over between them.
 */
using System;
using System.Linq;
using VALMEBEX.Client.Adapters;
using VALMEBEX.Client.Model;
using Xunit;
using static VALMEBEX.Client.Tests.Sandbox;

namespace VALMEBEX.Client.Tests
{
    public class FirefoxStorageTests
    {
        [Fact]
        public void GetBookmarks_ReadsTheThreeRootsInPositionOrderWithoutPlaceEntries()
        {
            // Parents 2, 3, 4 and 5 are the Menu, Toolbar, Tags and Other roots from Sandbox's
            // schema. Row 12 has a place: address, and row 15 sits under Tags.
            CreateFirefoxProfile(
                FirefoxBookmark(10, 2, 1, "Second", "http://example.org/second"),
                FirefoxBookmark(11, 2, 0, "First", "http://example.org/first"),
                FirefoxBookmark(12, 2, 2, "Recent", "place:sort=8"),
                FirefoxFolder(13, 3, 0, "Work"),
                FirefoxBookmark(14, 13, 0, "Deep", "http://example.org/deep"),
                FirefoxBookmark(15, 4, 0, "Tagged", "http://example.org/tagged"));

            var roots = new FirefoxStorage().GetBookmarks().Cast<Folder>().ToList();

            Assert.Equal(new[] { "Menu", "Toolbar", "Other" }, roots.Select(r => r.Name));
            // Ordered by the position column, not by insertion order: First has position 0
            // although it was inserted after Second.
            Assert.Equal(new[] { "First", "Second" }, roots[0].Children.Select(c => c.Name));
            var deep = (Bookmark)((Folder)roots[1].Children.Single()).Children.Single();
            Assert.Equal("http://example.org/deep", deep.Url);
            // Sandbox gives every row the guid "guid" followed by its id.
            Assert.Equal("guid14", deep.Guid);
            Assert.Equal(@"Root\Toolbar\Work", deep.GetLocation());
            // Other is empty although "Tagged" exists, because it lives under the Tags root, which
            // is not among the three roots read.
            Assert.Empty(roots[2].Children);
        }

        [Fact]
        public void Children_KeepParentsInStepWhenAnItemIsReplacedOrCleared()
        {
            CreateFirefoxProfile(FirefoxBookmark(10, 2, 0, "First", "http://example.org/first"));
            var storage = new FirefoxStorage();
            var menu = (Folder)storage.GetBookmarks().First();
            var first = menu.Children.Single();
            // A bookmark created on the same storage but never loaded from the database.
            var second = new Bookmark(storage) { Name = "Second" };

            // Replacing through the indexer must clear the old item's Parent and set the new
            // item's Parent.
            menu.Children[0] = second;
            Assert.Null(first.Parent);
            Assert.Equal(@"Root\Menu", second.GetLocation());
            // Assigning the item already in that slot must not clear its Parent as if it were
            // being replaced.
            menu.Children[0] = second;
            Assert.Same(menu, second.Parent);
            menu.Children.Clear();
            Assert.Null(second.Parent);
        }

        [Fact]
        public void Apply_DeletesOnlyTheBookmarksMarkedDeleted()
        {
            var places = CreateFirefoxProfile(
                FirefoxFolder(10, 2, 0, "News"),
                FirefoxBookmark(11, 10, 0, "Keep", "http://example.org/keep"),
                FirefoxBookmark(12, 10, 1, "Drop", "http://example.org/drop"));
            var storage = new FirefoxStorage();
            var roots = storage.GetBookmarks().ToList();
            var news = (Folder)((Folder)roots[0]).Children.Single();
            // Delete only marks the bookmark; the database changes only when Apply runs.
            news.Children.Single(c => c.Name == "Drop").Delete();

            storage.Apply(roots);

            // Reads the table directly, so the check does not depend on FirefoxStorage reading its
            // own writes.
            var titles = Query(places, "SELECT title FROM moz_bookmarks WHERE parent = 10").Rows.Cast<System.Data.DataRow>().Select(r => (string)r["title"]);
            Assert.Equal(new[] { "Keep" }, titles);
        }

        [Fact]
        public void GetBookmarks_FailsWithSqLitesMessageOnAForeignDatabase()
        {
            var places = CreateFirefoxProfile();
            // Without the roots table, the SQLite error text must reach the caller inside an
            // InvalidOperationException.
            Query(places, "DROP TABLE moz_bookmarks_roots");

            var error = Assert.Throws<InvalidOperationException>(() => new FirefoxStorage().GetBookmarks());
            Assert.Contains("no such table: moz_bookmarks_roots", error.Message);
        }
    }
}
