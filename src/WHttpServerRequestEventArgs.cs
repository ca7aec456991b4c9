/*
 * Carries the request kind and named context values to the host, which sets Handled when it acts.
 */
using System;

using weldaVo.iwObjects;

namespace iwZipHttpServer
{
	public class WHttpServerRequestEventArgs : EventArgs
	{
		public EHttpServerRequest RequestType { get; set; }

		public WContextItems Context { get; set; }

		public bool Handled { get; set; }
	}
}
