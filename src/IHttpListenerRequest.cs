/*
 * Request fields handlers read: headers, query string, body stream, method, locality, caller
 * address and raw URL, on which the server routes.
 */
using System.Collections.Specialized;
using System.IO;

namespace iwZipHttpServer
{
	public interface IHttpListenerRequest
	{
		NameValueCollection Headers { get; }

		NameValueCollection QueryString { get; }

		Stream InputStream { get; }

		string HttpMethod { get; }

		bool IsLocal { get; }

		string RemoteEndPointAddress { get; }

		string RawUrl { get; }
	}
}
