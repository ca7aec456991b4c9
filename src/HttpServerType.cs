/*
 * Server kinds a caller picks from; the example parses them by name.
 */
namespace iwZipHttpServer
{
	public enum HttpServerType
	{
		FullServer,
		IconServerSingleUse,
		IWLServer
	}
}
