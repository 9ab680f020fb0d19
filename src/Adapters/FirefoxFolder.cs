/*
 * A Folder bound to a FirefoxStorage, plus an optional modification time.
 */
using System;
using VALMEBEX.Client.Model;

namespace VALMEBEX.Client.Adapters
{
	internal class FirefoxFolder : Folder
	{
		public FirefoxFolder(FirefoxStorage storage)
			: base(storage)
		{
		}

		public DateTime? Modified { get; set; }
	}
}
