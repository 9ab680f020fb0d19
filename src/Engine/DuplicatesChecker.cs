/*
 * Finds bookmarks that share a name or an address. Validate puts every bookmark into two
 * dictionaries, one keyed by name and one by address, and reports progress for each bookmark.
 * PopulateResult then turns each group of two or more bookmarks into a duplicate violation and
 * counts each single-member group as valid. A bookmark is added to ValidBookmarks only when it is
 * unique by both name and address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALMEBEX.Client.Model;

namespace VALMEBEX.Client.Engine
{
	public class DuplicatesChecker : BookmarkChecker
	{
		public override void Validate(List<Bookmark> bookmarks, ValidationResult result)
		{
			var nameMap = new Dictionary<string, List<Bookmark>>();
			var urlMap = new Dictionary<string, List<Bookmark>>();

			for (int i = 0; i < bookmarks.Count; i++)
			{
				var bookmark = bookmarks[i];
				ProcessBookmark(bookmark, bookmark.Name, nameMap);
				ProcessBookmark(bookmark, bookmark.Url, urlMap);
				// Progress is computed before the current item is counted, so with 4 bookmarks it
				// reports 0, 25, 50 and 75, and never 100.
				RaiseProgressChanged(i * 100 / bookmarks.Count, bookmark);
			}
			PopulateResult(result, nameMap, urlMap);
		}

		private void PopulateResult(ValidationResult result, Dictionary<string, List<Bookmark>> nameMap, Dictionary<string, List<Bookmark>> urlMap)
		{
			var validByName = new List<Bookmark>();
			PopulateFromMap(result, validByName, nameMap, ViolationCode.NameDuplicates, b => b.Name);

			var validByUrl = new List<Bookmark>();
			PopulateFromMap(result, validByUrl, urlMap, ViolationCode.AddressDuplicates, b => b.Url);

			// Intersect keeps only bookmarks found in both lists, so a bookmark with a unique name
			// but a shared address is left out.
			result.ValidBookmarks.AddRange(validByName.Intersect(validByUrl));
		}

		private void PopulateFromMap(ValidationResult result, List<Bookmark> validBookmarks, Dictionary<string, List<Bookmark>> map, ViolationCode code, Func<Bookmark, string> messageBuilder)
		{
			foreach (var entry in map)
			{
				if (entry.Value.Count == 1)
				{
					validBookmarks.Add(entry.Value[0]);
				}
				else
				{
					result.Violations.Add(new DuplicateViolation
					{
						Code = code,
						Duplicates = entry.Value,
						Message = messageBuilder(entry.Value[0])
					});
				}
			}
		}

		private static void ProcessBookmark(Bookmark bookmark, string value, Dictionary<string, List<Bookmark>> map)
		{
			// A null key would make the dictionary throw, so null is stored as the empty string;
			// null and empty values therefore count as duplicates of each other.
			if (value == null)
			{
				value = string.Empty;
			}

			List<Bookmark> duplicates;
			if (!map.TryGetValue(value, out duplicates))
			{
				duplicates = new List<Bookmark>();
				map.Add(value, duplicates);
			}
			duplicates.Add(bookmark);
		}
	}
}
