namespace VALMEBEX.Common
{
	/// <summary>
	/// Support's answer to a validation request.
	/// </summary>
	public class ValidationResponse
	{
		public bool Success { get; set; }
	}
}
