/*
 * Checks each bookmark's address by requesting it and mapping the response status to a violation
 * code. Validate copies the list and starts ten tasks. Each task takes items from the end of the
 * shared copy under a lock, checks them, and adds the outcome to the shared violation list or
 * valid list, each under its own lock. A shared counter drives the progress reports.
 * CancelValidate sets a flag that workers read before taking the next item, so checks already
 * running still finish. Validate returns only after every task has ended.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using VALMEBEX.Client.Model;

namespace VALMEBEX.Client.Engine
{
	public class HttpResponseChecker: BookmarkChecker
	{
		/// <summary>
		/// Sent as the User-Agent header on every HTTP request.
		/// </summary>
		private const string IE10_USER_AGENT = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; WOW64; Trident/6.0; EIE10;ENUSMSN)";

		private bool cancelRequested;

		public override void Validate(List<Bookmark> bookmarks, ValidationResult result)
		{
			cancelRequested = false;

			// The workers empty this copy, so the caller's list is left unchanged.
			var allBookmarks = new List<Bookmark>(bookmarks);
			int bookmarksCount = allBookmarks.Count;
			int bookmarkIndex = 0;
			var progressSynch = new object();

			const int workersCount = 10;
			var tasks = new Task[workersCount];
			for (int i = 0; i < workersCount; i++)
			{
				tasks[i] = Task.Factory.StartNew(() =>
				{
					while (allBookmarks.Count > 0 && !cancelRequested)
					{
						Bookmark bookmark;
						lock (allBookmarks)
						{
							// Count is checked again inside the lock because another worker can
							// take the last item between the loop test and the lock.
							if (allBookmarks.Count > 0)
							{
								int idx = allBookmarks.Count - 1;
								bookmark = allBookmarks[idx];
								allBookmarks.RemoveAt(idx);
							}
							else
							{
								break;
							}
						}
						var violation = ValidateAddress(bookmark.Url);
						if (violation != null)
						{
							lock (result.Violations)
							{
								result.Violations.Add(new Violation
								{
									Bookmark = bookmark,
									Code = violation
								});

							}
						}
						else
						{
							lock (result.ValidBookmarks)
							{
								result.ValidBookmarks.Add(bookmark);
							}
						}
						lock (progressSynch)
						{
							bookmarkIndex++;
							RaiseProgressChanged(bookmarkIndex * 100 / bookmarksCount, bookmark);
						}
					}
				});
			}

			Task.WaitAll(tasks);
		}

		public override void CancelValidate()
		{
			cancelRequested = true;
		}

		private static ResponseStatus GetStatusCode(Uri uri)
		{
			try
			{
				WebRequest request = WebRequest.Create(uri);

				HttpWebRequest httpRequest = request as HttpWebRequest;
				if (httpRequest != null)
				{
					// Redirects are not followed, so a 3xx status is the value that gets mapped.
					httpRequest.AllowAutoRedirect = false;
					httpRequest.Timeout = 60000;
					httpRequest.UserAgent = IE10_USER_AGENT;
					httpRequest.Accept = @"text/html, application/xhtml+xml, */*";

					// For failures such as a 404, GetResponse returns the response carried by the
					// error, so that status is read here. A null result means no response arrived,
					// as with a timeout, and is reported as 504.
					var response = (HttpWebResponse)GetResponse(httpRequest);
					if (response == null)
					{
						return new ResponseStatus { Code = HttpStatusCode.GatewayTimeout, Message = "Gateway Timeout" };
					}

					var status = new ResponseStatus { Code = response.StatusCode, Message = response.StatusDescription };
					response.Close();
					return status;
				}

				FileWebRequest fileRequest = request as FileWebRequest;
				if (fileRequest != null)
				{
					try
					{
						using (fileRequest.GetResponse())
						{
							return new ResponseStatus { Code = HttpStatusCode.OK };
						}
					}
					// The missing file arrives wrapped in web exceptions, so the innermost one is tested.
					catch (WebException e) when (e.GetBaseException() is System.IO.FileNotFoundException)
					{
						return new ResponseStatus { Code = HttpStatusCode.NotFound };
					}
					catch (WebException)
					{
						return new ResponseStatus { Code = HttpStatusCode.RequestTimeout };
					}
				}
			}
			catch (NotSupportedException)
			{

			}
			catch (System.Security.SecurityException)
			{

			}
			// Addresses whose scheme is neither HTTP nor file, and requests refused by an
			// unsupported or security error, fall through to here and are reported as OK.
			return new ResponseStatus { Code = HttpStatusCode.OK };
		}

		private static WebResponse GetResponse(WebRequest request)
		{
			try
			{
				return request.GetResponse();
			}
			catch (WebException e)
			{
				return e.Response;
			}
		}

		private ViolationCode ValidateAddress(string address)
		{
			Uri uri;
			// Relative or malformed addresses are rejected without sending any request.
			if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
			{
				return ViolationCode.InvalidAddress;
			}
			return ViolationCode.Find(GetStatusCode(uri).Code);
		}
	}
}
