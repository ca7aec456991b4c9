/*
 * Server the host starts and stops, reporting requests through Request and its port through Port.
 */
namespace iwZipHttpServer
{
	public interface IHttpServer
	{
		event WHttpServerRequestEventHandler Request;

		int Port { get; }

		void Start();

		void Stop();
	}
}
