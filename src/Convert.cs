/*
 * Pulls the "documents" array out of a JSON request body as compact text, or null when it is
 * absent, not an array, or the body is not JSON.
 */
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace iwZipHttpServer
{
	public static class Convert
	{
		public static string GetDocumentsArrayFromBody(Stream body)
		{
			try
			{
				using (StreamReader reader = new StreamReader(body))
				{
					JArray documents = JObject.Parse(reader.ReadToEnd())["documents"] as JArray;
					return documents?.ToString(Formatting.None);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}
}
