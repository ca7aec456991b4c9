/*
 * Writes IWL text to a temp file named by a fresh GUID, opens it through the shell, and keeps the
 * Process under that GUID. A shell start can return a null Process, which IsProcessRunning counts
 * as not running, while ContainsProcess still reports the GUID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace iwZipHttpServer
{
	public class iwIWLProcessCache : IIWLProcessCache
	{
		private readonly Dictionary<string, Process> _processes = new Dictionary<string, Process>();

		public string Start(string iwl)
		{
			string guid = Guid.NewGuid().ToString();
			string file = Path.Combine(Path.GetTempPath(), guid + ".iwl");
			File.WriteAllText(file, iwl);

			_processes[guid] = Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
			return guid;
		}

		public bool ContainsProcess(string guid)
		{
			return _processes.ContainsKey(guid);
		}

		public bool IsProcessRunning(string guid)
		{
			Process process;
			return _processes.TryGetValue(guid, out process) && process != null && !process.HasExited;
		}
	}
}
