namespace VALMEBEX.Common
{
	/// <summary>
	/// Asks support whether stored activation data is still valid on this machine.
	/// </summary>
	public class ValidationRequest
	{
		public byte[] PrivateData { get; set; }
		public string InstanceId { get; set; }
		public string CompIdentity { get; set; }
		public string MachineName { get; set; }
		public string UserName { get; set; }
	}
}
