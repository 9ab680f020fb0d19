using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Common.Helpers
{
	public static class SystemUtils
	{
		/// <summary>
		/// The volume serial number of the system drive as hex. Under Mono on Unix, where there is
		/// no such call, the machine id is used instead.
		/// </summary>
		public static string GetSystemHardDriveSerialNumber()
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return File.ReadAllText("/etc/machine-id").Trim();
			}

			uint serialNumber, maximumComponentLength, fileSystemFlags;
			var root = Path.GetPathRoot(Environment.SystemDirectory);
			GetVolumeInformation(root, null, 0, out serialNumber, out maximumComponentLength, out fileSystemFlags, null, 0);
			return serialNumber.ToString("X8");
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize, out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, StringBuilder fileSystemNameBuffer, int fileSystemNameSize);
	}
}
