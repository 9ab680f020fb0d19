using System.Collections.Generic;
using VALMEBEX.Client.Model;

namespace VALMEBEX.Client.Adapters
{
	/// <summary>
	/// Empty storage for entries that stand for no browser: it holds no bookmarks and writes nothing.
	/// </summary>
	public class NullBookmarksStorage : BookmarksStorage
	{
		public NullBookmarksStorage()
			: base("", "")
		{
		}

		public override IEnumerable<BookmarkItem> GetBookmarks()
		{
			return new BookmarkItem[0];
		}

		public override void Save(IEnumerable<BookmarkItem> bookmarks)
		{
		}

		public override void Apply(IEnumerable<BookmarkItem> bookmarks)
		{
		}

		public override bool HasBookmarks
		{
			get { return false; }
		}

		public override bool IsBrowserInstalled()
		{
			return false;
		}
	}
}
