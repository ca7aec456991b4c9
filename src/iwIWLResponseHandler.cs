/*
 * Serves local HTTP endpoints for launching IWL links and polling their tasks: ping, task,
 * document_statuses, iwl and paths that embed an iwl: URL. ProcessRequest first checks that the
 * caller is a loopback connection from a process in the same session. It then builds a body in a
 * memory stream and hands it to ProcessResponse. Launches and status checks go through the process
 * cache when shell launching is on; otherwise they are raised as Request events, whose subscriber
 * fills the shared context and sets Handled. When nothing is produced, the response goes out with
 * a null stream and zero length.
 */
using System;
using System.Net;

using weldaVo.Utilities;
using weldaVo.iwObjects;

using Microsoft.Win32;

namespace iwZipHttpServer
{
	public class iwIWLResponseHandler : baseResponseHandler, IResponseHandler, IResponseHandlerNotify
	{
		/// <summary>
		/// %0% and %1% are placeholders filled with string.Replace rather than format items, so the
		/// JSON braces need no escaping.
		/// </summary>
		private static string OK_RESPONSE = @"{ ""data"":{ ""response"":""OK"", ""task_id"":""%0%""}}";
		private static string TASK_RESPONSE = @"{ ""data"":{ ""status"": { ""is_running"":%0%, ""result"":%1% }}}";
		private static string TASK_EVENT_STREAM_RESPONSE = @"data: { ""data"":{ ""status"": { ""is_running"":%0%, ""result"":%1% }}}";
		
		private static readonly string CAPABILITIES = @"{
                ""web-extensions"": { ""enabled"": true }, 
                ""document-statuses"": { ""enabled"": true }, 
                ""web-extensions-internal-window"": { ""enabled"": true },
                ""iwl-post-method"": { ""enabled"": true },
                ""open-file-picker"": { ""enabled"": true }
                }";
		
		private static readonly string ACTIONS = @"{
                ""checkin"": { ""command"":""weldaVo.iwCommands.WFileCheckinCmd"", ""multiselect"": true, ""callback"": false },
                ""checkout"": { ""command"":""weldaVo.iwCommands.WFileCheckoutCmd"", ""multiselect"": true, ""callback"": false },
                ""open-protected"": { ""command"":""weldaVo.iwCommands.WProtectedFileOpenCmd"", ""multiselect"": true, ""callback"": false },
                ""open"": { ""command"":""weldaVo.iwCommands.WShellFileOpenCmd"", ""multiselect"": true, ""callback"": false },
                ""open-read-only"": { ""command"":""weldaVo.iwCommands.WFileOpenReadonlyCmd"", ""multiselect"": true, ""callback"": false },
                ""print"": { ""command"":""weldaVo.iwCommands.WShellFilePrintCmd"", ""multiselect"": true, ""callback"": false },
                ""webdownload"": { ""command"":""weldaVo.iwCommands.WWebDownloadCmd"", ""multiselect"": true, ""callback"": false },
                ""download"": { ""command"":""weldaVo.iwCommands.WFileDownloadCmd"", ""multiselect"": true, ""callback"": false },
                ""forward"": { ""command"":""weldaVo.iwCommands.WForwardCmd"", ""multiselect"": false, ""callback"": false },
                ""reply-all"": { ""command"":""weldaVo.iwCommands.WReplyAllCmd"", ""multiselect"": false, ""callback"": false },
                ""reply"": { ""command"": ""weldaVo.iwCommands.WReplyCmd"", ""multiselect"": false, ""callback"": false },
                ""send-copy-and-link"": { ""command"":""weldaVo.iwCommands.WSendCopyAndLinkCmd"", ""multiselect"": true, ""callback"": false },
                ""compare"": { ""command"":""weldaVo.iwCommands.WDocCompareCmd"", ""multiselect"": false, ""callback"": false },
                ""send-copy"": { ""command"":""weldaVo.iwCommands.WSendCopyCmd"", ""multiselect"": true, ""callback"": false },
                ""send-link"": { ""command"":""weldaVo.iwCommands.WSendLinkCmd"", ""multiselect"": true, ""callback"": false }
                }";
		
		/// <summary>
		/// Built once from ACTIONS and CAPABILITIES. Initialize fills {0} with Replace, because
		/// string.Format would reject the literal JSON braces.
		/// </summary>
		private static string PING_RESPONSE = @"{ ""data"":{ ""response"":""OK"", ""version"":""{0}"",""actions"": " + ACTIONS + @", ""capabilities"":" + CAPABILITIES + " }}";

		public event WHttpServerRequestEventHandler Request;

		private readonly IIWLProcessCache _processCache;
		private readonly ILogWrapper logger;
		private string sPingResponse;
		/// <summary>
		/// Chooses between the process cache and the Request event for launches and status checks.
		/// </summary>
		private bool _shellLaunchIwl;

		public iwIWLResponseHandler()
		{
			this._processCache = new iwIWLProcessCache();
			this.logger = new LogWrapper();

			Initialize();
		}

		public iwIWLResponseHandler(IIWLProcessCache processCache, ILogWrapper log)
		{
			this._processCache = processCache;
			this.logger = log;

			Initialize();

			// Set after Initialize so that a supplied cache overrides the registry value read
			// there; a null cache turns shell launching off.
			_shellLaunchIwl = processCache != null;
		}

		private void Initialize()
		{
			sPingResponse = PING_RESPONSE.Replace("{0}", WAssemblyWrapper.GetExecutingAssembly_Version());

			// The value is read from the current user hive with "0" as the default, and ToBoolean
			// writes the parsed result into _shellLaunchIwl.
			var value = RegistryHandler.GetStringValue(Registry.CurrentUser, "Software\\weldaVo\\Work\\10.0\\Client\\", "ShellLaunchIWL", "0");
			value.ToBoolean(out _shellLaunchIwl); // Default is to use new framework...
		}

		/// <summary>
		/// Trailing slashes are removed first, so "ping/" counts as "ping". Matching here is
		/// case-sensitive, unlike the lowercased switch in ProcessRequest.
		/// </summary>
		public bool IsHandledCall(string filename)
		{
			filename = filename.TrimEnd('/');
			return IsIwlUrl(filename) || ("iwl" == filename) || ("ping" == filename) || ("task" == filename) || "document_statuses" == filename;
		}
		
		private bool IsIwlUrl(string filename)
		{
			// Accepts the raw colon and both hex cases of its percent-encoding "%3A".
			return filename.StartsWith("iwl/iwl:") || filename.StartsWith("iwl/iwl%3A") || filename.StartsWith("iwl/iwl%3a");
		}

		// Checks whether the origin is in allow list. If no origin header is sent, it is assumed to allow.
		// Origin header is sent only with CORS requests
		private bool IsAllowedOrigin(IHttpListenerRequest request)
		{
			// Without an Origin header the global allow-all setting decides; otherwise the origin
			// value itself is checked.
			string origin = request.Headers["Origin"];
			if (string.IsNullOrEmpty(origin))
			{
				return Origins.AllOriginsAllowed();
			}

			return Origins.IsOriginAllowed(origin);
		}

		/// <summary>
		/// Non-local calls skip the switch entirely and receive the empty response. Every path ends
		/// in ProcessResponse with status OK, so the return value is whatever ProcessResponse
		/// reports.
		/// </summary>
		public bool ProcessRequest(string filename, IHttpListenerContext context)
		{
			logger.TraceEnter();

			System.IO.Stream stream = null;
			string cookie = string.Empty;
			string MIME = "application/json";

			if (IsLocalCall(context))
			{
				bool running;
				int result;

				// Only the switch key is lowercased and trimmed; the default branch still works on
				// the original filename.
				switch (filename.ToLowerInvariant().TrimEnd('/'))
				{
					case "ping":
						stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(sPingResponse));
						break;

					case "task":
						// The id query value is the cookie returned by a launch; a missing or
						// unknown id leaves the stream null.
						if (CheckTaskStatus(context.Request.QueryString.Get("id"), out running, out result))
						{
							string response;

							// IActiveX is supposed to we sending header 'X-Requested-With: XmlHttpRequest', which tells us that this request is sent by IActiveX
							// If this header is not sent we assume it's not IActiveX and he is expecting a EventStream - so we send it in the currently used format
							bool acceptEventStream = false;
							try
							{
								// With no Accept header, Split is skipped and Array.Find throws on
								// the null array. The catch then leaves the plain JSON format in
								// place.
								if (null != Array.Find(context.Request.Headers["Accept"]?.Split(','), item => item.Equals("text/event-stream")))
								{
									acceptEventStream = true;
								}
							}
							catch
							{
								/* Ignore any exceptions */
							}

							if (!acceptEventStream)
							{
								// Example: running=true and result=0 give "is_running":true,
								// "result":0, because bool.ToString yields "True" before
								// lowercasing.
								response = TASK_RESPONSE
									.Replace("%0%", running.ToString().ToLowerInvariant())
									.Replace("%1%", result.ToString());
							} else
							{
								// An event-stream message ends with a blank line, hence the two
								// newlines after the data line.
								response = TASK_EVENT_STREAM_RESPONSE
									.Replace("%0%", running.ToString().ToLowerInvariant())
									.Replace("%1%", result.ToString()) + System.Environment.NewLine + System.Environment.NewLine;
								MIME = "text/event-stream";
								context.Response.AddHeader("Cache-Control", "no-cache"); // Avoid proxy caching
							}

							stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
						}
						break;

					case "document_statuses":
						if (IsAllowedOrigin(context.Request))
						{
							// Only a non-empty path list taken from the body produces a status
							// response.
							string file_paths = Convert.GetDocumentsArrayFromBody(context.Request.InputStream);
							if (!string.IsNullOrEmpty(file_paths))
							{
								string responseContent = iwPortable.DocumentStatuses.GetDocumentStatuses(file_paths);
								stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(responseContent));
							}
						}
						break;

					case "iwl":
						if (IsAllowedOrigin(context.Request))
						{
							string method = context.Request.HttpMethod.ToLowerInvariant();
							switch (method)
							{
								case "options":
									// Answers a CORS preflight by listing the allowed methods and
									// headers, with an OK body whose task id is empty.
									context.Response.AddHeader("Access-Control-Allow-Methods", "GET");
									context.Response.AppendHeader("Access-Control-Allow-Methods", "POST");
									context.Response.AppendHeader("Access-Control-Allow-Methods", "OPTIONS");
									context.Response.AddHeader("Access-Control-Allow-Headers", "Content-Type");
									context.Response.AppendHeader("Access-Control-Allow-Headers", "Authorization");
									context.Response.AppendHeader("Access-Control-Allow-Headers", "Accept");
									context.Response.AppendHeader("Access-Control-Allow-Headers", "Cookie");
									stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(OK_RESPONSE.Replace("%0%", "")));
									break;
								case "post":
									// A POST body is passed to the event subscriber, and its
									// cookie becomes the task_id in the OK reply.
									if (LaunchIwl(context.Request, out cookie))
									{
										stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(OK_RESPONSE.Replace("%0%", cookie)));
									}
									break;
							}
						}
						break;

					default:
						if (IsIwlUrl(filename) && IsAllowedOrigin(context.Request))
						{
							// Drops the leading "iwl/" so that the launcher sees a string starting
							// with "iwl:" or its encoded form.
							string iwl = filename.Substring(4);
							if (iwl.StartsWith("iwl%3A") || iwl.StartsWith("iwl%3a"))
							{
								// Firefox encodes IWL URL sent as HREF or by window.location=
								iwl = WebUtility.UrlDecode(iwl);
							}
							// An encoded link that fails to decode into "iwl:" is rejected inside
							// LaunchIwl, which leaves the stream null.
							if (LaunchIwl(iwl, out cookie))
							{
								stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(OK_RESPONSE.Replace("%0%", cookie)));
							}
						}
						break;
				}
			}

			// The CORS header is only added when there is a body to send.
			if (stream != null)
			{
				context.Response.AddHeader("Access-Control-Allow-Origin", "*");
			}

			long length = stream != null ? stream.Length : 0;
			bool bRet = ProcessResponse(stream, MIME, DateTime.Now, length, context, filename, HttpStatusCode.OK);

			// The stream is released only after ProcessResponse has used it.
			TryStreamClose(stream);
			TryDispose(stream);

			logger.TraceExit();

			return bRet;
		}

		/// <summary>
		/// Requires both IsLocal and a remote address containing 127.0.0.1. It then resolves the
		/// client's TCP port pair to a process id and rejects the call if that process runs in a
		/// different non-zero session.
		/// </summary>
		private bool IsLocalCall(IHttpListenerContext context)
		{
			// Only local calls
			bool local = context.Request.IsLocal && context.Request.RemoteEndPointAddress.Contains("127.0.0.1");
			if (local)
			{
				var request = context.Request as IHttpListenerRequestEx;

				if (request != null)
				{
					logger.Debug(string.Format("request ports, local: {0}, remote: {1}", request.LocalEndPoint.Port, request.RemoteEndPoint.Port));

					weldaVo.iwObjects.TcpPortSniffer sniffer = new weldaVo.iwObjects.TcpPortSniffer();
					// Remote, Local endpoints are from perspective of the listener.
					int pid = sniffer.GetConnectedProcOnPort(request.RemoteEndPoint.Port, request.LocalEndPoint.Port, 0x0100007Fu);

					// A pid of 0 or less means no owning process was found for the connection.
					if (pid <= 0)
					{
						logger.Warn("remote end point process not accessible, assume request is out of session");
						return false;
					}

					System.Diagnostics.Process remoteProcess = null;
					try
					{
						remoteProcess = System.Diagnostics.Process.GetProcessById(pid);
					}
					catch (ArgumentException)
					{
						// The process has exited since its port was looked up
					}

					if (remoteProcess == null)
					{
						logger.Warn("remote end point process not resolvable, assume request is out of session");
						return false;
					}

					// Both Process objects are disposed when the check ends, including on the
					// early return.
					using (remoteProcess)
					using (var currentProcess = System.Diagnostics.Process.GetCurrentProcess())
					{
						// A remote process in session 0 passes no matter which session this
						// process runs in.
						if (remoteProcess.SessionId != 0 && currentProcess.SessionId != remoteProcess.SessionId)
						{
							logger.Warn("remote end point process is out of session, request is ignored");
							return false;
						}

						logger.Debug(string.Format("received request from pid: {0}, current pid: {1}, session id: {2}", remoteProcess.Id, currentProcess.Id, remoteProcess.SessionId));
					}
				} else
				{
					// A loopback request whose wrapper lacks endpoint ports throws instead of
					// being let through.
					throw new NotSupportedException("interface IHttpListenerRequestEx is not supported");
				}
			}

			return local;
		}

		/// <summary>
		/// Only strings starting with "iwl:" are launched. In shell mode the cache's return value
		/// becomes the cookie; otherwise a LaunchIWL event is raised and the subscriber's
		/// TaskCookie entry is read back from the same context. Exceptions are published and give
		/// false.
		/// </summary>
		private bool LaunchIwl(string iwl, out string cookie)
		{
			logger.TraceEnter();
			bool bRet = false;

			cookie = string.Empty;

			if (iwl.StartsWith("iwl:"))
			{
				try
				{
					if (_shellLaunchIwl)
					{
						cookie = _processCache.Start(iwl); // At the moment just a parameter of type string - the entire iwl
						bRet = true;
					}
					else
					{
						WContextItems context = new WContextItems();
						context.Add("weldaVo.iwl", iwl);
						WHttpServerRequestEventArgs e = new WHttpServerRequestEventArgs
						{
							RequestType = EHttpServerRequest.LaunchIWL,
							Context = context,
							Handled = false
						};
						
						// With no subscriber, Handled stays false and the launch reports failure.
						Request?.Invoke(this, e);

						if (e.Handled)
						{
							// A subscriber that sets Handled but stores no TaskCookie yields a
							// null cookie.
							cookie = context.ObjectByName("weldaVo.TaskCookie")?.ToString();
							bRet = true;
						}
					}
				}
				catch (Exception ex)
				{
					Log.PublishException(ExceptionType.WeldavoSoftware, ex, ex.Message);
				}
			}

			logger.TraceExit();
			return bRet;
		}

		private bool LaunchIwl(IHttpListenerRequest request, out string cookie)
		{
			logger.TraceEnter();
			bool bRet = false;

			cookie = string.Empty;

			try
			{
				// The whole POST body is read as UTF-8 and forwarded unparsed under the Body key.
				using (System.IO.StreamReader contentStreamReader = new System.IO.StreamReader(request.InputStream, System.Text.Encoding.UTF8))
				{
					string body = contentStreamReader.ReadToEnd();

					WContextItems context = new WContextItems();
					context.Add("weldaVo.iwl.Body", body);
					WHttpServerRequestEventArgs e = new WHttpServerRequestEventArgs
					{
						RequestType = EHttpServerRequest.LaunchPostIWL,
						Context = context,
						Handled = false
					};

					Request?.Invoke(this, e);

					if (e.Handled)
					{
						cookie = context.ObjectByName("weldaVo.TaskCookie")?.ToString();
						bRet = true;
					}
				}
			} catch (Exception ex)
			{
				Log.PublishException(ExceptionType.WeldavoSoftware, ex, ex.Message);
			}

			logger.TraceExit();

			return bRet;
		}

		/// <summary>
		/// In shell mode only running is known and result stays 1. In event mode the subscriber's
		/// TaskStatus integer decides, with 0 meaning still running. Example: status 0 gives
		/// running=true and result=0; status 3 gives running=false and result=3.
		/// </summary>
		private bool CheckTaskStatus(string cookie, out bool running, out int result)
		{
			running = false;
			result = 1;

			if (string.IsNullOrEmpty(cookie))
			{
				Log.Warn("task cookie is empty");
				return false;
			}

			bool bRet = false;

			if (_shellLaunchIwl)
			{
				// This wasn't a cookie it was an IwlFileGuid...
				if (_processCache.ContainsProcess(cookie))
				{
					running = _processCache.IsProcessRunning(cookie);
					bRet = true;
				}
			}
			else
			{
				try
				{
					WContextItems context = new WContextItems();
					context.Add("weldaVo.TaskCookie", cookie);
					WHttpServerRequestEventArgs e = new WHttpServerRequestEventArgs
					{
						RequestType = EHttpServerRequest.CheckTaskStatus,
						Context = context,
						Handled = false
					};

					Request?.Invoke(this, e);

					// The call reports false when the event is unhandled or when ToInteger returns
					// false for the stored status.
					if (e.Handled && context.ObjectByName("weldaVo.TaskStatus").ToInteger(out result))
					{
						running = result == 0;
						bRet = true;
					}
				}
				catch (Exception ex)
				{
					Log.PublishException(ExceptionType.WeldavoSoftware, ex, ex.Message);
				}
			}
			
			return bRet;
		}
	}
}
