/*
 * Base class for bookmarks and folders. It holds the shared identity fields, a Parent link
 * maintained by the owning Folder's child collection, a State that storages act on in Apply, and
 * the owning storage.
 */
using System;
using VALMEBEX.Client.Adapters;
using VALMEBEX.Client.Properties;

namespace VALMEBEX.Client.Model
{
	public class BookmarkItem
	{
		public BookmarkItem(BookmarksStorage storage)
		{
			Storage = storage;
			State = State.Unchanged;
		}

		public string Id { get; set; }
		public string Name { get; set; }
		public string Guid { get; set; }
		public BookmarkItem Parent { get; set; }
		public DateTime? Added { get; set; }
		public bool IsSpecialItem { get; set; }
		public State State { get; set; }

		/// <summary>
		/// Returns the chain of containing folders, without the item's own name. For an item in
		/// folder B inside top-level folder A, the result is Bookmark_Root\A\B. If Bookmark_Root is
		/// empty, the result is A\B.
		/// </summary>
		public string GetLocation()
		{
			if (Parent == null)
			{
				return Resources.Bookmark_Root;
			}
			string parentLocation = Parent.GetLocation();
			if (parentLocation.Length > 0)
			{
				return parentLocation + @"\" + Parent.Name;
			}
			return Parent.Name;
		}

		/// <summary>
		/// Only marks the item. Nothing changes in the browser until the storage's Apply sees the
		/// Deleted state.
		/// </summary>
		public void Delete()
		{
			State = State.Deleted;
		}

		public BookmarksStorage Storage { get; private set; }
	}
}
