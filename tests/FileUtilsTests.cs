/*
 * Checks FileUtils on temp files: copy and move overwrite an existing destination, move removes
 * the source, no ".bak" stays behind, and both return false once the source is gone.
 * IsSourceFileNewer is true for an older or missing destination and false the other way round.
 */
using System;
using System.IO;

using Xunit;

namespace iwZipHttpServer.Tests
{
	public class FileUtilsTests
	{
		[Fact]
		public void CopyAndMoveReplaceTheDestinationAndLeaveNoBackup()
		{
			string source = Path.GetTempFileName();
			string dest = Path.GetTempFileName();
			File.WriteAllText(source, "new");
			File.WriteAllText(dest, "old");

			Assert.True(FileUtils.TryFileCopy(source, dest));
			Assert.Equal("new", File.ReadAllText(dest));

			File.WriteAllText(source, "newer");
			Assert.True(FileUtils.TryFileMove(source, dest));
			Assert.Equal("newer", File.ReadAllText(dest));
			Assert.False(File.Exists(source));
			Assert.False(File.Exists(dest + ".bak"));

			Assert.False(FileUtils.TryFileCopy(source, dest));
			Assert.False(FileUtils.TryFileMove(source, dest));
			File.Delete(dest);
		}

		[Fact]
		public void SourceIsNewerThanAnOlderOrMissingDestination()
		{
			string source = Path.GetTempFileName();
			string dest = Path.GetTempFileName();
			// One hour back makes the freshly created source strictly newer.
			File.SetLastWriteTime(dest, DateTime.Now.AddHours(-1));

			Assert.True(FileUtils.IsSourceFileNewer(source, dest));
			Assert.False(FileUtils.IsSourceFileNewer(dest, source));
			File.Delete(dest);
			Assert.True(FileUtils.IsSourceFileNewer(source, dest));
			File.Delete(source);
		}
	}
}
