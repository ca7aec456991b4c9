/*
 * Passes IHttpListenerResponse calls through unchanged to a System.Net HttpListenerResponse.
 */
using System.IO;
using System.Net;

namespace iwZipHttpServer
{
	public class WNetHttpListenerResponse : IHttpListenerResponse
	{
		private readonly HttpListenerResponse _response;

		public WNetHttpListenerResponse(HttpListenerResponse response)
		{
			_response = response;
		}

		public int StatusCode { get { return _response.StatusCode; } set { _response.StatusCode = value; } }
		public string ContentType { get { return _response.ContentType; } set { _response.ContentType = value; } }
		public long ContentLength64 { get { return _response.ContentLength64; } set { _response.ContentLength64 = value; } }
		public Stream OutputStream { get { return _response.OutputStream; } }

		/// <summary>
		/// AddHeader replaces any value already set for the name, while AppendHeader below adds to
		/// it, as HttpListenerResponse defines them.
		/// </summary>
		public void AddHeader(string name, string value)
		{
			_response.AddHeader(name, value);
		}

		public void AppendHeader(string name, string value)
		{
			_response.AppendHeader(name, value);
		}

		/// <summary>
		/// Sends the response to the client and releases it; the response cannot be written after
		/// this.
		/// </summary>
		public void Close()
		{
			_response.Close();
		}
	}
}
