/*
 * Exposes a file's last write time; WFileInfo reads it from FileInfo.
 */
using System;

namespace iwZipHttpServer
{
	public interface IFileInfo
	{
		DateTime LastWriteTime { get; }
	}
}
