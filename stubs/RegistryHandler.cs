// Stand-in for the maker's weldaVo.Utilities.RegistryHandler: reads a registry value, the default where key or value is missing.
using Microsoft.Win32;

namespace weldaVo.Utilities
{
	public static class RegistryHandler
	{
		public static string GetStringValue(RegistryKey root, string subKey, string name, string defaultValue)
		{
			using (RegistryKey key = root.OpenSubKey(subKey))
			{
				return key?.GetValue(name)?.ToString() ?? defaultValue;
			}
		}
	}
}
