using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Common.Helpers
{
	/// <summary>
	/// Finds the installed browsers and their data.
	/// </summary>
	public static class BrowserUtils
	{
		public static bool IsFirefoxInstalled()
		{
			return File.Exists(GetFirefoxProfilesIniPath());
		}

		/// <summary>
		/// The folder of the profile marked Default=1 in profiles.ini, else of the first profile.
		/// </summary>
		public static string GetFirefoxProfilePath()
		{
			var profiles = new List<Dictionary<string, string>>();
			Dictionary<string, string> section = null;
			foreach (var rawLine in File.ReadAllLines(GetFirefoxProfilesIniPath()))
			{
				var line = rawLine.Trim();
				if (line.StartsWith("["))
				{
					section = line.StartsWith("[Profile", StringComparison.OrdinalIgnoreCase) ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) : null;
					if (section != null) profiles.Add(section);
				}
				else if (section != null && line.Contains("="))
				{
					var separator = line.IndexOf('=');
					section[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
				}
			}

			var profile = profiles.FirstOrDefault(p => GetValue(p, "Default") == "1") ?? profiles.First();
			var path = GetValue(profile, "Path");
			return GetValue(profile, "IsRelative") == "1" ? Path.Combine(GetFirefoxFolder(), path) : path;
		}

		/// <summary>
		/// The exe name, without extension, of the command that opens http addresses; null when
		/// none is registered.
		/// </summary>
		public static string GetDefaultBrowserProcessName()
		{
			var command = Registry.GetValue(@"HKEY_CLASSES_ROOT\http\shell\open\command", "", null) as string;
			if (String.IsNullOrWhiteSpace(command)) return null;
			command = command.Trim();
			var exePath = command.StartsWith("\"") ? command.Substring(1, command.IndexOf('"', 1) - 1) : command.Split(' ')[0];
			return Path.GetFileNameWithoutExtension(exePath);
		}

		private static string GetValue(Dictionary<string, string> section, string key)
		{
			string value;
			return section.TryGetValue(key, out value) ? value : null;
		}

		private static string GetFirefoxFolder()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "Firefox");
		}

		private static string GetFirefoxProfilesIniPath()
		{
			return Path.Combine(GetFirefoxFolder(), "profiles.ini");
		}
	}
}
