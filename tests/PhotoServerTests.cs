/*
 * Starts servers from the factory on their reported ports and fetches photos written straight into
 * the photo folder. The single-use icon server answers one request and then refuses connections,
 * and a missing photo gives 404 with an empty body; the full server answers photos, ping and 404
 * on one port.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using Xunit;

namespace iwZipHttpServer.Tests
{
	public class PhotoServerTests
	{
		private static readonly string PhotoFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "weldaVo", "UserPhotos");

		private static string Start(HttpServerType type)
		{
			IHttpServer server = HttpServerFactory.GetInstance(type);
			server.Start();
			return "http://localhost:" + server.Port + "/";
		}

		[Fact]
		public void IconServerServesOnePhotoThenStops()
		{
			string url = Start(HttpServerType.IconServerSingleUse);
			byte[] photo = { 0x89, (byte)'P', (byte)'N', (byte)'G', 1, 2, 3 };
			// Written after Start; the handler only looks for the file when the request arrives.
			File.WriteAllBytes(Path.Combine(PhotoFolder, "icon-test.png"), photo);

			var reply = Http.Send(url + "userphoto/icon-test.png");
			File.Delete(Path.Combine(PhotoFolder, "icon-test.png"));

			Assert.Equal(photo, reply.Body);
			Assert.Equal("image/png", reply.Headers["Content-Type"]);
			Assert.NotNull(reply.Headers["Last-Modified"]);
			// The first request stopped the single-use server, so a second gets no response and
			// throws.
			Assert.Throws<WebException>(() => Http.Send(url + "userphoto/icon-test.png"));

			// A fresh single-use server, since the first one has stopped.
			var missing = Http.Send(Start(HttpServerType.IconServerSingleUse) + "userphoto/missing.png");
			Assert.Equal(404, missing.Status);
			Assert.Empty(missing.Body);
		}

		[Fact]
		public void FullServerAnswersPhotoAndIwlRequestsOnOnePort()
		{
			string url = Start(HttpServerType.FullServer);
			File.WriteAllText(Path.Combine(PhotoFolder, "full-test.jpg"), "jpeg");

			var photo = Http.Send(url + "userphoto/full-test.jpg");
			File.Delete(Path.Combine(PhotoFolder, "full-test.jpg"));

			Assert.Equal("image/jpeg", photo.Headers["Content-Type"]);
			Assert.Equal("jpeg", Encoding.UTF8.GetString(photo.Body));
			Assert.Contains("\"response\":\"OK\"", Encoding.UTF8.GetString(Http.Send(url + "ping").Body));
			Assert.Equal(404, Http.Send(url + "unknown").Status);
		}
	}
}
