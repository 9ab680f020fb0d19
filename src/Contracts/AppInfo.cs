namespace VALMEBEX.Common
{
	/// <summary>
	/// The running application, as the support service sees it.
	/// </summary>
	public class AppInfo
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string Version { get; set; }
		public string InstanceId { get; set; }
		public string DefaultBrowser { get; set; }
		public string OsNameAndVersion { get; set; }
	}
}
