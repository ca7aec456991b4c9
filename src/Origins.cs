/*
 * Reads the semicolon-separated AllowedOrigins value from the current user's registry on every
 * call, passing "*" as the default; an entry "*" allows any origin, otherwise the origin must
 * equal an entry ignoring case.
 */
using System;
using System.Linq;

using weldaVo.Utilities;

using Microsoft.Win32;

namespace iwZipHttpServer
{
	public static class Origins
	{
		private static string[] AllowedOrigins()
		{
			string value = RegistryHandler.GetStringValue(Registry.CurrentUser, "Software\\weldaVo\\Work\\10.0\\Client\\", "AllowedOrigins", "*");
			// RemoveEmptyEntries drops blanks, so a value of only semicolons gives no entries and
			// allows no origin.
			return value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		}

		public static bool AllOriginsAllowed()
		{
			return AllowedOrigins().Contains("*");
		}

		public static bool IsOriginAllowed(string origin)
		{
			string[] allowed = AllowedOrigins();
			return allowed.Contains("*") || allowed.Contains(origin, StringComparer.OrdinalIgnoreCase);
		}
	}
}
