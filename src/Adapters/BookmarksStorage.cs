/*
 * Base class for a browser's bookmark store. Subclasses read the store into a tree of BookmarkItem
 * objects, write changes back through Save or Apply, and report whether the browser and its store
 * exist.
 */
using System.Collections.Generic;
using VALMEBEX.Client.Model;
using VALMEBEX.Client.Properties;

namespace VALMEBEX.Client.Adapters
{
	public abstract class BookmarksStorage
	{
		public abstract IEnumerable<BookmarkItem> GetBookmarks();
		public abstract void Save(IEnumerable<BookmarkItem> bookmarks);
		public abstract void Apply(IEnumerable<BookmarkItem> bookmarks);
		public abstract bool HasBookmarks { get; }
		public abstract bool IsBrowserInstalled();


		public BookmarksStorage(string processName, string processDescription)
		{
			ProcessName = processName;
			ProcessDescription = processDescription;
		}
		public virtual string ProcessName { get; private set; }
		public virtual string ProcessDescription { get; private set; }
	}
}
