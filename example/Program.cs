// The host's part, as the desktop client plays it: starts one server and answers its requests.
using System;
using System.Collections.Generic;

using iwZipHttpServer;

namespace Example
{
	public static class Program
	{
		/// <summary>
		/// Cookies handed out by launch requests; a status check is handled only for a cookie in
		/// this set, which lives as long as the process.
		/// </summary>
		private static readonly HashSet<string> _cookies = new HashSet<string>();

		public static int Main(string[] args)
		{
			HttpServerType type;
			// The server kind is taken by its enum name, e.g. "IWLServer"; a missing or unknown
			// name prints the usage line and exits with 1.
			if (args.Length == 0 || !Enum.TryParse(args[0], out type))
			{
				Console.Error.WriteLine("Example <FullServer|IconServerSingleUse|IWLServer> [address] [port]");
				return 1;
			}

			string address = args.Length > 1 ? args[1] : null;
			// A missing port passes 0; the line printed below reads the port back from server.Port
			// instead of using this value.
			int port = args.Length > 2 ? int.Parse(args[2]) : 0;
			IHttpServer server = HttpServerFactory.GetInstance(type, address, port);
			// Attached before Start, so requests that arrive right after Start already reach the
			// handler.
			server.Request += OnRequest;
			server.Start();

			Console.WriteLine("{0} listening on {1}:{2}/", type, address ?? (type == HttpServerType.IWLServer ? "https://local.docclient.example" : "http://localhost"), server.Port);
			Console.ReadLine();
			server.Stop();
			return 0;
		}

		private static void OnRequest(object sender, WHttpServerRequestEventArgs e)
		{
			switch (e.RequestType)
			{
				case EHttpServerRequest.LaunchIWL:
				case EHttpServerRequest.LaunchPostIWL:
					Console.WriteLine("{0}: {1}", e.RequestType, e.Context.ObjectByName("weldaVo.iwl") ?? e.Context.ObjectByName("weldaVo.iwl.Body"));
					string cookie = Guid.NewGuid().ToString();
					_cookies.Add(cookie);
					e.Context.Add("weldaVo.TaskCookie", cookie);
					e.Handled = true;
					break;
				case EHttpServerRequest.CheckTaskStatus:
					// A missing cookie is a null key, which HashSet.Contains reports as absent, so
					// Handled stays false.
					if (_cookies.Contains((string)e.Context.ObjectByName("weldaVo.TaskCookie")))
					{
						e.Context.Add("weldaVo.TaskStatus", 1);
						e.Handled = true;
					}
					break;
			}
		}
	}
}
