namespace VALMEBEX.Common
{
	/// <summary>
	/// Asks support to activate a registration key on this machine.
	/// </summary>
	public class ActivationRequest
	{
		public AppInfo Application { get; set; }
		public string InstanceId { get; set; }
		public string Culture { get; set; }
		public string CompIdentity { get; set; }
		public string MachineName { get; set; }
		public string UserName { get; set; }
		public string EmailAddress { get; set; }
		public string KeyValue { get; set; }
	}
}
