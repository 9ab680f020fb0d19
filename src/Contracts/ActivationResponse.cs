namespace VALMEBEX.Common
{
	/// <summary>
	/// Support's answer to an activation request.
	/// </summary>
	public class ActivationResponse
	{
		public bool Success { get; set; }
		public string StatusText { get; set; }
		public byte[] PrivateData { get; set; }
		public byte[] Signature { get; set; }
		public string RegistrationKeyHint { get; set; }
	}
}
