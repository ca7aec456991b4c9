/*
 * Response a handler fills: status, type and length are set before the body goes into
 * OutputStream, then Close ends it.
 */
using System.IO;

namespace iwZipHttpServer
{
	public interface IHttpListenerResponse
	{
		int StatusCode { get; set; }

		string ContentType { get; set; }

		long ContentLength64 { get; set; }

		Stream OutputStream { get; }

		void AddHeader(string name, string value);

		void AppendHeader(string name, string value);

		void Close();
	}
}
