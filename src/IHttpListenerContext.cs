/*
 * Pairs one incoming request with the response that answers it.
 */
namespace iwZipHttpServer
{
	public interface IHttpListenerContext
	{
		IHttpListenerRequest Request { get; }

		IHttpListenerResponse Response { get; }
	}
}
