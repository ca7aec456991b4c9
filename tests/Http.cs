/*
 * Sends one HTTP request and returns status, headers and the whole body. Error statuses such as
 * 404 are returned like successes because the WebException's response is read; only failures with
 * no response, such as a refused connection, throw.
 */
using System.IO;
using System.Net;

namespace iwZipHttpServer.Tests
{
	public static class Http
	{
		public static (int Status, WebHeaderCollection Headers, byte[] Body) Send(string url, string method = "GET", string body = null, string accept = null, string origin = null)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			request.KeepAlive = false;
			request.Accept = accept;
			if (origin != null)
			{
				request.Headers["Origin"] = origin;
			}
			if (body != null)
			{
				// Disposing the writer closes the request stream, which ends the body before
				// GetResponse.
				using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
				{
					writer.Write(body);
				}
			}

			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException ex) when (ex.Response != null)
			{
				response = (HttpWebResponse)ex.Response;
			}

			using (response)
			using (MemoryStream content = new MemoryStream())
			{
				response.GetResponseStream().CopyTo(content);
				return ((int)response.StatusCode, response.Headers, content.ToArray());
			}
		}
	}
}
