/*
 * Tests the two bookmark checkers and the status lookup they share. Each checker test builds
 * bookmarks detached from any browser, runs Validate into a fresh ValidationResult and inspects
 * its Violations and ValidBookmarks. DuplicatesChecker is checked for grouping and progress,
 * HttpResponseChecker against a LocalServer and local files, and ViolationCode.Find for which HTTP
 * statuses count as failures.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using VALMEBEX.Client.Adapters;
using VALMEBEX.Client.Engine;
using VALMEBEX.Client.Model;
using Xunit;

namespace VALMEBEX.Client.Tests
{
    public class CheckerTests
    {
        private static Bookmark NewBookmark(string name, string url)
        {
            // NullBookmarksStorage backs these bookmarks in place of a browser's storage; the
            // checkers only read Name and Url.
            return new Bookmark(new NullBookmarksStorage()) { Name = name, Url = url };
        }

        [Fact]
        public void DuplicatesChecker_GroupsByNameAndByAddress()
        {
            // a and b share a name, a and c share an address and d shares nothing, so a belongs to
            // two groups at once.
            var a = NewBookmark("Mail", "http://example.org/mail");
            var b = NewBookmark("Mail", "http://example.org/webmail");
            var c = NewBookmark("Post", "http://example.org/mail");
            var d = NewBookmark("News", "http://example.org/news");
            var checker = new DuplicatesChecker();
            var progress = new List<int>();
            checker.ProgressChanged += (sender, e) => progress.Add(e.ProgressPercentage);
            var result = new ValidationResult();

            checker.Validate(new List<Bookmark> { a, b, c, d }, result);

            // One DuplicateViolation per kind is expected, with the shared value as Message and
            // the group in input order.
            var byName = result.Violations.OfType<DuplicateViolation>().Single(v => v.Code == ViolationCode.NameDuplicates);
            Assert.Equal("Mail", byName.Message);
            Assert.Equal(new[] { a, b }, byName.Duplicates);
            var byAddress = result.Violations.OfType<DuplicateViolation>().Single(v => v.Code == ViolationCode.AddressDuplicates);
            Assert.Equal("http://example.org/mail", byAddress.Message);
            Assert.Equal(new[] { a, c }, byAddress.Duplicates);
            // Two violations in all, and every bookmark that falls in any group is left out of
            // ValidBookmarks, leaving only d.
            Assert.Equal(2, result.Violations.Count);
            Assert.Equal(new[] { d }, result.ValidBookmarks);
            // Four bookmarks give one report each, i * 100 / 4 for i = 0 to 3, so 100 itself is
            // never expected.
            Assert.Equal(new[] { 0, 25, 50, 75 }, progress);
        }

        [Fact]
        public void HttpResponseChecker_ReportsAddressesThatDoNotAnswer()
        {
            // A real temporary file, so its file: URI must pass, while the same path with ".gone"
            // appended must be reported NotFound.
            var existing = Path.GetTempFileName();
            using (var server = new LocalServer())
            {
                var ok = NewBookmark("ok", server.Prefix + "ok");
                var missing = NewBookmark("missing", server.Prefix + "missing");
                var moved = NewBookmark("moved", server.Prefix + "moved");
                var text = NewBookmark("text", "no address at all");
                var file = NewBookmark("file", new System.Uri(existing).AbsoluteUri);
                var noFile = NewBookmark("no file", new System.Uri(existing + ".gone").AbsoluteUri);
                var result = new ValidationResult();

                new HttpResponseChecker().Validate(new List<Bookmark> { ok, missing, moved, text, file, noFile }, result);

                // ToDictionary throws on a repeated name, so this also asserts that no bookmark
                // gets two violations.
                var codes = result.Violations.ToDictionary(v => v.Bookmark.Name, v => v.Code);
                Assert.Equal(ViolationCode.NotFound, codes["missing"]);
                Assert.Equal(ViolationCode.MovedPermanently, codes["moved"]);
                Assert.Equal(ViolationCode.InvalidAddress, codes["text"]);
                Assert.Equal(ViolationCode.NotFound, codes["no file"]);
                Assert.Equal(4, codes.Count);
                Assert.Equal(new[] { "file", "ok" }, result.ValidBookmarks.Select(b => b.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void ViolationCode_ReportsOnlyFailingStatuses()
        {
            // GatewayTimeout and RequestTimeout both map to InvalidAddress, while OK and
            // InternalServerError give null and so are not reported.
            Assert.Same(ViolationCode.BadRequest, ViolationCode.Find(HttpStatusCode.BadRequest));
            Assert.Same(ViolationCode.Forbidden, ViolationCode.Find(HttpStatusCode.Forbidden));
            Assert.Same(ViolationCode.InvalidAddress, ViolationCode.Find(HttpStatusCode.GatewayTimeout));
            Assert.Same(ViolationCode.InvalidAddress, ViolationCode.Find(HttpStatusCode.RequestTimeout));
            Assert.Null(ViolationCode.Find(HttpStatusCode.OK));
            Assert.Null(ViolationCode.Find(HttpStatusCode.InternalServerError));
            Assert.Equal("Not Found", ViolationCode.NotFound.Message);
        }
    }
}
