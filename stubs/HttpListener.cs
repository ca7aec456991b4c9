// Stand-in for the Mono.Net listener library: hands on to System.Net.HttpListener, which under Mono is Mono's own listener.
using System;
using System.Net;

namespace Mono.Net
{
	public class HttpListener : IDisposable
	{
		private readonly System.Net.HttpListener _listener = new System.Net.HttpListener();

		public HttpListenerPrefixCollection Prefixes
		{
			get { return _listener.Prefixes; }
		}

		public bool IsListening
		{
			get { return _listener.IsListening; }
		}

		public void Start()
		{
			_listener.Start();
		}

		public void Stop()
		{
			_listener.Stop();
		}

		public void Close()
		{
			_listener.Close();
		}

		public HttpListenerContext GetContext()
		{
			return _listener.GetContext();
		}

		void IDisposable.Dispose()
		{
			((IDisposable)_listener).Dispose();
		}
	}
}
