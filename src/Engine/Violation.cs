using System.Collections.Generic;
using VALMEBEX.Client.Model;

namespace VALMEBEX.Client.Engine
{
	/// <summary>
	/// A problem that a checker found with one bookmark.
	/// </summary>
	public class Violation
	{
		public Bookmark Bookmark { get; set; }
		public ViolationCode Code { get; set; }
	}

	/// <summary>
	/// A group of bookmarks that share a name or an address; Message is the shared value.
	/// </summary>
	public class DuplicateViolation : Violation
	{
		public List<Bookmark> Duplicates { get; set; }
		public string Message { get; set; }
	}
}
