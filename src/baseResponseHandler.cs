/*
 * Shared sending for response handlers: ProcessResponse writes status, content type, length and a
 * Last-Modified header, copies an optional body stream, and closes the response, logging and
 * returning false on any failure. The caller keeps the stream and releases it afterwards with
 * TryStreamClose and TryDispose, which swallow any error.
 */
using System;
using System.IO;
using System.Net;

using weldaVo.Utilities;

namespace iwZipHttpServer
{
	public abstract class baseResponseHandler
	{
		protected bool ProcessResponse(Stream stream, string mime, DateTime lastModified, long length, IHttpListenerContext context, string filename, HttpStatusCode status)
		{
			Log.TraceEnter();
			bool bRet = false;

			try
			{
				context.Response.StatusCode = (int)status;
				context.Response.ContentType = mime;
				context.Response.ContentLength64 = length;
				// Converted to UTC first, because the "R" format labels the time GMT without
				// converting it.
				context.Response.AddHeader("Last-Modified", lastModified.ToUniversalTime().ToString("R"));
				stream?.CopyTo(context.Response.OutputStream);
				context.Response.Close();
				bRet = true;
			}
			catch (Exception ex)
			{
				Log.Error("Unable to send response for " + filename + ": ", ex);
			}

			Log.TraceExit();
			return bRet;
		}

		protected void TryStreamClose(Stream stream)
		{
			try
			{
				stream?.Close();
			}
			catch
			{
				/* Ignore any exceptions */
			}
		}

		protected void TryDispose(IDisposable disposable)
		{
			try
			{
				disposable?.Dispose();
			}
			catch
			{
				/* Ignore any exceptions */
			}
		}
	}
}
