// Stand-in for the maker's weldaVo.iwObjects.TcpPortSniffer: finds the owner of a TCP connection through /proc.
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace weldaVo.iwObjects
{
	public class TcpPortSniffer
	{
		[DllImport("libc")]
		private static extern int readlink(string path, byte[] buffer, int size);

		public int GetConnectedProcOnPort(int localPort, int remotePort, uint address)
		{
			string local = address.ToString("X8") + ":" + localPort.ToString("X4");
			string remote = address.ToString("X8") + ":" + remotePort.ToString("X4");
			string[] row = File.ReadAllLines("/proc/net/tcp").Skip(1)
				.Select(line => line.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
				.FirstOrDefault(fields => fields[1] == local && fields[2] == remote);
			if (row == null)
			{
				return 0;
			}

			string socket = "socket:[" + row[9] + "]";
			byte[] buffer = new byte[256];
			foreach (string dir in Directory.GetDirectories("/proc"))
			{
				int pid;
				if (!int.TryParse(Path.GetFileName(dir), out pid))
				{
					continue;
				}
				try
				{
					foreach (string fd in Directory.GetFiles(dir + "/fd"))
					{
						int length = readlink(fd, buffer, buffer.Length);
						if (length > 0 && Encoding.ASCII.GetString(buffer, 0, length) == socket)
						{
							return pid;
						}
					}
				}
				catch (IOException)
				{
				}
				catch (System.UnauthorizedAccessException)
				{
				}
			}
			return 0;
		}
	}
}
