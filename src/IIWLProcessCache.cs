/*
 * Starts a process for IWL text and tracks it under the returned id.
 */
namespace iwZipHttpServer
{
	public interface IIWLProcessCache
	{
		string Start(string iwl);

		bool ContainsProcess(string guid);

		bool IsProcessRunning(string guid);
	}
}
