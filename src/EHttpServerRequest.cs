/*
 * Kinds of request raised to the host through the Request event.
 */
namespace iwZipHttpServer
{
	public enum EHttpServerRequest
	{
		LaunchIWL,
		LaunchPostIWL,
		CheckTaskStatus
	}
}
