/*
 * Builds an IHttpServer for the requested type. The full server uses the parameterless
 * constructor, while the other two get one response handler, a specific listener wrapper and
 * defaulted addresses.
 */
namespace iwZipHttpServer
{
	public static class HttpServerFactory
	{
		public static IHttpServer GetInstance(HttpServerType type, string address = null, int port = 0)
		{
			switch (type)
			{
				case HttpServerType.FullServer:
					return new iwZipHttpServer();
				case HttpServerType.IconServerSingleUse:
					address = address ?? "http://localhost";
					return new iwZipHttpServer(new IResponseHandler[] { new iwUserPhotoHandler() }, new WNetHttpListener(), address, port, true);
				case HttpServerType.IWLServer:
					address = address ?? "https://local.docclient.example";
					// A port of 0 means "not given" and is replaced with the fixed default; the
					// single-use icon server keeps whatever port is passed.
					port = port != 0 ? port : 17870;
					return new iwZipHttpServer(new IResponseHandler[] { new iwIWLResponseHandler() }, new WMonoHttpListener(), address, port, false);
				default:
					return new iwZipHttpServer();
			}
		}
	}
}
