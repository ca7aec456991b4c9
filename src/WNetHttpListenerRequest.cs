/*
 * Forwards each IHttpListenerRequestEx member straight to a System.Net HttpListenerRequest with
 * nothing cached, so every read goes to the underlying request.
 */
using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace iwZipHttpServer
{
	public class WNetHttpListenerRequest : IHttpListenerRequestEx
	{
		private readonly HttpListenerRequest _request;

		public WNetHttpListenerRequest(HttpListenerRequest request)
		{
			_request = request;
		}

		public NameValueCollection Headers { get { return _request.Headers; } }
		public NameValueCollection QueryString { get { return _request.QueryString; } }
		public Stream InputStream { get { return _request.InputStream; } }
		public string HttpMethod { get { return _request.HttpMethod; } }
		public bool IsLocal { get { return _request.IsLocal; } }
		public string RemoteEndPointAddress { get { return _request.RemoteEndPoint.Address.ToString(); } }
		public string RawUrl { get { return _request.RawUrl; } }
		public IPEndPoint LocalEndPoint { get { return _request.LocalEndPoint; } }
		public IPEndPoint RemoteEndPoint { get { return _request.RemoteEndPoint; } }
	}
}
