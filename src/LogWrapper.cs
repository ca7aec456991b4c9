/*
 * Forwards each ILogWrapper call unchanged to the static Log class, so handlers can be given a
 * substitute logger.
 */
using weldaVo.Utilities;

namespace iwZipHttpServer
{
	public class LogWrapper : ILogWrapper
	{
		public void TraceEnter()
		{
			Log.TraceEnter();
		}

		public void TraceExit()
		{
			Log.TraceExit();
		}

		public void Debug(string message)
		{
			Log.Debug(message);
		}

		public void Warn(string message)
		{
			Log.Warn(message);
		}

		public void Info(string message)
		{
			Log.Info(message);
		}
	}
}
