/*
 * Adapts FileInfo to IFileInfo; the time is local, as FileInfo.LastWriteTime gives it.
 */
using System;
using System.IO;

namespace iwZipHttpServer
{
	public class WFileInfo : IFileInfo
	{
		private readonly FileInfo _fileInfo;

		public WFileInfo(string path)
		{
			_fileInfo = new FileInfo(path);
		}

		public DateTime LastWriteTime
		{
			get { return _fileInfo.LastWriteTime; }
		}
	}
}
