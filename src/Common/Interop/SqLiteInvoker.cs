using System;

namespace Common.Interop
{
	/// <summary>
	/// Hands the native SQLite library to the code that uses it, one caller at a time.
	/// </summary>
	public class SqLiteInvoker
	{
		private static readonly SqLiteLibrary library = new SqLiteLibrary();

		public void Invoke(Action<SqLiteLibrary> action)
		{
			lock (library)
			{
				action(library);
			}
		}
	}
}
