using System.Net;
using VALMEBEX.Client.Properties;

namespace VALMEBEX.Client.Engine
{
	/// <summary>
	/// The kinds of problem a scan reports, each with its text from the resources.
	/// </summary>
	public class ViolationCode
	{
		public static readonly ViolationCode NameDuplicates = new ViolationCode(Resources.NameDuplicates_Message, Resources.NameDuplicates_Explanation);
		public static readonly ViolationCode AddressDuplicates = new ViolationCode(Resources.AddressDuplicates_Message, Resources.AddressDuplicates_Explanation);
		public static readonly ViolationCode InvalidAddress = new ViolationCode(Resources.InvalidAddress_Message, Resources.InvalidAddress_Explanation);
		public static readonly ViolationCode MovedPermanently = new ViolationCode(Resources.MovedPermanently_Message, Resources.MovedPermanently_Explanation);
		public static readonly ViolationCode BadRequest = new ViolationCode(Resources.BadRequest_Message, Resources.BadRequest_Explanation);
		public static readonly ViolationCode Forbidden = new ViolationCode(Resources.Forbidden_Message, Resources.Forbidden_Explanation);
		public static readonly ViolationCode NotFound = new ViolationCode(Resources.NotFound_Message, Resources.NotFound_Explanation);

		private ViolationCode(string message, string explanation)
		{
			Message = message;
			Explanation = explanation;
		}

		public string Message { get; private set; }
		public string Explanation { get; private set; }

		/// <summary>
		/// The code for an answer's status, or null when that status is not reported. No reply
		/// (504) and an unreadable file (408) count as an invalid address.
		/// </summary>
		public static ViolationCode Find(HttpStatusCode status)
		{
			switch (status)
			{
				case HttpStatusCode.MovedPermanently:
					return MovedPermanently;
				case HttpStatusCode.BadRequest:
					return BadRequest;
				case HttpStatusCode.Forbidden:
					return Forbidden;
				case HttpStatusCode.NotFound:
					return NotFound;
				case HttpStatusCode.GatewayTimeout:
				case HttpStatusCode.RequestTimeout:
					return InvalidAddress;
				default:
					return null;
			}
		}
	}
}
