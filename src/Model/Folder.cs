using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace VALMEBEX.Client.Model
{
	/// <summary>
	/// Folder whose Children keeps each child's Parent in step as items are added or removed.
	/// </summary>
	public class Folder : BookmarkItem
	{
		public Folder(Adapters.BookmarksStorage storage)
			: base(storage)
		{
			var collection = new ChildCollection();
			collection.CollectionChanged += OnChildrenChanged;
			Children = collection;
		}

		private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// A replaced item is released before its replacement is taken, so an item put back in
			// its own place keeps this folder as Parent.
			if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
			{
				foreach (BookmarkItem item in e.OldItems)
				{
					item.Parent = null;
				}
			}
			if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
			{
				foreach (BookmarkItem item in e.NewItems)
				{
					item.Parent = this;
				}
			}
		}

		/// <summary>
		/// Clear raises Reset without the removed items, so they are released here before they go.
		/// </summary>
		private class ChildCollection : ObservableCollection<BookmarkItem>
		{
			protected override void ClearItems()
			{
				foreach (BookmarkItem item in this)
				{
					item.Parent = null;
				}
				base.ClearItems();
			}
		}

		/// <summary>
		/// Assigning a new list replaces the observed collection. Items in a list assigned this way
		/// do not get their Parent set.
		/// </summary>
		public IList<BookmarkItem> Children { get; set; }

		public override string ToString()
		{
			return String.Format("{0} [added:{1}]", Name, Added);
		}
	}
}
