/*
 * Listener the server drives: add prefix, start, take contexts while listening, stop, close.
 */
using System;

namespace iwZipHttpServer
{
	public interface IHttpListener : IDisposable
	{
		bool IsListening { get; }

		void PrefixesAdd(string value);

		void Start();

		void Stop();

		void Close();

		IHttpListenerContext GetContext();
	}
}
