/*
 * Tests MainViewModel end to end over the sandbox's Firefox profile. The first test checks the
 * list of browsers offered. The second runs Scan against a LocalServer, reads the violations, then
 * runs Fix and queries places.sqlite to see which bookmarks remain.
 */
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using VALMEBEX.Client.Adapters;
using VALMEBEX.Client.Engine;
using VALMEBEX.Client.ViewModels;
using Xunit;
using static VALMEBEX.Client.Tests.Sandbox;

namespace VALMEBEX.Client.Tests
{
    public class MainViewModelTests
    {
        [Fact]
        public void Browsers_HoldsTheInstalledBrowserAndThePortablePlaceholderLast()
        {
            CreateFirefoxProfile();

            var browsers = new MainViewModel().Browsers;

            // One detected browser plus the AddPortableBrowserViewModel entry, which must come
            // last.
            Assert.Equal(2, browsers.Count);
            Assert.Equal("Mozilla Firefox", browsers[0].Name);
            Assert.IsType<FirefoxStorage>(browsers[0].Storage);
            Assert.NotNull(browsers[0].StartScan);
            Assert.IsType<AddPortableBrowserViewModel>(browsers[1]);
        }

        [Fact]
        public async Task ScanThenFix_RemovesBrokenAndDuplicateBookmarksKeepingTheFirst()
        {
            using (var server = new LocalServer())
            {
                // First and Second share an address in different roots; Gone answers 404 and Fine
                // answers 200.
                var places = CreateFirefoxProfile(
                    FirefoxBookmark(10, 2, 0, "First", server.Prefix + "ok"),
                    FirefoxBookmark(11, 3, 0, "Second", server.Prefix + "ok"),
                    FirefoxBookmark(12, 5, 0, "Gone", server.Prefix + "missing"),
                    FirefoxBookmark(13, 5, 1, "Fine", server.Prefix + "fine"));
                var viewModel = new MainViewModel();

                // Scan is awaited, so Violations must be complete once it returns.
                await viewModel.Scan(viewModel.Browsers[0]);

                var duplicates = viewModel.Violations.OfType<DuplicateViolation>().Single();
                Assert.Same(ViolationCode.AddressDuplicates, duplicates.Code);
                Assert.Equal(new[] { "First", "Second" }, duplicates.Duplicates.Select(b => b.Name));
                var notFound = viewModel.Violations.Single(v => v.Code == ViolationCode.NotFound);
                Assert.Equal("Gone", notFound.Bookmark.Name);
                Assert.Equal(2, viewModel.Violations.Count);

                // Fix runs synchronously here; the database is queried right after Execute
                // returns.
                viewModel.Fix.Execute(null);

                // Type 1 rows are bookmarks, since Sandbox writes folders as type 2.
                var left = Query(places, "SELECT title FROM moz_bookmarks WHERE type = 1").Rows.Cast<DataRow>().Select(r => (string)r["title"]);
                // Gone and the second of the duplicates are removed; First, the earlier bookmark
                // in the group, is kept.
                Assert.Equal(new[] { "Fine", "First" }, left.OrderBy(t => t));
            }
        }
    }
}
