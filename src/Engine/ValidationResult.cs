/*
 * Holds the outcome of a check: the violations found and the bookmarks that passed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VALMEBEX.Client.Model;

namespace VALMEBEX.Client.Engine
{
	public class ValidationResult
	{
		public Collection<Violation> Violations = new Collection<Violation>();
		public List<Bookmark> ValidBookmarks = new List<Bookmark>();
	}
}
