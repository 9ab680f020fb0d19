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
			var collection = new ObservableCollection<BookmarkItem>();
			collection.CollectionChanged += OnChildrenChanged;
			Children = collection;
		}

		private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				foreach (BookmarkItem item in e.NewItems)
				{
					item.Parent = this;
				}
			}
			// Replace and Reset are not handled, so Parent is not updated for those actions.
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				foreach (BookmarkItem item in e.OldItems)
				{
					item.Parent = null;
				}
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
