/*
 * Same wrapping as WNetHttpListenerContext, adding nothing of its own.
 */
using System.Net;

namespace iwZipHttpServer
{
	public class WMonoHttpListenerContext : WNetHttpListenerContext
	{
		public WMonoHttpListenerContext(HttpListenerContext context) : base(context)
		{
		}
	}
}
