using System;

namespace VALMEBEX.Client.Data
{
	/// <summary>
	/// Thrown when a Chrome bookmarks file holds an entry of a type other than "url" or "folder".
	/// </summary>
	public class InvalidChromeBookmarkTypeException : Exception
	{
		public InvalidChromeBookmarkTypeException(string type)
			: base("Unknown Chrome bookmark type '" + type + "'.")
		{
		}
	}
}
