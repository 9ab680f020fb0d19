namespace VALMEBEX.Common
{
	/// <summary>
	/// A newer version of the application and where to get it.
	/// </summary>
	public class UpdateInfo
	{
		public string Version { get; set; }
		public string DownloadUrl { get; set; }
	}
}
