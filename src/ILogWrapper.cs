/*
 * Logging calls for trace enter/exit plus debug, warn and info messages.
 */
namespace iwZipHttpServer
{
	public interface ILogWrapper
	{
		void TraceEnter();

		void TraceExit();

		void Debug(string message);

		void Warn(string message);

		void Info(string message);
	}
}
