/*
 * Reads and rewrites Chrome's JSON Bookmarks file in the Default profile. GetBookmarks parses the
 * three roots into ChromeFolder trees, tags each with its root key, and remembers the file's
 * version. Apply copies the tree without deleted bookmarks and passes the copy to Save. Save backs
 * up the file, computes an MD5 checksum over the tree, and writes checksum, roots and version
 * back. Dates are stored as microseconds since baseDate, with 0 meaning no date. Because the
 * version field is shared between reading and writing, a Save before any GetBookmarks writes
 * version 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Common;
using VALMEBEX.Client.Data;
using VALMEBEX.Client.Model;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VALMEBEX.Client.Adapters
{
	public class GoolgeChromeStorage : BookmarksStorage
	{
		/// <summary>
		/// Epoch for the date fields. Stored values count microseconds from this point, and
		/// multiplying by 10 converts them to DateTime ticks.
		/// </summary>
		private static readonly DateTime baseDate = new DateTime(1601, 1, 1);
		private const string ROOTS = "roots";
		private const string BOOKMARK_BAR = "bookmark_bar";
		private const string OTHER = "other";
		private const string SYNCED = "synced";
		/// <summary>
		/// Set by GetBookmarks from the file and written back by Save. It stays 1 until a read has
		/// completed.
		/// </summary>
		private int version = 1;
		private string metaInfo;

		public GoolgeChromeStorage() : base("chrome", "Google Chrome")
		{
		}

		public override IEnumerable<BookmarkItem> GetBookmarks()
		{
			var filePath = GetBookmarksFilePath();
			using (var input = new StreamReader(filePath))
			{
				using (var reader = new JsonTextReader(input))
				{
					var o = JObject.Load(reader);
					var result = new List<BookmarkItem>();
					var roots = o[ROOTS];
					var bookmarkBar = roots.SelectToken(BOOKMARK_BAR);
					var bookmarkBarFolder = (ChromeFolder)CreateBookmarkItem(bookmarkBar);
					// SpecialName records the root key so WriteRoots can write the folder back
					// under the same property name and CalculateChecksum can find it.
					bookmarkBarFolder.SpecialName = BOOKMARK_BAR;
					result.Add(bookmarkBarFolder);
					var other = roots[OTHER];
					var otherFolder = (ChromeFolder)CreateBookmarkItem(other);
					otherFolder.SpecialName = OTHER;
					result.Add(otherFolder);
					var synced = roots[SYNCED];
					var syncedFolder = (ChromeFolder)CreateBookmarkItem(synced);
					syncedFolder.SpecialName = SYNCED;
					result.Add(syncedFolder);
					// The version is read only after all three roots have parsed. If parsing
					// throws, the previously stored version is kept.
					version = (int)o["version"];
					return result;
				}
			}
		}

		public override void Save(IEnumerable<BookmarkItem> bookmarks)
		{
			var filePath = GetBookmarksFilePath();
			// The backup must be taken before WriteRoots opens the file, because StreamWriter
			// truncates it.
			WriteBackup(filePath);
			var roots = bookmarks.ToList();
			string checksum = CalculateChecksum(roots);
			WriteRoots(roots, filePath, checksum, version, metaInfo);
		}

		private void WriteBackup(string filePath)
		{
			// Path.ChangeExtension adds or replaces the extension, so "Bookmarks" becomes
			// "Bookmarks.ab.bak". An existing backup is overwritten.
			var backupFileName = Path.ChangeExtension(filePath, "ab.bak");
			File.Copy(filePath, backupFileName, true);
		}

		public override void Apply(IEnumerable<BookmarkItem> bookmarks)
		{
			var roots = new List<BookmarkItem>();
			// The tree is rebuilt into a fresh list instead of being filtered in place, so the
			// caller's folders keep all their children, including deleted ones.
			ApplyCore(bookmarks, roots);
			Save(roots);
		}

		private void ApplyCore(IEnumerable<BookmarkItem> bookmarks, IList<BookmarkItem> destination)
		{
			var items = bookmarks.ToArray();
			items.ForEach(item =>
			{
				var bookmark = item as ChromeBookmark;
				if (bookmark != null)
				{
					// Only bookmarks marked Deleted are dropped. The same bookmark instance goes
					// into the copy, and the copy's child collection then sets its Parent to the
					// copied folder.
					if (bookmark.State != State.Deleted) destination.Add(bookmark);
				}
				else
				{
					// Folders are copied whatever their State. Anything that isn't a
					// ChromeBookmark must be a ChromeFolder, or this cast throws.
					var folder = (ChromeFolder)item;
					var childFolder = new ChromeFolder(this)
					{
						Id = folder.Id,
						Name = folder.Name,
						Added = folder.Added,
						Modified = folder.Modified,
						SpecialName = folder.SpecialName
					};
					destination.Add(childFolder);
					ApplyCore(folder.Children, childFolder.Children);
				}
			});
		}

		public override bool HasBookmarks
		{
			get { return IsBrowserInstalled() && File.Exists(GetBookmarksFilePath()); }
		}

		public override bool IsBrowserInstalled()
		{
			// Registry.GetValue returns null when the ChromeHTML key is absent, and that is read
			// as Chrome not being installed.
			return Registry.GetValue(@"HKEY_CLASSES_ROOT\ChromeHTML", "", null) != null;
		}

		private static string GetBookmarksFilePath()
		{
			var localData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			return Path.Combine(localData, @"Google\Chrome\User Data\Default\Bookmarks");
		}

		private void WriteRoots(IEnumerable<BookmarkItem> roots, string fileName, string checksum, int version, string metaInfo)
		{
			using (var output = new StreamWriter(fileName))
			{
				using (var writer = new JsonTextWriter(output))
				{
					writer.Formatting = Formatting.Indented;
					writer.Indentation = 3;
					writer.WriteStartObject();
					writer.WritePropertyName("checksum"); writer.WriteValue(checksum);
					writer.WritePropertyName(ROOTS); writer.WriteStartObject();
					// Only ChromeFolder roots are written, each under its SpecialName. The list
					// order becomes the key order under roots.
					foreach (var item in roots.OfType<ChromeFolder>())
					{
						writer.WritePropertyName(item.SpecialName);
						WriteFolder(writer, item);
					}
					writer.WriteEndObject();
					if (metaInfo != null)
					{
						writer.WriteValue(metaInfo);
					}
					// The version here is the value captured by GetBookmarks and passed in by
					// Save.
					writer.WritePropertyName("version"); writer.WriteValue(version);
					writer.WriteEndObject();
				}
			}
		}
		/// <summary>
		/// Writes one folder object. The children array comes first, recursing into subfolders and
		/// writing other children as bookmarks. Then come both dates through DateToJson, the id,
		/// the name and the type "folder".
		/// </summary>
		private static void WriteFolder(JsonTextWriter writer, ChromeFolder folder)
		{
			writer.WriteStartObject();
			writer.WritePropertyName("children");
			writer.WriteStartArray();
			foreach (var item in folder.Children)
			{
				var childFolder = item as ChromeFolder;
				if (childFolder != null)
				{
					WriteFolder(writer, childFolder);
				}
				else
				{
					// Any child that isn't a folder must be a ChromeBookmark, or the cast throws.
					WriteBookmark(writer, (ChromeBookmark)item);
				}
			}
			// WriteEnd closes the innermost open container, which here is the children array.
			writer.WriteEnd();
			writer.WritePropertyName("date_added"); writer.WriteValue(DateToJson(folder.Added));
			writer.WritePropertyName("date_modified"); writer.WriteValue(DateToJson(folder.Modified));
			writer.WritePropertyName("id"); writer.WriteValue(folder.Id);
			if (folder.MetaInfo != null)
			{
				writer.WriteValue(folder.MetaInfo);
			}
			writer.WritePropertyName("name"); writer.WriteValue(folder.Name);
			writer.WritePropertyName("type"); writer.WriteValue("folder");
			writer.WriteEndObject();
		}

		private static void WriteBookmark(JsonTextWriter writer, ChromeBookmark bookmark)
		{
			writer.WriteStartObject();
			writer.WritePropertyName("date_added"); writer.WriteValue(DateToJson(bookmark.Added));
			writer.WritePropertyName("id"); writer.WriteValue(bookmark.Id);
			if (bookmark.MetaInfo != null)
			{
				writer.WriteValue(bookmark.MetaInfo);
			}
			writer.WritePropertyName("name"); writer.WriteValue(bookmark.Name);
			writer.WritePropertyName("type"); writer.WriteValue("url");
			writer.WritePropertyName("url"); writer.WriteValue(bookmark.Url);
			writer.WriteEndObject();
		}

		/// <summary>
		/// The roots are hashed in the fixed order bookmark bar, other, synced, whatever their
		/// order in the list, so the checksum doesn't depend on how Save received them.
		/// </summary>
		private string CalculateChecksum(IEnumerable<BookmarkItem> roots)
		{
			var stream = new MemoryStream();
			roots = roots.ToList();
			UpdateChecksum(roots.OfType<ChromeFolder>().FirstOrDefault(x => x.SpecialName == BOOKMARK_BAR), stream);
			UpdateChecksum(roots.OfType<ChromeFolder>().FirstOrDefault(x => x.SpecialName == OTHER), stream);
			UpdateChecksum(roots.OfType<ChromeFolder>().FirstOrDefault(x => x.SpecialName == SYNCED), stream);
			// Writing left the stream position at the end, and ComputeHash reads from the current
			// position, so the stream is rewound first.
			stream.Position = 0;
			return CalculateMd5Hash(stream);
		}

		private static string CalculateMd5Hash(Stream stream)
		{
			var md5Hasher = new MD5CryptoServiceProvider();
			var data = md5Hasher.ComputeHash(stream);
			var sBuilder = new StringBuilder();
			for (var i = 0; i < data.Length; i++)
			{
				// Each byte becomes two lowercase hex digits, so the 16-byte MD5 digest gives a
				// 32-character string.
				sBuilder.Append(data[i].ToString("x2"));
			}
			return sBuilder.ToString();
		}

		private void UpdateChecksum(IEnumerable<BookmarkItem> roots, Stream output)
		{
			foreach (var item in roots)
			{
				var folder = item as ChromeFolder;
				if (folder != null)
				{
					UpdateChecksum(folder, output);
				}
				else
				{
					UpdateChecksum(item as ChromeBookmark, output);
				}
			}
		}
		/// <summary>
		/// A folder contributes its id, its name, the word "folder" and then its children depth
		/// first. Dates are not part of the checksum.
		/// </summary>
		private void UpdateChecksum(ChromeFolder folder, Stream output)
		{
			UpdateChecksum(folder.Id, output, Encoding.UTF8);
			// Names are hashed as UTF-16 little-endian (Encoding.Unicode), while ids, type words
			// and URLs are UTF-8. For example, the name "A" adds bytes 41 00, and the id "5" adds
			// the single byte 35.
			UpdateChecksum(folder.Name, output, Encoding.Unicode);
			UpdateChecksum("folder", output, Encoding.UTF8);
			UpdateChecksum(folder.Children, output);
		}
		private void UpdateChecksum(ChromeBookmark bookmark, Stream output)
		{
			UpdateChecksum(bookmark.Id, output, Encoding.UTF8);
			UpdateChecksum(bookmark.Name, output, Encoding.Unicode);
			UpdateChecksum("url", output, Encoding.UTF8);
			UpdateChecksum(bookmark.Url, output, Encoding.UTF8);
		}

		/// <summary>
		/// The bytes are appended with no separator or length prefix, so only their concatenation
		/// affects the hash.
		/// </summary>
		private void UpdateChecksum(string value, Stream output, Encoding encoding)
		{
			var data = encoding.GetBytes(value);
			output.Write(data, 0, data.Length);
		}

		private static object FolderToJsonObject(ChromeFolder folder)
		{
			return new
			{
				children = EnumerableToJsonArray(folder.Children),
				date_added = DateToJson(folder.Added),
				date_modified = DateToJson(folder.Modified),
				id = folder.Id,
				name = HttpUtility.JavaScriptStringEncode(folder.Name),
				type = "folder"
			};
		}

		private static object[] EnumerableToJsonArray(IEnumerable<BookmarkItem> collection)
		{
			return collection.Select(ItemToJsonObject).ToArray();
		}

		private static object ItemToJsonObject(BookmarkItem item)
		{
			var folder = item as ChromeFolder;
			if (folder != null)
			{
				return FolderToJsonObject(folder);
			}
			return BookmarkToJsonObject((ChromeBookmark)item);
		}

		private static object BookmarkToJsonObject(ChromeBookmark bookmark)
		{
			return new
			{
				date_added = DateToJson(bookmark.Added),
				id = bookmark.Id,
				name = HttpUtility.JavaScriptStringEncode(bookmark.Name),
				type = "url",
				url = bookmark.Url
			};
		}

		/// <summary>
		/// Inverse of ParseDate(long). Null maps to "0". Otherwise the ticks since baseDate are
		/// divided by 10 to give microseconds, dropping any remainder. For example, one second
		/// after baseDate is 10,000,000 ticks and is written "1000000".
		/// </summary>
		private static string DateToJson(DateTime? source)
		{
			if (!source.HasValue) return "0";
			return ((source.Value - baseDate).Ticks / 10).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Builds a bookmark or folder from a JSON node, recursing through a folder's children
		/// array. Type names match regardless of case, and any other type throws
		/// InvalidChromeBookmarkTypeException.
		/// </summary>
		private BookmarkItem CreateBookmarkItem(JToken token)
		{
			var type = (string)token["type"];
			if (String.Equals(type, "url", StringComparison.InvariantCultureIgnoreCase))
			{
				return new ChromeBookmark(this)
				{
					Id = (string)token["id"],
					Name = (string)token["name"],
					Url = (string)token["url"],
					Added = ParseDate((string)token["date_added"])
				};
			}
			if (String.Equals(type, "folder", StringComparison.InvariantCultureIgnoreCase))
			{
				return new ChromeFolder(this)
				{
					Id = (string)token["id"],
					Name = (string)token["name"],
					Added = ParseDate((string)token["date_added"]),
					Modified = ParseDate((string)token["date_modified"]),
					Children = token["children"].Select(CreateBookmarkItem).ToList()
				};
			}
			throw new InvalidChromeBookmarkTypeException(type);
		}

		private static DateTime? ParseDate(string rowDate)
		{
			if (String.IsNullOrEmpty(rowDate)) return null;
			try
			{
				// Int64.Parse errors (FormatException, OverflowException) pass through unchanged.
				// Only an out-of-range result from AddTicks is wrapped in InvalidDataException
				// with the raw text.
				return ParseDate(Int64.Parse(rowDate));
			}
			catch (ArgumentOutOfRangeException ex)
			{
				var error = "Unable to parse date. Row Date = '" + rowDate + "'.";
				throw new InvalidDataException(error, ex);
			}
		}

		private static DateTime? ParseDate(long rowDate)
		{
			// Zero means no date. Otherwise microseconds times 10 give ticks, so "1000000" becomes
			// baseDate plus one second.
			if (rowDate == 0) return null;
			return baseDate.AddTicks(rowDate * 10);
		}
	}

	/// <summary>
	/// Chrome folder. SpecialName holds the root key it was read from, which Save uses to place
	/// each root and to pick the roots for the checksum.
	/// </summary>
	class ChromeFolder : Folder
	{
		public ChromeFolder(GoolgeChromeStorage storage)
			: base(storage)
		{
		}

		public string SpecialName { get; set; }
		public DateTime? Modified { get; set; }
		public string MetaInfo { get; set; }
	}

	/// <summary>
	/// Chrome url entry. WriteBookmark emits only its date_added, id, name and url.
	/// </summary>
	class ChromeBookmark : Bookmark
	{
		public ChromeBookmark(GoolgeChromeStorage storage) : base(storage)
		{
		}

		public string SpecialName { get; set; }
		public DateTime? Modified { get; set; }
		public string MetaInfo { get; set; }
	}
}
