// Stand-in for the maker's weldaVo.Utilities logging: writes "LEVEL message" lines to System.Diagnostics.Trace.
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace weldaVo.Utilities
{
	public static class Log
	{
		public static void TraceEnter([CallerMemberName] string member = "")
		{
			Write("TRACE", "enter " + member);
		}

		public static void TraceExit([CallerMemberName] string member = "")
		{
			Write("TRACE", "exit " + member);
		}

		public static void Debug(string message)
		{
			Write("DEBUG", message);
		}

		public static void Info(string message)
		{
			Write("INFO", message);
		}

		public static void Warn(string message)
		{
			Write("WARN", message);
		}

		public static void Error(string message, Exception ex = null)
		{
			Write("ERROR", message + ex);
		}

		public static void PublishException(ExceptionType type, Exception ex, string message)
		{
			Write("ERROR", type + ": " + message + " " + ex);
		}

		private static void Write(string level, string message)
		{
			Trace.WriteLine(level + " " + message);
		}
	}
}
