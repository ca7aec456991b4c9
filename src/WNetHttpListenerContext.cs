/*
 * Adapts a System.Net HttpListenerContext to IHttpListenerContext, building the request and
 * response wrappers once in the constructor so each property returns the same object every time.
 */
using System.Net;

namespace iwZipHttpServer
{
	public class WNetHttpListenerContext : IHttpListenerContext
	{
		private readonly IHttpListenerRequest _request;
		private readonly IHttpListenerResponse _response;

		public WNetHttpListenerContext(HttpListenerContext context)
		{
			_request = new WNetHttpListenerRequest(context.Request);
			_response = new WNetHttpListenerResponse(context.Response);
		}

		public IHttpListenerRequest Request
		{
			get { return _request; }
		}

		public IHttpListenerResponse Response
		{
			get { return _response; }
		}
	}
}
