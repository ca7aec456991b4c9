/*
 * Signature of the Request event on servers and forwarding handlers.
 */
namespace iwZipHttpServer
{
	public delegate void WHttpServerRequestEventHandler(object sender, WHttpServerRequestEventArgs e);
}
