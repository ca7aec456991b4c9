/*
 * Adapts Mono.Net.HttpListener to the IHttpListener interface, passing each call straight through
 * and wrapping every received context in WMonoHttpListenerContext.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;

using weldaVo.Utilities;

namespace iwZipHttpServer
{
	[ExcludeFromCodeCoverage]
	public class WMonoHttpListener : IHttpListener
	{
		private Mono.Net.HttpListener _listener;

		public WMonoHttpListener()
		{
			_listener = new Mono.Net.HttpListener();
		}

		public void PrefixesAdd(string value)
		{
			_listener.Prefixes.Add(value);
		}

		public void Start()
		{
			Log.TraceEnter();
			_listener.Start();
			Log.TraceExit();
		}

		public void Stop()
		{
			_listener.Stop();
		}

		public void Close()
		{
			_listener.Close();
		}

		public IHttpListenerContext GetContext()
		{
			Log.Debug("calling _listener.GetContext()");
			return new WMonoHttpListenerContext(this._listener.GetContext());
		}

		public bool IsListening
		{
			get { return _listener.IsListening; }
		}

		#region IDisposable Support
		/// <summary>
		/// Disposes the inner listener and clears the field, so this instance must not be used
		/// after Dispose.
		/// </summary>
		public void Dispose()
		{
			((IDisposable)_listener)?.Dispose();
			_listener = null;
		}
		#endregion
	}
}
