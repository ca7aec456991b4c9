/*
 * Serves files from a UserPhotos folder under local application data for paths beginning
 * "userphoto/". The constructor makes the folder; ProcessRequest maps the rest of the path to a
 * file there, answers 404 with an empty body when it is missing, or streams it with a MIME type
 * chosen from its extension.
 */
using System;
using System.IO;
using System.Net;

namespace iwZipHttpServer
{
	public class iwUserPhotoHandler : baseResponseHandler, IResponseHandler
	{
		private const string PREFIX = "userphoto/";

		private readonly string _photoFolder;

		public iwUserPhotoHandler()
		{
			_photoFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "weldaVo", "UserPhotos");
			FileUtils.EnsureDirectoryExists(_photoFolder);
		}

		public bool IsHandledCall(string filename)
		{
			// Case-sensitive, so "UserPhoto/a.png" goes to another handler or to 404.
			return filename.StartsWith(PREFIX);
		}

		public bool ProcessRequest(string filename, IHttpListenerContext context)
		{
			// GetFileName keeps only the last segment, so "userphoto/a/b.png" reads b.png directly
			// in the photo folder.
			string path = Path.Combine(_photoFolder, Path.GetFileName(filename.Substring(PREFIX.Length)));

			if (!File.Exists(path))
			{
				return ProcessResponse(null, "text/plain", DateTime.Now, 0, context, filename, HttpStatusCode.NotFound);
			}

			string mime;
			// The extension is lowered, so ".PNG" gives image/png; unlisted extensions go out as
			// octet-stream.
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".png":
					mime = "image/png";
					break;
				case ".gif":
					mime = "image/gif";
					break;
				case ".jpg":
				case ".jpeg":
					mime = "image/jpeg";
					break;
				default:
					mime = "application/octet-stream";
					break;
			}

			Stream stream = null;
			try
			{
				stream = File.OpenRead(path);
				return ProcessResponse(stream, mime, FileUtils.GetFileInfo(path).LastWriteTime, stream.Length, context, filename, HttpStatusCode.OK);
			}
			finally
			{
				TryStreamClose(stream);
				TryDispose(stream);
			}
		}
	}
}
