/*
 * Builds a plain-text error report from OS and runtime details, an optional comment and the error
 * object's string form. Send wraps that text with the current app and passes it to the support
 * client.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using VALMEBEX.Client.OnlineServices;
using VALMEBEX.Client.Services;
using VALMEBEX.Common;

namespace VALMEBEX.Client.Helpers
{
	public class ErrorReport
	{
		private readonly object errorObject;
		private readonly string comment;

		public ErrorReport(object errorObject, string comment = null)
		{
			this.errorObject = errorObject;
			this.comment = comment;
		}

		public ErrorInfo GenerateErrorInfo()
		{
			return new ErrorInfo
								{
									App = AppService.CurrentApp,
									Message = ToString()
								};
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			builder.AppendLine("OS Version: " + Environment.OSVersion.VersionString);
			builder.AppendLine("OS ProgramFiles(x86): " + Environment.GetEnvironmentVariable("ProgramFiles(x86)"));
			builder.AppendLine("OS PROCESSOR_IDENTIFIER: " + Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER"));
			builder.AppendLine(".NET Version: " + RuntimeEnvironment.GetSystemVersion());

			// A null comment still writes the label, with nothing after it.
			builder.Append("Comment: " + (comment ?? ""));
			builder.AppendLine();
			// Convert.ToString returns an empty string for a null error object, so the report is
			// still built.
			builder.AppendLine(Convert.ToString(errorObject));
			return builder.ToString();
		}

		public void Send()
		{
			var client = new SupportClient();
			client.ReportError(GenerateErrorInfo());
		}
	}
}
