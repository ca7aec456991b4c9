/*
 * A route: the server asks IsHandledCall for each path, then calls ProcessRequest on the first
 * match.
 */
namespace iwZipHttpServer
{
	public interface IResponseHandler
	{
		bool IsHandledCall(string filename);

		bool ProcessRequest(string filename, IHttpListenerContext context);
	}
}
