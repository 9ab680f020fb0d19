/*
 * Reads Firefox bookmarks from the profile's places.sqlite database and deletes the bookmarks
 * marked Deleted. GetBookmarks loads every moz_bookmarks row, joined to its URL, in a single
 * query. It then builds the tree in memory, starting from the menu, toolbar and unfiled roots and
 * walking down through parent ids in position order. Apply walks a tree built this way and runs
 * one DELETE per deleted bookmark, each through its own SqLiteWrapper created inside the invoker
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Common;
using Common.Helpers;
using Common.Interop;
using VALMEBEX.Client.Model;

namespace VALMEBEX.Client.Adapters
{
	public class FirefoxStorage : BookmarksStorage
	{
		private readonly SqLiteInvoker invoker = new SqLiteInvoker();
		public FirefoxStorage()
			: base("firefox", "")
		{
		}

		public override IEnumerable<BookmarkItem> GetBookmarks()
		{
			var result = new List<BookmarkItem>();
			// When Firefox isn't installed, the database path is null and File.Exists(null)
			// returns false, so the result is an empty list.
			if (HasBookmarks)
			{
				invoker.Invoke(library =>
				{
					using (var wrapper = new SqLiteWrapper(GetBookmarksDbPath(), library))
					{
						var rootsTable = wrapper.ExecuteQuery("SELECT folder_id FROM moz_bookmarks_roots WHERE root_name in ('menu', 'toolbar', 'unfiled')");
						var bookmarks = wrapper.ExecuteQuery("SELECT b.id, b.type, b.title, b.parent, p.url, b.position, b.guid "
																						+ "FROM moz_bookmarks as b "
																						+ "LEFT OUTER JOIN moz_places as p on b.fk = p.id "
																						+"--WHERE NOT(p.url LIKE 'place:%')");
						foreach (DataRow root in rootsTable.Rows)
						{
							// Each root's own row is looked up by id. A root id that matches no
							// row, or more than one row, is skipped.
							var children = bookmarks.Select("[id] = " + root["folder_id"]);
							if (children.Length == 1)
							{
								LoadChild(bookmarks, children[0], result);
							}
						}
					}
				});

			}
			return result;
		}

		public override void Save(IEnumerable<BookmarkItem> bookmarks)
		{
		}

		public override bool HasBookmarks
		{
			get { return File.Exists(GetBookmarksDbPath()); }
		}

		public override bool IsBrowserInstalled()
		{
			return BrowserUtils.IsFirefoxInstalled();
		}

		private string GetBookmarksDbPath()
		{
			if (BrowserUtils.IsFirefoxInstalled())
			{
				return Path.Combine(BrowserUtils.GetFirefoxProfilePath(), "places.sqlite");
			}
			return null;
		}

		private void LoadChildren(DataTable bookmarks, string parentId, ICollection<BookmarkItem> result)
		{
			// Selecting by parent and sorting by position keeps children in the order stored in
			// the database. parentId is the folder's id column read back as a string.
			var children = bookmarks.Select("[parent] = " + parentId, "position ASC");
			foreach (DataRow child in children)
			{
				LoadChild(bookmarks, child, result);
			}
		}

		private void LoadChild(DataTable bookmarks, DataRow child, ICollection<BookmarkItem> result)
		{
			var type = Convert.ToInt32(child["type"]);
			switch (type)
			{
				// Type 1 rows become bookmarks. Convert.ToString turns a missing (DBNull) url from
				// the outer join into an empty string rather than null. URLs starting with
				// "place:" are skipped whatever their letter case.
				case 1:
					var url = Convert.ToString(child["url"]);
					if (!url.StartsWith("place:", StringComparison.InvariantCultureIgnoreCase))
					{
						var bookmark = new FirefoxBookmark(this)
						{
							Id = Convert.ToString(child["id"]),
							Name = Convert.ToString(child["title"]),
							Guid = Convert.ToString(child["guid"]),
							Url = url
						};
						result.Add(bookmark);
					}
					break;
				// Type 2 rows become folders, and their children are filled recursively into
				// folder.Children. Rows of any other type produce nothing.
				case 2:
					var folder = new FirefoxFolder(this)
					{
						Id = Convert.ToString(child["id"]),
						Name = Convert.ToString(child["title"]),
						Guid = Convert.ToString(child["guid"])
					};
					result.Add(folder);
					LoadChildren(bookmarks, folder.Id, folder.Children);
					break;
				default:
					break;
			}
		}

		public override void Apply(IEnumerable<BookmarkItem> bookmarks)
		{
			bookmarks.ForEach(item =>
			{
				var bookmark = item as FirefoxBookmark;
				if (bookmark != null)
				{
					if (bookmark.State == State.Deleted)
					{
						invoker.Invoke(library =>
						{
							using (var wrapper = new SqLiteWrapper(GetBookmarksDbPath(), library))
							{
								// Single quotes in the guid are doubled so the value stays inside
								// the SQL string literal. A null guid becomes an empty literal.
								var sqlStatement = String.Format("DELETE FROM moz_bookmarks WHERE guid = '{0}'", (bookmark.Guid ?? String.Empty).Replace("'", "''"));
                                wrapper.ExecuteNonQuery(sqlStatement);
							}
                        });
					}
				}
				else
				{
					// Any item that isn't a FirefoxBookmark is cast to FirefoxFolder and recursed
					// into, so folders themselves are never deleted. An item of another type
					// throws InvalidCastException.
					Apply(((FirefoxFolder)item).Children);
				}
			});
		}
	}
}
