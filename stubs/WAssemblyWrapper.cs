// Stand-in for the maker's weldaVo.Utilities.WAssemblyWrapper: the calling assembly's version.
using System.Reflection;
using System.Runtime.CompilerServices;

namespace weldaVo.Utilities
{
	public static class WAssemblyWrapper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetExecutingAssembly_Version()
		{
			return Assembly.GetCallingAssembly().GetName().Version.ToString();
		}
	}
}
