using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace iwZipHttpServer
{
	[ExcludeFromCodeCoverage]
	public class WNetHttpListener: IHttpListener
    {
        private HttpListener _listener;

        public WNetHttpListener()
        {
            _listener = new HttpListener();

			// This fixes 19.1 Thunderbird Defect where if the same IWL is resend sometimes a 'request time out' response was sent
            try
            {
                // Requests may wait 10 seconds in the queue. Headers, body and idle connections
                // get 3 seconds each.
                _listener.TimeoutManager.RequestQueue = new TimeSpan(0, 0, 10);
                _listener.TimeoutManager.HeaderWait = new TimeSpan(0, 0, 3);
                _listener.TimeoutManager.EntityBody = new TimeSpan(0, 0, 3);
                _listener.TimeoutManager.IdleConnection = new TimeSpan(0, 0, 3);
            }
            catch (NotImplementedException)
            {
                // Mono's HttpListener has no TimeoutManager
            }
        }

        public void PrefixesAdd(string value)
        {
            _listener.Prefixes.Add(value);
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

        public void Dispose()
        {
			// The listener is not closed here; Close has to be called separately to release it.
			_listener = null; // Do no fire up the Dispose() of parent !!!
        }

        public IHttpListenerContext GetContext()
        {
            // Blocks until a request arrives.
            return new WNetHttpListenerContext(this._listener.GetContext());
        }

        public bool IsListening
        {
            get { return _listener.IsListening; }
        }
    }
}
