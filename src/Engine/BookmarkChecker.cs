using System.Collections.Generic;
using System.ComponentModel;
using VALMEBEX.Client.Model;

namespace VALMEBEX.Client.Engine
{
	/// <summary>
	/// Base of the checks that a scan runs over the bookmarks.
	/// </summary>
	public abstract class BookmarkChecker
	{
		public event ProgressChangedEventHandler ProgressChanged;

		public abstract void Validate(List<Bookmark> bookmarks, ValidationResult result);

		/// <summary>
		/// Asks a running Validate to stop; checkers that cannot stop ignore it.
		/// </summary>
		public virtual void CancelValidate()
		{
		}

		protected void RaiseProgressChanged(int percent, Bookmark bookmark)
		{
			var handler = ProgressChanged;
			if (handler != null)
			{
				handler(this, new ProgressChangedEventArgs(percent, bookmark));
			}
		}
	}
}
