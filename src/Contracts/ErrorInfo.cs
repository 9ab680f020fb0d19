namespace VALMEBEX.Common
{
	/// <summary>
	/// An error report sent to support.
	/// </summary>
	public class ErrorInfo
	{
		public AppInfo App { get; set; }
		public string Message { get; set; }
	}
}
