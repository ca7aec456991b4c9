/*
 * Runs an HTTP server on one background thread: Start registers the address:port prefix and starts
 * the listener, then Listen takes contexts one at a time and hands each to the first handler whose
 * IsHandledCall accepts the path, or answers 404. Handlers that raise their own Request event have
 * it forwarded to this server's event, so the host subscribes once. In single-use mode the server
 * stops after its first request, whatever its outcome.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using weldaVo.Utilities;

namespace iwZipHttpServer
{
	public class iwZipHttpServer : IHttpServer
	{
		public event WHttpServerRequestEventHandler Request;

		private readonly IResponseHandler[] _handlers;
		private readonly IHttpListener _listener;
		private readonly string _address;
		private readonly int _port;
		private readonly bool _singleUse;

		/// <summary>
		/// Photo handler ahead of the IWL handler on localhost with a free port, not single-use;
		/// the earlier handler wins any path both accept.
		/// </summary>
		public iwZipHttpServer() : this(new IResponseHandler[] { new iwUserPhotoHandler(), new iwIWLResponseHandler() }, new WNetHttpListener(), "http://localhost", 0, false)
		{
		}

		public iwZipHttpServer(IResponseHandler[] handlers, IHttpListener listener, string address, int port, bool singleUse)
		{
			_handlers = handlers;
			_listener = listener;
			_address = address;
			// 0 means probe for a free loopback port now, at construction.
			_port = port != 0 ? port : GetFreePort();
			_singleUse = singleUse;

			foreach (IResponseHandlerNotify notify in handlers.OfType<IResponseHandlerNotify>())
			{
				// The lambda reads Request when raised, so hosts subscribing after construction
				// are still reached.
				notify.Request += (sender, e) => Request?.Invoke(sender, e);
			}
		}

		public int Port
		{
			get { return _port; }
		}

		private static int GetFreePort()
		{
			// Binding port 0 lets the system choose; the port is read back and released again.
			TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
			tcp.Start();
			int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
			tcp.Stop();
			return port;
		}

		public void Start()
		{
			Log.TraceEnter();
			_listener.PrefixesAdd(_address + ":" + _port + "/");
			_listener.Start();
			new Thread(Listen) { IsBackground = true }.Start();
			Log.TraceExit();
		}

		public void Stop()
		{
			_listener.Stop();
			_listener.Close();
		}

		private void Listen()
		{
			while (_listener.IsListening)
			{
				IHttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception ex)
				{
					Log.Debug("listener ended: " + ex.Message);
					break;
				}

				try
				{
					// "/userphoto/a.png?x=1" becomes "userphoto/a.png".
					string filename = context.Request.RawUrl.TrimStart('/').Split('?')[0];
					IResponseHandler handler = _handlers.FirstOrDefault(h => h.IsHandledCall(filename));
					if (handler != null)
					{
						handler.ProcessRequest(filename, context);
					}
					else
					{
						context.Response.StatusCode = (int)HttpStatusCode.NotFound;
						context.Response.Close();
					}
				}
				catch (Exception ex)
				{
					Log.Error("request failed: ", ex);
					try
					{
						context.Response.Close();
					}
					catch
					{
						/* Ignore any exceptions */
					}
				}

				// Runs after any outcome, including a failed request, before the next GetContext.
				if (_singleUse)
				{
					Stop();
				}
			}
		}
	}
}
