/*
 * A BookmarkItem that adds a URL to the shared item fields.
 */
using VALMEBEX.Client.Adapters;

namespace VALMEBEX.Client.Model
{
	public class Bookmark : BookmarkItem
	{
		public Bookmark(BookmarksStorage storage) : base(storage)
		{
		}

		public virtual string Url { get; set; }
	}
}
