/*
 * Runs an IWL server on a fixed loopback port for each test, with a fake host that records each
 * launch under cookie1, cookie2 and so on, and confirms status only for recorded cookies. Tests
 * cover ping, GET and POST launches, the CORS preflight, task status as JSON or event stream,
 * document statuses, and the registry origin filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace iwZipHttpServer.Tests
{
	public class IWLServerTests : IDisposable
	{
		private const string URL = "http://127.0.0.1:17871/";

		/// <summary>
		/// xUnit makes a new instance per test, so each test gets a fresh server and empty
		/// _launched; tests in one class run one at a time, so port 17871 is not held twice.
		/// </summary>
		private readonly IHttpServer _server = HttpServerFactory.GetInstance(HttpServerType.IWLServer, "http://127.0.0.1", 17871);
		private readonly Dictionary<string, string> _launched = new Dictionary<string, string>();

		public IWLServerTests()
		{
			_server.Request += (sender, e) =>
			{
				if (e.RequestType == EHttpServerRequest.CheckTaskStatus)
				{
					// Handled is true only for a recorded cookie; TaskStatus 1 is added either
					// way, so an unknown id depends on Handled being false.
					e.Handled = _launched.ContainsKey((string)e.Context.ObjectByName("weldaVo.TaskCookie"));
					e.Context.Add("weldaVo.TaskStatus", 1);
					return;
				}
				// Numbers come from the count, so a test's first launch is cookie1 and its second
				// cookie2.
				string cookie = "cookie" + (_launched.Count + 1);
				_launched[cookie] = e.RequestType + " " + (e.Context.ObjectByName("weldaVo.iwl") ?? e.Context.ObjectByName("weldaVo.iwl.Body"));
				e.Context.Add("weldaVo.TaskCookie", cookie);
				e.Handled = true;
			};
			_server.Start();
		}

		public void Dispose()
		{
			_server.Stop();
		}

		private static JObject Json(string path, string method = "GET", string body = null)
		{
			return JObject.Parse(Encoding.UTF8.GetString(Http.Send(URL + path, method, body).Body));
		}

		[Fact]
		public void PingTellsVersionActionsAndCapabilities()
		{
			JObject ping = Json("ping");

			Assert.Equal("OK", (string)ping["data"]["response"]);
			// The reported version must equal the server library's assembly version.
			Assert.Equal(typeof(HttpServerFactory).Assembly.GetName().Version.ToString(), (string)ping["data"]["version"]);
			Assert.NotNull(ping["data"]["actions"]["checkin"]);
			Assert.True((bool)ping["data"]["capabilities"]["document-statuses"]["enabled"]);
		}

		[Fact]
		public void IwlLinkPlainAndEncodedIsLaunchedByTheHost()
		{
			// The link goes into the path unencoded with its "&&" kept; with no AllowedOrigins
			// value set, Access-Control-Allow-Origin is "*".
			var reply = Http.Send(URL + "iwl/iwl:dms=a&&num=1");
			Assert.Equal("*", reply.Headers["Access-Control-Allow-Origin"]);
			Assert.Equal("cookie1", (string)JObject.Parse(Encoding.UTF8.GetString(reply.Body))["data"]["task_id"]);
			Assert.Equal("LaunchIWL iwl:dms=a&&num=1", _launched["cookie1"]);

			// The percent-encoded link reaches the host decoded as "iwl:dms=a".
			Assert.Equal("cookie2", (string)Json("iwl/iwl%3Adms%3Da")["data"]["task_id"]);
			Assert.Equal("LaunchIWL iwl:dms=a", _launched["cookie2"]);
		}

		[Fact]
		public void PostIwlHandsTheBodyToTheHost()
		{
			Assert.Equal("cookie1", (string)Json("iwl", "POST", "iwl:dms=b")["data"]["task_id"]);
			Assert.Equal("LaunchPostIWL iwl:dms=b", _launched["cookie1"]);
		}

		[Fact]
		public void OptionsIwlAnswersTheCorsHeaders()
		{
			var reply = Http.Send(URL + "iwl", "OPTIONS");

			Assert.Equal(200, reply.Status);
			// Spaces are stripped so the check does not depend on how the list is spaced.
			Assert.Equal("GET,POST,OPTIONS", reply.Headers["Access-Control-Allow-Methods"].Replace(" ", ""));
			Assert.Equal("Content-Type,Authorization,Accept,Cookie", reply.Headers["Access-Control-Allow-Headers"].Replace(" ", ""));
		}

		[Fact]
		public void TaskStatusAsJsonOrEventStreamAndEmptyWithoutAKnownId()
		{
			// Launching first records cookie1, the id the status queries below use.
			Json("iwl/iwl:dms=c");

			JObject status = Json("task?id=cookie1");
			// The fake host's TaskStatus 1 comes back as result, with is_running false.
			Assert.False((bool)status["data"]["status"]["is_running"]);
			Assert.Equal(1, (int)status["data"]["status"]["result"]);

			var stream = Http.Send(URL + "task?id=cookie1", accept: "text/event-stream");
			Assert.Equal("text/event-stream", stream.Headers["Content-Type"]);
			Assert.Equal("no-cache", stream.Headers["Cache-Control"]);
			// The event-stream body carries the status JSON after "data: ".
			Assert.StartsWith("data: { \"data\":{ \"status\"", Encoding.UTF8.GetString(stream.Body));

			// No id, or an id the host does not confirm, gets an empty body.
			Assert.Empty(Http.Send(URL + "task").Body);
			Assert.Empty(Http.Send(URL + "task?id=unknown").Body);
		}

		[Fact]
		public void DocumentStatusesReadEachPath()
		{
			string existing = Path.GetTempFileName();
			// One path that exists and one that does not; the file is deleted only after the call.
			string body = new JObject { ["documents"] = new JArray(existing, existing + ".missing") }.ToString();

			JArray data = (JArray)Json("document_statuses", "POST", body)["data"];
			File.Delete(existing);

			Assert.Equal(existing, (string)data[0]["path"]);
			Assert.True((bool)data[0]["exists"]);
			Assert.False((bool)data[1]["exists"]);
			// A body that is not JSON gets an empty reply.
			Assert.Empty(Http.Send(URL + "document_statuses", "POST", "not json").Body);
		}

		[Fact]
		public void DisallowedOriginGetsAnEmptyBody()
		{
			// Writes under the key Origins reads; the finally removes the value so later tests see
			// the default "*" again.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\weldaVo\\Work\\10.0\\Client"))
			{
				key.SetValue("AllowedOrigins", "https://allowed.example");
				key.Flush();
				try
				{
					// An unlisted origin is refused before the host is asked: empty body and
					// nothing launched.
					Assert.Empty(Http.Send(URL + "iwl/iwl:dms=d", origin: "https://other.example").Body);
					Assert.Empty(_launched);
					// Origins match ignoring case, so the upper-case variant of the listed origin
					// passes.
					Assert.NotEmpty(Http.Send(URL + "iwl/iwl:dms=d", origin: "https://ALLOWED.example").Body);
				}
				finally
				{
					key.DeleteValue("AllowedOrigins");
				}
			}
		}
	}
}
