/*
 * Adds both socket endpoints for code that needs ports, not just addresses.
 */
using System.Net;

namespace iwZipHttpServer
{
	public interface IHttpListenerRequestEx : IHttpListenerRequest
	{
		IPEndPoint LocalEndPoint { get; }

		IPEndPoint RemoteEndPoint { get; }
	}
}
