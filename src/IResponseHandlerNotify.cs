/*
 * A handler's own Request event, which the server forwards to its event.
 */
namespace iwZipHttpServer
{
	public interface IResponseHandlerNotify
	{
		event WHttpServerRequestEventHandler Request;
	}
}
