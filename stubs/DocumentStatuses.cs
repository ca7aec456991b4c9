// Stand-in for the maker's iwPortable.DocumentStatuses: each path's status read from the file system.
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace iwPortable
{
	public static class DocumentStatuses
	{
		public static string GetDocumentStatuses(string pathsJson)
		{
			var data = JArray.Parse(pathsJson).Select(path => new JObject
			{
				["path"] = path,
				["exists"] = File.Exists((string)path),
				["read_only"] = File.Exists((string)path) && new FileInfo((string)path).IsReadOnly
			});
			return new JObject { ["data"] = new JArray(data) }.ToString(Formatting.None);
		}
	}
}
